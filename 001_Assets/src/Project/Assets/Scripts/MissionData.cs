/*
 * Defines a ScriptableObject asset holding one mission's limits and reward tables, for both the
 * regular mission and endless mode. Rewards groups the XP, SC and score amounts. MissionRewards
 * adds per-star shares, and its indexer returns a scaled copy of the total for one star.
 * EndlessReward reads the endless limits and the three endless reward tables through the read-only
 * properties.
 */
using UnityEngine;
using System;

namespace Our
{
    public class MissionData : ScriptableObject
    {
        private const string TAG = "MissionData: ";

        private const int _MaxStars = 3;

        public float _MissionTimeLimit;
        public int _MissionCpLimit;
        [SerializeField]
        private MissionRewards _TotalMissionRewards;

        public float _EndlessTimeLimit;
        public int _EndlessCpLimit;
        [SerializeField]
        public Rewards _EndlessRewardsForCompletedStage;
        [SerializeField]
        public Rewards _EndlessTimeRewards;
        [SerializeField]
        public Rewards _EndlessCpSpentRewards;

        #region Properties
        public MissionRewards TotalMissionRewards
        {
            get { return _TotalMissionRewards; }
        }

        public Rewards EndlessStageRewards
        {
            get { return _EndlessRewardsForCompletedStage; }
        }

        public Rewards EndlessTimeRewards
        {
            get { return _EndlessTimeRewards; }
        }

        public Rewards EndlessCpSpentRewards
        {
            get { return _EndlessCpSpentRewards; }
        }
        #endregion

        [Serializable]
        public class Rewards
        {
            public int _XP;
            public int _SC;
            public int _Score;
        }

        [Serializable]
        public class MissionRewards : Rewards // Percentage Fractions for each Star result if needed!
        {
            [SerializeField]
            private float[] _StarFractions = new float[MissionData._MaxStars] { 0.4f, 0.3f, 0.3f };

            /// <summary>
            /// Valid indices are 0 to 2. Any other index, or a serialized share array whose length
            /// is no longer 3, returns null instead of throwing, so callers must check for null.
            /// </summary>
            public MissionRewards this[int index]
            {
                get
                {
                    if (index < 0 || (index >= _MaxStars) || _StarFractions.Length != MissionData._MaxStars)
                    {
                        return null;
                    }

                    return Fraction(_StarFractions[index]);
                }
            }

            /// <summary>
            /// Each amount is scaled and rounded on its own. Example: 100 XP at 0.4 gives 40, and
            /// 25 SC at 0.3 gives 7.5, which Mathf.RoundToInt turns into 8.
            /// </summary>
            private MissionRewards Fraction(float fraction)
            {
                MissionRewards result = new MissionRewards();

                result._XP    = Mathf.RoundToInt(_XP * fraction);
                result._SC    = Mathf.RoundToInt(_SC * fraction);
                result._Score = Mathf.RoundToInt(_Score * fraction);

                return result;
            }
        }
    }
}
