/*
 * Shared constants: tag names compared against GameObject tags, and angles in degrees.
 */
namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// タグ名と角度の定数
    /// </summary>
    public static class Const
    {
        //タグ
        public const string TagEnemy = "Enemy";
        /// <summary>
        /// Each tag string must equal a tag in the project's tag list exactly, or comparisons with
        /// it never match.
        /// </summary>
        public const string TagThroughEnemy = "ThroughEnemy";
        public const string TagMainBase = "MainBase";
        public const string TagBase = "Base";
        public const string TagBullet = "Bullet";
        public const string TagDelayBullet = "DelayBullet";
        public const string TagBaseEffect = "BaseEffect";
        public const string TagJamming = "Jamming";

        //角度
        public const float OneQuarter = 90f;
        /// <summary>
        /// Degrees: 90 is a quarter turn, 180 a half and 360 a full turn.
        /// </summary>
        public const float HalfRevolution = 180f;
        public const float OneRevolution = 360f;
    }
}
