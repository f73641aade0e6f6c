/*
 * Each method sends one named game event through FirebaseAnalyticsTracker. Stage events carry the
 * stage number under the key stage, play time carries seconds and the lab ad carries labo_level.
 * The tutorial event has no parameter. Continue and result ads each have a pair of events, one for
 * watched and one for not watched.
 */
using Firebase.Analytics;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// ゲーム内のイベントをAnalyticsに送信する
    /// Each call queues one event through FirebaseAnalyticsTracker, which sends it once Firebase
    /// is ready.
    /// </summary>
    public static class AnalyticsTracker
    {
        /// <summary>
        /// Parameter keys are shared by every event that reports the same value, so a dashboard can
        /// group the events on one key.
        /// </summary>
        private static readonly string ParameterStage = "stage";
        private static readonly string ParameterSeconds = "seconds";
        private static readonly string ParameterLaboLevel = "labo_level";

        //ステージクリア
        public static void SendClearStage(int stage)
        {
            // The int stage widens to the long overload of Parameter.
            FirebaseAnalyticsTracker.LogEvent("clear_stage", new Parameter(ParameterStage, stage));
        }

        //ステージ初クリア
        public static void SendFirstClearStage(int stage)
        {
            FirebaseAnalyticsTracker.LogEvent("first_clear_stage", new Parameter(ParameterStage, stage));
        }

        //チュートリアルクリア
        public static void SendClearTutorial()
        {
            // This is the one event sent with no parameter.
            FirebaseAnalyticsTracker.LogEvent("clear_tutorial");
        }

        //プレイ時間
        public static void SendPlayTime(float seconds)
        {
            // The float seconds widens to the double overload of Parameter.
            FirebaseAnalyticsTracker.LogEvent("play_time", new Parameter(ParameterSeconds, seconds));
        }

        //コンティニュー広告を見た
        public static void SendUseContinueAd(int stage)
        {
            FirebaseAnalyticsTracker.LogEvent("use_continue_ad", new Parameter(ParameterStage, stage));
        }

        //コンティニュー広告を見なかった
        public static void SendUnUseContinueAd(int stage)
        {
            // Sent when the continue ad is declined; it pairs with use_continue_ad above.
            FirebaseAnalyticsTracker.LogEvent("unuse_continue_ad", new Parameter(ParameterStage, stage));
        }

        //リザルト広告を見た
        public static void SendUseResultAd(int stage)
        {
            FirebaseAnalyticsTracker.LogEvent("use_result_ad", new Parameter(ParameterStage, stage));
        }

        //リザルト広告を見なかった
        public static void SendUnUseResultAd(int stage)
        {
            FirebaseAnalyticsTracker.LogEvent("unuse_result_ad", new Parameter(ParameterStage, stage));
        }

        //ラボ広告を見た
        public static void SendUseLaboAd(int laboLevel)
        {
            FirebaseAnalyticsTracker.LogEvent("use_labo_ad", new Parameter(ParameterLaboLevel, laboLevel));
        }
    }
}
