/*
 * Enemy that moves in a straight line and restores its own HP while below MaxHp, one point each
 * time a timer passes repairTime. Each restore updates the HP text and plays a short color and
 * scale pulse on it. InitialSetting caches the text components and must run before MoveUpdate
 * reaches a restore.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace TelvaBex
{
    namespace CalnoTor
    {
        /// <summary>
        /// HP回復タイプの敵を操作するクラス
        /// 他の敵のHPを回復させる
        /// </summary>
        public class RepairEnemy : Enemy
        {
            /// <summary>
            /// Serializable, so these animation settings can be edited in the inspector as one
            /// group on the enemy.
            /// </summary>
            [System.Serializable]
            public class RepairAnimation
            {
                /// <summary>
                /// HpText標準サイズ
                /// </summary>
                public Vector3 defultScale = new Vector3(1.0f,1.0f,1.0f);
                
                /// <summary>
                /// 拡縮アニメーションで拡大するサイズ
                /// </summary>
                public Vector3 scaleTo = new Vector3(2.5f, 2.5f, 1.0f);

                /// <summary>
                /// 拡縮アニメーションで縮小するサイズ
                /// </summary>
                public Vector3 scaleFrom = new Vector3(0.5f, 0.5f, 1.0f);
                
                /// <summary>
                /// HpText標準色
                /// </summary>
                public Color defaultColor = Color.white;

                /// <summary>
                /// HPアニメーション時の色
                /// </summary>
                public Color toColor = Color.green;
                
                /// <summary>
                /// アニメーションの速さ
                /// </summary>
                public float animationSpeed = 0.1f;
            }

            /// <summary>
            /// HP回復のタイムラグ
            /// </summary>
            [SerializeField,Tooltip("HP回復のタイム")]
            private float repairTime = 5.0f;

            /// <summary>
            /// Seconds accumulated toward the next restore; the timer only advances while Hp is
            /// below MaxHp.
            /// </summary>
            private float repairTimer;

            private RectTransform hpTextRect;

            private TextMeshPro hpText;
            
            [SerializeField,Tooltip("HP増加時のアニメーション設定")]
            private RepairAnimation repairAnimation = null;

            protected override void InitialSetting()
            {
                hpTextRect = HPTextMesh.gameObject.GetComponent<RectTransform>();
                hpText = HPTextMesh;
            }

            protected override void MoveUpdate()
            {
                transform.position += MoveVec * Speed * Time.deltaTime;

                // Movement is applied before this check, so a full-HP enemy keeps moving, and any
                // Hp above MaxHp is clamped back down.
                if (Hp >= MaxHp) {
                    Hp = MaxHp;
                    return;
                }
                repairTimer += Time.deltaTime;

                //回復する時
                if (repairTime < repairTimer)
                {
                    // Resetting to zero drops any overshoot. With repairTime 5 and Hp 3 of 5, one
                    // point returns after just over 5 seconds and full HP after just over 10.
                    repairTimer = 0.0f;
                    Hp++;
                    hpText.text = string.Format("{0}", Hp);

                    Sequence seq = DOTween.Sequence();

                    hpText.color = repairAnimation.toColor;
                    seq.SetEase(Ease.Linear);
                    // The text grows to scaleTo, shrinks to scaleFrom, then returns to
                    // defultScale, each step taking animationSpeed, so the default pulse lasts 0.3
                    // seconds.
                    seq.Append(hpTextRect.DOScale(repairAnimation.scaleTo, repairAnimation.animationSpeed));
                    seq.Append(hpTextRect.DOScale(repairAnimation.scaleFrom, repairAnimation.animationSpeed));
                    seq.Append(hpTextRect.DOScale(repairAnimation.defultScale, repairAnimation.animationSpeed));
                    seq.OnComplete(()=> { HpUpAnimationEnd(seq); });
                }
            }

            /// <summary>
            /// HP増加アニメーションが終了した時
            /// </summary>
            /// <param name="sequence"></param>
            private void HpUpAnimationEnd(Sequence sequence)
            {
                // Restores the text color that was switched to toColor when the pulse started.
                hpText.color = repairAnimation.defaultColor;
                sequence.Complete();
            }

            protected override void OnTriggerEnter2D(Collider2D collision)
            {
                base.OnTriggerEnter2D(collision);
            }

            protected override void Damage(int damage)
            {
                base.Damage(damage);
            }
        }
    }
}
