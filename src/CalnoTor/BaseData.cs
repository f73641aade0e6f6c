using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// One buildable base kind: its look, its turret, and its status at level 1 and at the max
    /// level. BaseLevelData blends the two for the levels between.
    /// </summary>
    [CreateAssetMenu(menuName = "CalnoTor/BaseData", fileName = "BaseData")]
    public class BaseData : ScriptableObject
    {
        /// <summary>
        /// The member name is the id of the base's save entry (BaseLevelData.AssignId).
        /// Main, Base, Sub, DelayBase and LaserBase load one bullet per shot; the others load
        /// floor(BulletEffect) bullets.
        /// </summary>
        public enum BaseType
        {
            Main,
            Base,
            Sub,
            RapidBase,
            HomingBase,
            DelayBase,
            LaserBase,
            WideShotBase,
        }

        public enum StatusType
        {
            BuildingNecessaryValue,
            FireRate,
            AttacRange,
            AimSpeed,
            ReturnJammingTime,
            BulletDamage,
            BulletEffect,
        }

        /// <summary>
        /// One row of the status table.
        /// </summary>
        [System.Serializable]
        public class StatusData
        {
            [Header("建設に必要なリソース")] public float buildingNecessaryValue;

            [Header("発射間隔")] public float fireRate;

            [Header("射程")] public float attacRange;

            [Header("照準速度")] public float aimSpeed;

            [Header("ジャミングからの復帰時間")] public float returnJammingTime;

            [Header("弾のダメージ")] public float bulletDamage;

            [Header("弾の特殊効果")] public float bulletEffect;
        }

        [Header("ベースの種類")] public BaseType baseType;

        [Header("ベースの色")] public Color baseColor = Color.white;

        [Header("アイコン")] public Sprite mainSprite;

        [Header("ベースのプレハブ")] public GameObject basePrefab;

        [Header("砲台データ")] public TurretData turretData;

        [Header("砲台の種類")] public TurretData.TurretType turretType;

        [Header("設置時のエフェクト")] public EffectControl.EffectType effectType;

        [Header("レベルデータ")] public BaseLevelData baseLevelData = new BaseLevelData();

        [Header("最大レベル")] public int maxLevelData = 10;

        [Header("強化コストの係数")] public float proportionalityConstantA;
        public float proportionalityConstantB;

        /// <summary>
        /// Index 0 is the level 1 row, index 1 the max level row.
        /// </summary>
        [Header("ステータス(0:Lv1 1:最大Lv)")] public List<StatusData> statusDatas = new List<StatusData>();

        /// <summary>
        /// ステータス表から値を探す
        /// </summary>
        /// <param name="index">0:Lv1 1:最大Lv</param>
        /// <param name="type">ステータスの種類</param>
        public float SearchStatus(int index, StatusType type)
        {
            StatusData status = statusDatas[index];

            switch (type)
            {
                case StatusType.BuildingNecessaryValue: return status.buildingNecessaryValue;
                case StatusType.FireRate: return status.fireRate;
                case StatusType.AttacRange: return status.attacRange;
                case StatusType.AimSpeed: return status.aimSpeed;
                case StatusType.ReturnJammingTime: return status.returnJammingTime;
                case StatusType.BulletDamage: return status.bulletDamage;
                case StatusType.BulletEffect: return status.bulletEffect;
            }

            Debug.LogErrorFormat("NO_StatusType_{0}", type);
            return 0f;
        }
    }
}
