/*
 * Updates a save's total and consecutive login counts from the time since its stored tick
 * timestamp, then stores now, so every call restarts the 24-hour window.
 */
using System;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    public class LoginChecker
    {
        public static void UpdateLoginData(SaveData savedata, DateTime now)
        {
            // Zero ticks marks a save with no previous login.
            if (savedata.prevLoginDateTime == 0)
            {
                savedata.totalLocalLoginCount = 1;
                savedata.continuityLocalLoginCount = 1;
            }
            else
            {
                //プレイヤーのプレイデータのログイン時間をDateTime型に保存しなおす
                var prev = new DateTime(savedata.prevLoginDateTime);
                var elapsed = now - prev;
                if (1 <= elapsed.Days)
                {
                    savedata.totalLocalLoginCount++;
                    // Days of 1 means 24 to 48 hours and extends the streak, while 2 or more
                    // resets it to 1.
                    savedata.continuityLocalLoginCount = elapsed.Days == 1 ? ++savedata.continuityLocalLoginCount : 1;
                }
            }

            //最終ログイン時間を更新する
            savedata.prevLoginDateTime = now.Ticks;
        }
    }
}
