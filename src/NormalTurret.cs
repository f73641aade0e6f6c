/*
 * Turret that, after the base fire step, launches every loaded bullet straight along the cannon's
 * up direction, moves it under the object pool and clears its slot.
 */
using UnityEngine;

namespace TelvaBex
{
    namespace CalnoTor
    {
        public class NormalTurret : Turret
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
                    // Reparenting detaches the bullet from CannonPivot, so it no longer follows
                    // the cannon's rotation.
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
