/*
 * Counts pause requests and stops game time by adding a 0 time scale to TimeScaleManager on the
 * first request, then removing it when the count returns to zero or a forced unpause comes in.
 */
using UnityEngine;

namespace TelvaBex {
	// ポーズに関する機能を管理するクラス
	public class PauseManager : SingletonMonoBehaviour<PauseManager>
	{
		// ポーズのリクエスト数
		private int pauseCount = 0;

		public void SetupParam()
		{
			pauseCount = 0;
		}

		// ゲーム中のポーズをリクエスト
		public void Pause()
		{
			// Only the first request adds the 0 scale, so exactly one entry is in TimeScaleManager
			// while paused.
			if(pauseCount == 0)
			{
				TimeScaleManager.Instance.AddTimeScale(0.0f);
			}

			++pauseCount;
		}

		// ゲーム中のポーズ解除をリクエスト
		public void UnPause(bool isForce = false)
		{
			if(pauseCount == 0)
			{
				return;
			}

			--pauseCount;

			// A forced call drops every outstanding request at once.
			if(isForce || 0 >= pauseCount)
			{
				TimeScaleManager.Instance.RemoveTimeScale(0.0f);

				// Keeps the count from staying above zero after a forced unpause.
				pauseCount = 0;
			}
		}

		// ポーズを行っているかどうか
		public bool IsPause()
		{
			return 0 < pauseCount;
		}

		// ポーズのリクエストが複数重なっているかどうか
		public bool PauseCheck()
		{
			// True only when two or more requests overlap.
			if (pauseCount > 1)
			{
				return true;
			}
			return false;
		}
	}
}
