/*
 * Passes the tag of anything entering this 2D trigger to the assigned turret.
 */
using UnityEngine;
namespace TelvaBex.CalnoTor
{
    public class HitEvent : MonoBehaviour
    {
        [SerializeField] Turret turret;

        void OnTriggerEnter2D(Collider2D collision)
        {
            turret.HitTurretCollider(collision.gameObject.tag);
        }
    }
}
