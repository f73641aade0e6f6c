using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 妨害タイプの敵が倒された時に残す妨害エリアのアニメーション
    /// 触れた砲台は Turret.HitTurretCollider でジャミング状態になる
    /// </summary>
    public class JammingEnemyAnimation : MonoBehaviour
    {
        /// <summary>妨害エリアのスプライト</summary>
        [SerializeField]
        private SpriteRenderer jammingSprite = default;

        /// <summary>広がる時間</summary>
        [SerializeField]
        private float scaleTime = 0.25f;

        /// <summary>消える時間</summary>
        [SerializeField]
        private float fadeTime = 0.5f;

        /// <summary>
        /// 妨害エリアを広げ、指定時間後に消す
        /// </summary>
        /// <param name="length">広がった時の直径</param>
        /// <param name="time">消え始める時間</param>
        public void CreateAnimation(float length, float time)
        {
            // The prefab is one unit across at scale 1, so the scale is the diameter.
            transform.localScale = Vector3.zero;

            Sequence seq = DOTween.Sequence();
            seq.SetEase(Ease.OutQuad);
            seq.Append(transform.DOScale(new Vector3(length, length, 1f), scaleTime));
            seq.OnComplete(() => { seq.Complete(); });

            // The fade is counted from the creation, not from the end of the growth.
            Sequence fadeSeq = DOTween.Sequence();
            fadeSeq.SetDelay(time);
            fadeSeq.SetEase(Ease.Linear);
            fadeSeq.Append(DOTween.ToAlpha(() => jammingSprite.color, num => jammingSprite.color = num, 0.0f, fadeTime));
            fadeSeq.OnComplete(() => AnimationComplete(fadeSeq));
        }

        /// <summary>
        /// アニメーション終了時
        /// </summary>
        private void AnimationComplete(Sequence sequence)
        {
            sequence.Complete();
            Destroy(gameObject);
        }
    }
}
