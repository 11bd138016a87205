using System;
using UnityEngine;

namespace Our.UI
{
    /// <summary>
    /// Shows currency values (a cost, a reward, what is missing): one indicator per currency, hidden when zero,
    /// its status telling whether the player has that much.
    /// </summary>
    public class CurrencyValuesGUI : ScreenComponentBase
    {
        private const string TAG = "CurrencyValuesGUI: ";

        [SerializeField][RequiredComponentID(typeof(IntegerValueIndicatorWithStatusAndIconUI), ComponentIDAttribute.Options.OptionOptional)]
        protected string _CoinsIndicatorComponentID = "coins_value_indicator";

        [SerializeField][RequiredComponentID(typeof(IntegerValueIndicatorWithStatusAndIconUI), ComponentIDAttribute.Options.OptionOptional)]
        protected string _ResourcesIndicatorComponentID = "resources_value_indicator";

        [SerializeField][RequiredComponentID(typeof(IntegerValueIndicatorWithStatusAndIconUI), ComponentIDAttribute.Options.OptionOptional)]
        protected string _HardCurrencyIndicatorComponentID = "hard_currency_value_indicator";

        /// <summary> (value, player's value) -> status shown; by default whether the player has enough. </summary>
        public Func<int, int, bool> _GetValueStatus;

        public void SetData(CurrencyValues values)
        {
            PlayerDataHandler player = GameData.Get().PlayerDataHandler;
            SetValue(_CoinsIndicatorComponentID, values._SoftCurrency._Coins, player.Coins);
            SetValue(_ResourcesIndicatorComponentID, values._SoftCurrency._Resources, player.Resources);
            SetValue(_HardCurrencyIndicatorComponentID, values._HardCurrency, player.HardCurrency);
        }

        private void SetValue(string indicatorID, int value, int currentUserValue)
        {
            var indicator = UnityGuiUtils.GetComponentWithID<IntegerValueIndicatorWithStatusAndIconUI>(gameObject, indicatorID);
            if (indicator == null)
            {
                return;
            }

            indicator.gameObject.SetActive(value > 0);
            if (value > 0)
            {
                bool status = _GetValueStatus != null ? _GetValueStatus(value, currentUserValue) : value <= currentUserValue;
                indicator.SetValue(value, status);
            }
        }
    }
}
