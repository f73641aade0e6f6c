/*
 * Turret that loads a row of bullets and slides them into a staggered line in front of the cannon.
 * Once its ray detects a target, it releases them one at a time. bulletPreparationFlag spans the
 * whole cycle, from loading until the firing coroutine has emptied the slots, so no new load
 * starts while shots are still pending. FireFlag marks the loaded row as ready and is cleared as
 * soon as firing begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace TelvaBex
{
    namespace CalnoTor
    {
        public class RapidTurret : Turret
        {
            [SerializeField, Tooltip("連射開始時間")]
            private float rapidInterval = 0.3f;

            [SerializeField, Tooltip("弾丸の間隔")]
            private float bulletInterVal = 0.2f;

            private bool bulletPreparationFlag = false;

            protected override void FireUpdate()
            {
                if (Bullets[0] == null && !FireFlag && !bulletPreparationFlag)
                {
                    bulletPreparationFlag = true;
                    for(int i = 0; i < Bullets.Length; i++)
                    {
                        Bullets[i] = this.ObjectPool.BulletInstantiate(BulletType);
                        Bullets[i].SpriteColor = BaseData.baseColor;
                        Bullets[i].transform.rotation = Quaternion.identity;
                        Bullets[i].transform.parent = CannonPivot;
                        Bullets[i].gameObject.transform.localRotation = Quaternion.identity;
                        Bullets[i].gameObject.transform.localPosition = CreatePoint.localPosition;
                    }
                    Sequence = DOTween.Sequence();
                    Sequence.SetEase(Ease.Linear);
                    Sequence.Append(Bullets[0].transform.DOLocalMove(ShotPoint.localPosition, ShotInterval));
                    for(int i = 1; i < Bullets.Length; i++)
                    {
                        
                        // Each bullet stops bulletInterVal further along the cannon's local up.
                        // With the default 0.2 and three bullets, they end at offsets 0, 0.2 and
                        // 0.4 from ShotPoint, all moving at the same time over ShotInterval.
                        Sequence.Join(Bullets[i].transform.DOLocalMove(ShotPoint.localPosition + Vector3.up * bulletInterVal * i, ShotInterval));
                    }
                    Sequence.OnComplete(()=> { AnimationComplete(Sequence); });
                }

                if (!FireFlag)
                {
                    return;
                }

                Ray = new Ray(ShotPoint.position, CannonPivot.rotation * Vector3.up);
                Hit2D = Physics2D.Raycast(Ray.origin, Ray.direction, ShotRange, GetLayerMask);

                //発射判定
                if (Hit2D.collider && FireFlag)
                {
                    // FireFlag is cleared before firing, so the following frames skip the ray test
                    // while the coroutine releases the bullets.
                    FireFlag = false;
                    BulletFire();
                    ShotTimer = 0.0f;
                }
            }

            private void AnimationComplete(Sequence seq)
            {
                FireFlag = true;
                seq.Complete();
            }

            protected override void BulletFire()
            {
                StartCoroutine(RapidBullet());
            }

            private IEnumerator RapidBullet()
            {
                // Fires from the last index, the bullet furthest forward, back to index 0, waiting
                // rapidInterval seconds between shots. The aim is read again for every shot, so
                // later bullets follow the cannon if it turns.
                for(int i = Bullets.Length - 1; 0 <= i ;i--)
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ShootBullet");
                    
                    Vector3 vec = CannonPivot.rotation * Vector3.up;
                    Bullets[i].BulletInitialSetting(vec.normalized, BulletDamage, ShotRange, BulletType, BaseData.baseColor, PreviewRunning);
                    Bullets[i].transform.parent = ObjectPool.transform;
                    yield return new WaitForSeconds(rapidInterval);
                }
                for (int i = 0; i < Bullets.Length; i++)
                {
                    Bullets[i] = null;
                }
                bulletPreparationFlag = false;
            }
        }
    }
}
