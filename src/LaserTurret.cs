/*
 * Turret that, after the base fire step, launches all loaded bullets along the cannon's up
 * direction. It sets each bullet's LaserHp from BulletSpecial, then reparents the bullets to the
 * pool and empties its slots.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex
{
    namespace CalnoTor
    {
        public class LaserTurret : Turret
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
                    // Flooring turns the setting into a whole number, so 2.7 gives a LaserHp of 2.
                    Bullets[i].gameObject.GetComponent<LaserBullet>().LaserHp = Mathf.FloorToInt(BulletSpecial);
                    Bullets[i].transform.parent = ObjectPool.transform;
                }
                for (int i = 0; i < Bullets.Length; i++)
                {
                    Bullets[i] = null;
                }
            }

        }
    }
}
