/*
 * Singleton countdown that sets IsReward once more than returnTime seconds (180 by default) have
 * accumulated, then stays frozen until a caller clears IsReward.
 */
using UnityEngine;

/// <summary>
/// リサーチの帰還報酬を受け取るまでの時間を管理するクラス
/// </summary>
namespace TelvaBex.CalnoTor
{
    public class LaboMoveRewardReturnTimeManager : SingletonMonoBehaviour<LaboMoveRewardReturnTimeManager>
    {
        [SerializeField] private float returnTime = 180.0f;
        [SerializeField] private float returnTimer;

        private bool isReward;

        public bool IsReward
        {
            get { return isReward; }
            set { isReward = value; }
        }

        // Update is called once per frame
        void Update()
        {
            if (isReward)
            {
                return;
            }

            returnTimer += Time.deltaTime;

            if (returnTimer > returnTime)
            {
                isReward = true;
                // Any time past returnTime is discarded, and the next cycle starts from zero.
                returnTimer = 0.0f;
            }
        }
    }
}
