/*
 * A ScriptableObject asset, created from the CalnoTor asset menu, that maps each TurretType to the
 * prefab assigned to it in the inspector.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [CreateAssetMenu(menuName = "CalnoTor/TurretData", fileName = "TurretData")]
    public class TurretData : ScriptableObject
    {
        [SerializeField]
        private GameObject normalTurretPrefab;
        [SerializeField]
        private GameObject rapidTurretPrefab;
        [SerializeField]
        private GameObject homingTurretPrefab;
        [SerializeField]
        private GameObject delayTurretPrefab;
        [SerializeField]
        private GameObject laserTurretPrefab;
        [SerializeField]
        private GameObject wideShotTurretPrefab;

        /// <summary>
        /// Unity serializes enum fields by their integer value, so reordering these members would
        /// change which turret a saved field selects.
        /// </summary>
        public enum TurretType
        {
            NormalTurret,
            RapidTurret,
            HomingTurret,
            DelayTurret,
            LaserTurret,
            WideShotTurret,
        }

        /// <summary>
        /// Every one of the six named members has a case. A value outside the enum, such as
        /// (TurretType)6, logs an error and returns null. An unassigned prefab field also returns
        /// null, but without logging, so callers must handle null either way.
        /// </summary>
        public GameObject TurretPrefab(TurretType turretType)
        {
            switch (turretType)
            {
                case TurretType.NormalTurret: return normalTurretPrefab;
                case TurretType.RapidTurret: return rapidTurretPrefab;
                case TurretType.HomingTurret: return homingTurretPrefab;
                case TurretType.DelayTurret: return delayTurretPrefab;
                case TurretType.LaserTurret: return laserTurretPrefab;
                case TurretType.WideShotTurret: return wideShotTurretPrefab;
            }

            Debug.LogErrorFormat("NO_TurretType_{0}", turretType);
            return null;
        }
    }
}
