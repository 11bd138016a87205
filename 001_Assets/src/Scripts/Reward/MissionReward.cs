/*
 * Works out score, SC and XP for one mission attempt and updates the MissionStats passed in. On
 * success, pass score is granted every time, but pass SC and XP only on the first finish, which
 * also fills the unpaid pools for the time star and the money star. Each star earns score from
 * this run's fraction and pays only the SC and XP gained over the best earlier fraction, drawing
 * from its pool. A failed mission leaves everything at zero.
 */
using UnityEngine;

namespace Our
{
	public class MissionReward : Reward
	{
		private const string TAG = "MissionReward: ";

		/// <summary>
		/// Indexes into TotalMissionRewards: the pass reward, the time star and the money star.
		/// </summary>
		private const int PassRewardIndex = 0;
		private const int TimeRewardIndex = 1;
		private const int MoneyRewardIndex = 2;

		public MissionReward(bool missionSuccess, float timeSinceLevelLoad, float cpSpent, MissionData missionData, MissionStats missionStats)
		{
			_XP = 0;
			_SC = 0;
			_Score = 0;

			bool updateMissionStats = false;
			int tmpSc = 0;
			int tmpXp = 0;

			if (missionSuccess)
			{
				// Always reward the player with "pass mission" score, even if the pass mission
				// reward was already given before
				_Score += missionData.TotalMissionRewards[PassRewardIndex]._Score;

				if (!missionStats._Finished)
				{
					missionStats._Finished = missionSuccess;
					updateMissionStats = true;

					_SC += missionData.TotalMissionRewards[PassRewardIndex]._SC;
					_XP += missionData.TotalMissionRewards[PassRewardIndex]._XP;

					missionStats._SecondScLeftover = missionData.TotalMissionRewards[TimeRewardIndex]._SC;
					missionStats._SecondXpLeftover = missionData.TotalMissionRewards[TimeRewardIndex]._XP;

					missionStats._ThirdScLeftover = missionData.TotalMissionRewards[MoneyRewardIndex]._SC;
					missionStats._ThirdXpLeftover = missionData.TotalMissionRewards[MoneyRewardIndex]._XP;
				}

				// The fraction is the limit divided by the value: a 120-second limit and 150
				// seconds taken give 0.8, while 100 seconds give 1.2.
				float newFraction = GetCompletitionFraction(missionData._MissionTimeLimit, timeSinceLevelLoad);
				float fractionDiff = newFraction - missionStats._SecondStarFraction;
				// Score scales with this run's fraction, even above 1, whether or not SC and XP
				// are paid.
				_Score += Mathf.RoundToInt((float)missionData.TotalMissionRewards[TimeRewardIndex]._Score * newFraction);
				// SC and XP are paid only for beating the stored fraction, and never again once
				// that fraction has reached 1.
				if (fractionDiff > 0f && missionStats._SecondStarFraction < 1f)
				{
					if (newFraction >= 1f)
					{
						// Paying out whatever is left in the pool makes the star's total payout
						// equal its full reward despite earlier rounding.
						tmpSc = missionStats._SecondScLeftover;
						tmpXp = missionStats._SecondXpLeftover;
					}
					else
					{
						float rewardFractionNew = GetRewardFraction(newFraction);
						tmpSc = Mathf.RoundToInt(rewardFractionNew * (float)missionData.TotalMissionRewards[TimeRewardIndex]._SC);
						tmpXp = Mathf.RoundToInt(rewardFractionNew * (float)missionData.TotalMissionRewards[TimeRewardIndex]._XP);

						// Subtracting the share earned at the old best pays only the increase.
						// Example: with a 100 SC reward and curve values of 0.3 now and 0.1
						// before, 30 - 10 = 20 SC are paid.
						float rewardFractionOld = GetRewardFraction(missionStats._SecondStarFraction);
						tmpSc -= Mathf.RoundToInt(rewardFractionOld * (float)missionData.TotalMissionRewards[TimeRewardIndex]._SC);
						tmpXp -= Mathf.RoundToInt(rewardFractionOld * (float)missionData.TotalMissionRewards[TimeRewardIndex]._XP);
					}

					_SC += tmpSc;
					_XP += tmpXp;
					missionStats._SecondStarFraction = newFraction;
					missionStats._SecondScLeftover -= tmpSc;
					missionStats._SecondXpLeftover -= tmpXp;

					updateMissionStats = true;
				}

				// The money star repeats the time star logic, using the CP limit and the CP spent.
				newFraction = GetCompletitionFraction(missionData._MissionCpLimit, cpSpent);
				fractionDiff = newFraction - missionStats._ThirdStarFraction;
				_Score += Mathf.RoundToInt((float)missionData.TotalMissionRewards[MoneyRewardIndex]._Score * newFraction);

				if (fractionDiff > 0f && missionStats._ThirdStarFraction < 1f)
				{
					if (newFraction >= 1f)
					{
						tmpSc = missionStats._ThirdScLeftover;
						tmpXp = missionStats._ThirdXpLeftover;
					}
					else
					{
						float rewardFraction = GetRewardFraction(newFraction);
						tmpSc = Mathf.RoundToInt(rewardFraction * (float)missionData.TotalMissionRewards[MoneyRewardIndex]._SC);
						tmpXp = Mathf.RoundToInt(rewardFraction * (float)missionData.TotalMissionRewards[MoneyRewardIndex]._XP);

						rewardFraction = GetRewardFraction(missionStats._ThirdStarFraction);
						tmpSc -= Mathf.RoundToInt(rewardFraction * (float)missionData.TotalMissionRewards[MoneyRewardIndex]._SC);
						tmpXp -= Mathf.RoundToInt(rewardFraction * (float)missionData.TotalMissionRewards[MoneyRewardIndex]._XP);
					}

					_SC += tmpSc;
					_XP += tmpXp;
					missionStats._ThirdStarFraction = newFraction;

					missionStats._ThirdScLeftover -= tmpSc;
					missionStats._ThirdXpLeftover -= tmpXp;

					updateMissionStats = true;
				}

				// UpdateHighScore sits on the left of the OR so it is always called, even when
				// updateMissionStats is already true.
				updateMissionStats = missionStats.UpdateHighScore(_Score) || updateMissionStats;
				missionStats.Save();

				UpdateTotalScore();
			}
		}


		private float GetCompletitionFraction(float limit, float value)
		{
			// Values below 1 count as 1, so zero time or CP does not divide by zero: a limit of 50
			// with 0 spent gives 50.
			return limit / Mathf.Max(value, 1f);
		}

		private float GetRewardFraction(float fraction)
		{
			// A fraction of 0 or less earns nothing. Otherwise the shared reward curve is sampled
			// at 1 minus the fraction, so 0.8 samples at 0.2.
			if(fraction <= 0f)
			{
				return 0f;
			}
			float frac = 1f - fraction;
			float rewardFraction = GameData.Get().PlayerDataHandler.GetMissionRewards._VariableRewards.Evaluate(frac);
			return rewardFraction;
		}

	}
}
