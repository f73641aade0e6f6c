using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// ベース兵器の配置時に広がる輪のアニメーション
    /// 触れた敵にダメージを与える
    /// </summary>
    public class CreateBaseAnimation : MonoBehaviour
    {
        /// <summary>輪のスプライト</summary>
        [SerializeField]
        private SpriteRenderer ringSprite = default;

        /// <summary>広がり終わった時の大きさ</summary>
        [SerializeField]
        private float endScale = 3.0f;

        /// <summary>広がる時間</summary>
        [SerializeField]
        private float animationTime = 0.5f;

        /// <summary>輪の当たり判定</summary>
        private CircleCollider2D circleCollider2D = null;

        /// <summary>触れた敵が受けるダメージ</summary>
        private int damage = 0;
        public int Damage
        {
            get { return damage; }
        }

        /// <summary>
        /// 輪を広げて消す
        /// </summary>
        /// <param name="baseDamage">敵が受けるダメージ</param>
        /// <param name="baseColor">ベースの色</param>
        public void CreateAnimation(int baseDamage, Color baseColor)
        {
            damage = baseDamage;
            circleCollider2D = gameObject.GetComponent<CircleCollider2D>();

            // The ring starts as a point on the base and fades out while it grows.
            transform.localScale = Vector3.zero;
            ringSprite.color = baseColor;
            gameObject.SetActive(true);
            circleCollider2D.enabled = true;

            Sequence seq = DOTween.Sequence();
            seq.SetEase(Ease.OutQuad);
            seq.Append(transform.DOScale(new Vector3(endScale, endScale, 1f), animationTime));
            seq.Join(DOTween.ToAlpha(() => ringSprite.color, num => ringSprite.color = num, 0.0f, animationTime));
            seq.OnComplete(() => AnimationComplete(seq));
        }

        /// <summary>
        /// アニメーション終了時
        /// </summary>
        private void AnimationComplete(Sequence sequence)
        {
            sequence.Complete();
            // Deactivated rather than destroyed: the ring is a part of the base prefab.
            circleCollider2D.enabled = false;
            gameObject.SetActive(false);
        }
    }
}
