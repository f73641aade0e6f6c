/*
 * Asset that computes the resource cost of a labo level-up from a geometric term and a linear
 * term.
 */
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    [CreateAssetMenu(menuName = "CalnoTor/Data/LaboData")]
    public class LaboData : ScriptableObject
    {
        [SerializeField] private float proportionalityConstantA;
        [SerializeField] private float proportionalityConstantB;

        public int experiencePoint = 10;
        public int maxLaboLevel = 100;

        public int CalcNecessaryLaboLevelUpResource(int laboLevel)
        {
            int NecessaryLevelResource = experiencePoint;

            for (int i = 1; i < laboLevel; i++)
            {
                // Example with A=1.5, B=2 and level 3: 10 becomes 15, then 23 (22.51 rounds up),
                // the B term is 6, and integer division returns 14.
                NecessaryLevelResource = Mathf.RoundToInt(NecessaryLevelResource * proportionalityConstantA + 0.01f);
            }

            int ltimesB = Mathf.RoundToInt(laboLevel * proportionalityConstantB);

            return (NecessaryLevelResource + ltimesB) / 2;
        }
    }
}
