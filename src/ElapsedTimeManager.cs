/*
 * Measures real time since the last reset and adds each closed interval to a running total.
 * ResetStartTime closes the open interval into the total and starts a new one, and GetTime reads
 * the open interval.
 */
using UnityEngine;

namespace TelvaBex
{
	public class ElapsedTimeManager : SingletonMonoBehaviour<ElapsedTimeManager>
	{
		float startTime;

		float reserveElapsedTime;

		public void Start()
		{
			// Here ResetStartTime adds all the time since startup to the total, which the next
			// line then zeroes; swapping the two lines would keep that amount. After this, resets
			// at 10 s and 25 s make the total 15.
			ResetStartTime();

			reserveElapsedTime = 0;
		}

		public void ResetStartTime()
		{
			reserveElapsedTime += GetTime();

			startTime = Time.realtimeSinceStartup;
		}

		public float GetTime()
		{
			return Time.realtimeSinceStartup - startTime;
		}

		public float GetReserveElapsedTime()
		{
			return reserveElapsedTime;
		}
	}
}
