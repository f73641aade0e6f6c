/*
 * Counts the bases that could be upgraded now and, if any can, loops a tween of the button image's
 * color toward colorTo and then toward colorFrom. The loop runs until AnimationStart builds a new
 * one or the object is destroyed.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class ResultGoToLaboAnimation : MonoBehaviour
    {
        [SerializeField]
        Image goToLaboButtonImage;

        /// <summary>
        /// Read again from GameData on each AnimationStart call.
        /// </summary>
        BaseDataList baseDataList;

        [SerializeField]
        float animationSpeed = 0.1f;

        [SerializeField]
        Color colorTo = Color.white;

        [SerializeField]
        Color colorFrom = Color.white;

        Sequence sequence;

        public void AnimationStart()
        {
            baseDataList = SingletonMonoBehaviour<GameData>.Instance.GameBaseDataList;
            int availableBaseCount = 0;
            for(int i = 0; i < baseDataList.baseData.Length; i++)
            {
                BaseLevelData baseLevelData = baseDataList.baseData[i].baseLevelData;
                int necessaryResource =
                    baseLevelData.CalcNecessaryResource(
                        baseDataList.baseData[i].proportionalityConstantA,
                        baseDataList.baseData[i].proportionalityConstantB);
                // Bases at or above the labo level are skipped and never counted, even when
                // affordable.
                if (baseLevelData.BaseLevel >= SingletonMonoBehaviour<GameData>.Instance.LaboLevel) continue;
                // The comparison is strict: a cost of 100 with a total of 100 does not count.
                if (necessaryResource < SingletonMonoBehaviour<GameData>.Instance.AllTotalResource)
                {
                    availableBaseCount += 1;
                }
            }
            // With no upgradable base, no new sequence is built and any earlier pulse keeps
            // running.
            if(availableBaseCount > 0)
            {
                // A pulse from an earlier start is replaced, not doubled.
                sequence.Kill();
                sequence = DOTween.Sequence();
                sequence.SetEase(Ease.Linear);
                // -1 loops forever, until the screen is destroyed.
                sequence.SetLoops(-1);
                sequence.Append(DOTween.To(() => goToLaboButtonImage.color, (Color color) => goToLaboButtonImage.color = color, colorTo, animationSpeed));
                sequence.Append(DOTween.To(() => goToLaboButtonImage.color, (Color color) => goToLaboButtonImage.color = color, colorFrom, animationSpeed));
            }
        }

        private void OnDestroy()
        {
            // Stops the looping sequence so it no longer writes to the image.
            sequence.Kill();
        }
    }
}
