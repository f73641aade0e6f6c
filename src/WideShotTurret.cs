/*
 * Turret that fires a spread volley, pairing each bullet with the move point at its index; that
 * point sets both where the bullet waits and the angle it leaves at. FireUpdate loads and
 * positions the bullets when the slots are empty, and AnimationComplete sets FireFlag once they
 * arrive. When the cannon's ray hits something, BulletFire launches them together, then clears the
 * slots and FireFlag for the next load.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex
{
    namespace CalnoTor
    {
        public class WideShotTurret : Turret
        {
            [SerializeField]
            private Transform[] movePoints = null;

            protected override void FireUpdate()
            {
                //弾丸がいなければ発射しない
                if (Bullets[0] == null && !FireFlag)
                {
                    for(int i = 0; i < Bullets.Length; i++)
                    {
                        Bullets[i] = this.ObjectPool.BulletInstantiate(BulletType);
                        Bullets[i].SpriteColor = BaseData.baseColor;
                        Bullets[i].transform.rotation = Quaternion.identity;
                        Bullets[i].transform.parent = CannonPivot;
                        // Turning each bullet to its move point's angle lines it up with the
                        // direction it is later launched in.
                        Bullets[i].gameObject.transform.localRotation = movePoints[i].localRotation;
                        Bullets[i].gameObject.transform.localPosition = CreatePoint.localPosition;
                    }

                    Sequence = DOTween.Sequence();
                    Sequence.SetEase(Ease.Linear);
                    Sequence.Append(Bullets[0].transform.DOLocalMove(movePoints[0].localPosition, ShotInterval));
                    for (int i = 1; i < Bullets.Length; i++)
                    {
                        Sequence.Join(Bullets[i].transform.DOLocalMove(movePoints[i].localPosition, ShotInterval));
                    }
                    Sequence.OnComplete(()=> { AnimationComplete(Sequence); });
                }

                if (!FireFlag)
                {
                    return;
                }
                //弾丸の発射方向
                Ray = new Ray(ShotPoint.position, CannonPivot.rotation * Vector3.up);
                // Only the ray along the cannon's own up direction is tested, so the side bullets
                // fire whenever the centre line finds a target.
                Hit2D = Physics2D.Raycast(Ray.origin, Ray.direction, ShotRange, GetLayerMask);

                //発射判定
                if (Hit2D.collider)
                {
                    BulletFire();
                    ShotTimer = 0.0f;
                }

            }

            /// <summary>
            /// 移動アニメーションが終了したら
            /// </summary>
            /// <param name="seq"></param>
            private void AnimationComplete(Sequence seq) {
                FireFlag = true;
                seq.Complete();
            }

            /// <summary>
            /// 弾丸を発射する
            /// </summary>
            protected override void BulletFire()
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ShootBullet");

                for (int i = 0; i < Bullets.Length; i++)
                {
                    Quaternion movePointRotation = movePoints[i].localRotation;
                    // The move point's rotation is applied within the cannon's frame, so a point
                    // turned 15 degrees sends its bullet 15 degrees off the cannon's aim.
                    Vector3 vec = CannonPivot.rotation * movePointRotation *  Vector3.up;
                    Bullets[i].BulletInitialSetting(vec.normalized, BulletDamage, ShotRange, BulletType, BaseData.baseColor, PreviewRunning);
                    Bullets[i].transform.parent = ObjectPool.transform;
                }
                for (int i = 0; i < Bullets.Length;i++)
                {
                    Bullets[i] = null;
                }
                FireFlag = false;
            }
        }
    }
}
