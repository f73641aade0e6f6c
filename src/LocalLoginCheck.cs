/*
 * Updates login counters in save data when a new login day starts. The day boundary sits at 05:00
 * instead of midnight. Callers pass the current time and the save data, which this code changes in
 * place, including the stored last-login ticks.
 */
using UnityEngine;
using System;
using TelvaBex;
using TelvaBex.CalnoTor;

namespace TelvaBex
{
	public class LocalLoginCheck : MonoBehaviour
	{
		// 日付ログインの際に日付切り替えを行う時間
		// 判定に日時を参照してるけど分と秒は見ない
		private static readonly int dayResetHour = 5;

		public LocalLoginCheck()
		{
		}

		// 最終起動時の日時から日をまたいでいるかを判定して、
		// 必要に応じて連続ログインとかの値を更新する
		public static void UpdateLoginData(SaveData saveData, DateTime now)
		{
			// 初回起動時
			if (saveData.prevLoginDateTime == 0)
			{
				saveData.totalLocalLoginCount = 1;
				saveData.continuityLocalLoginCount = 1;
			}
			else
			{
				// prevLoginDateTime holds DateTime ticks, as written at the end of this method.
				DateTime prevLoginTime = new DateTime(saveData.prevLoginDateTime);

				// 日付が切り替わる時間を反映するためにその分ずらした日付で比較する
				DateTime prevLoginDay = prevLoginTime.AddHours(-LocalLoginCheck.dayResetHour).Date;
				// Example: a last login at 04:30 on the 2nd shifts to 23:30 on the 1st; now at
				// 05:10 on the 2nd shifts to 00:10 on the 2nd. The difference is 1 day, so the
				// streak continues.
				DateTime nowDay = now.AddHours(-LocalLoginCheck.dayResetHour).Date;

				// When the difference is 0 or negative, neither counter changes, but the stored
				// time still moves to now.
				int diff = (nowDay - prevLoginDay).Days;
				// 1日違いなら連続ログインへ
				if (diff == 1)
				{
					saveData.totalLocalLoginCount++;
					saveData.continuityLocalLoginCount++;
				}
				// 1日より違ってたら休んだということで
				else if (diff > 1)
				{
					saveData.totalLocalLoginCount++;
					saveData.continuityLocalLoginCount = 1;
				}
			}

			// Stored for every call, including the first, so the next call compares against this
			// login.
			saveData.prevLoginDateTime = now.Ticks;
		}
	}
}
