/*
 * Extends the general info popup with a next-level reward block. Awake runs the base setup first
 * and then looks up the reward amount label and its root by ID. Each rebuild runs the general
 * rebuild and then decides the block's visibility. The block is shown only when the popup data is
 * GeneralData carrying the show_next_level_reward modifier, and it is filled with the hard
 * currency of the player's pending level reward; otherwise it is hidden.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
	/// GUI data component (info popup, general Top Left).
	/// </summary>
    public class InfoPopupGuiDataGeneralTopLeft : InfoPopupGuiDataGeneral
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupGuiDataGeneralTopLeft: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _NextLevelRewardAmmountID = "next_level_reward_ammount";
        private Text _NextLevelRewardAmmount;

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform))]
        protected string _NextLevelRewardRootID = "next_level_reward_root";
        private RectTransform _NextLevelRewardRoot;

        /// <summary>
        /// This field has no SerializeField, so the inspector cannot change it. It must match one
        /// token of the data's space-separated modifier flags exactly.
        /// </summary>
        protected string _ShowRewardModifier = "show_next_level_reward";

        #endregion Member variables

        protected new void Awake()
        {
            base.Awake();

            _NextLevelRewardAmmount = NewComponentsWithID.GetRegisteredComponent<Text>(_NextLevelRewardAmmountID);
            _NextLevelRewardRoot = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_NextLevelRewardRootID);
        }

        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            var data = this.Data as GeneralData;
            // A null cast result, meaning data that is not GeneralData, falls into the else branch
            // and hides the block instead of throwing.
            if (data != null && data.HasModifier(_ShowRewardModifier))
            {
                _NextLevelRewardAmmount.text = GameData.Get().PlayerDataHandler.GetPendingRewardForLevel()._HardCurrency.ToString();
                _NextLevelRewardRoot.gameObject.SetActive(true);
            }
            else
            {
                _NextLevelRewardRoot.gameObject.SetActive(false);
            }
        }
    }
}
