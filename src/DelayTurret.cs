/*
 * Turret whose volley sends every loaded bullet along the cannon's current up direction. It gives
 * each bullet a delay time taken from BulletSpecial, then hands it to the object pool.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex
{
    namespace CalnoTor
    {
        public class DelayTurret : Turret
        {
            protected override void FireUpdate()
            {
                base.FireUpdate();
            }

            protected override void BulletFire()
            {
                base.BulletFire();
                Vector3 vec = CannonPivot.rotation * Vector3.up;

                for (int i = 0; i < Bullets.Length; i++)
                {
                    Bullets[i].BulletInitialSetting(vec.normalized, BulletDamage, ShotRange, BulletType, BaseData.baseColor, PreviewRunning);
                    // Every bullet needs a DelayBullet component: GetComponent returns null
                    // without one, and this assignment then throws.
                    Bullets[i].gameObject.GetComponent<DelayBullet>().DelayTime = BulletSpecial;
                    Bullets[i].transform.parent = ObjectPool.transform;
                }
                for (int i = 0; i < Bullets.Length;i++)
                {
                    Bullets[i] = null;
                }
            }
        }
    }
}
