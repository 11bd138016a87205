/*
 * Maps each ScoutMissionRewardType to a sprite through an inspector array indexed by the enum's
 * integer value, which GetIcon reads.
 */
using UnityEngine;


namespace Our
{
	public class ScrapyardMissionRewardIconsConfig : MonoBehaviour
	{
		[EnumBasedArray(typeof(ScrapyardBuildingDataHandler.ScoutMissionRewardType))]
		[SerializeField]
		private SpriteArrayWrapper _RewardIcons = new SpriteArrayWrapper();


		private const string TAG = "ScrapyardMissionRewardIconsConfig: ";


		public Sprite GetIcon(ScrapyardBuildingDataHandler.ScoutMissionRewardType reward)
		{
			return _RewardIcons[(int)reward];
		}
	}
}
