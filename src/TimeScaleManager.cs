/*
 * Combines time-scale requests from several callers: each call adds or removes one value, and
 * every frame Update sets Time.timeScale to the smallest value in the list, or to 1 when the list
 * is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex {
	// ゲーム速度に関する機能を管理するクラス
	public class TimeScaleManager : SingletonMonoBehaviour<TimeScaleManager>
	{
		// ゲーム速度
		private List<float> timeScaleList = new List<float>();
		
		public void SetupParam()
		{
			timeScaleList.Clear();
		}
		
		// 1.0 通常 0:停止
		public void AddTimeScale(float scale)
		{
			timeScaleList.Add(scale);
		}

		// 1.0 通常 0:停止
		public void RemoveTimeScale(float scale)
		{
			// Removes only the first matching value, so each AddTimeScale needs its own
			// RemoveTimeScale.
			timeScaleList.Remove(scale);
		}

		private void Update()
		{
			if(timeScaleList.Count <= 0)
			{
				// With no requests, time runs at normal speed.
				Time.timeScale = 1.0f;
				return;
			}
			
			// The slowest request wins; for example, [1.0, 0.5, 0] gives 0, a full stop.
			float minTimeScale = timeScaleList[0];
			
			for(int i=1; i<timeScaleList.Count; ++i)
			{
				if(minTimeScale > timeScaleList[i])
				{
					minTimeScale = timeScaleList[i];
				}
			}
			
			Time.timeScale = minTimeScale;
		}
	}
}
