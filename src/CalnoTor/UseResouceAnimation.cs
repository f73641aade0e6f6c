using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// 敵を倒した時に出るリソース(クリスタル)のアニメーション
    /// 敵の位置から所持資源表示まで飛び、資源とスコアを1つ増やしてプールに戻る
    /// </summary>
    public class UseResouceAnimation : MonoBehaviour
    {
        /// <summary>飛んでいく時間</summary>
        [SerializeField]
        private float moveTime = 0.5f;

        /// <summary>オブジェクトプール</summary>
        private ObjectPool objectPool = null;

        /// <summary>資源の管理</summary>
        private ResourceControl resourceControl = null;

        /// <summary>飛んでいく先(所持資源表示)の座標</summary>
        private Vector3 targetPosition = Vector3.zero;

        /// <summary>
        /// 生成時の初期化
        /// </summary>
        /// <param name="pool">オブジェクトプール</param>
        /// <param name="targetLocalPosition">飛んでいく先の座標</param>
        /// <param name="resource">資源の管理</param>
        public void OnCreate(ObjectPool pool, Vector3 targetLocalPosition, ResourceControl resource)
        {
            objectPool = pool;
            targetPosition = targetLocalPosition;
            resourceControl = resource;
        }

        public void OnAwake()
        {
            gameObject.SetActive(true);
        }

        public void OnSleep()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        /// <param name="worldPosition">敵の位置</param>
        /// <param name="scale">敵の大きさ</param>
        public void StartAnimation(Vector3 worldPosition, Vector3 scale)
        {
            // 3D空間の座標からスクリーン位置に変換する
            // scale is not used: every crystal of a hit starts on the enemy's centre.
            transform.position = Camera.main.WorldToScreenPoint(worldPosition);

            // The target is a local position under the same parent as the crystals.
            Sequence seq = DOTween.Sequence();
            seq.SetEase(Ease.OutQuad);
            seq.Append(transform.DOLocalMove(targetPosition, moveTime));
            seq.OnComplete(() => AnimationComplete(seq));
        }

        /// <summary>
        /// アニメーション終了時。資源とスコアを増やしてプールに戻る
        /// </summary>
        private void AnimationComplete(Sequence sequence)
        {
            sequence.Complete();
            resourceControl.AddResource(1);
            resourceControl.AddScore(1);
            objectPool.ResoucePoolUsed(ObjectPool.PoolObjectType.Resouce, this);
        }
    }
}
