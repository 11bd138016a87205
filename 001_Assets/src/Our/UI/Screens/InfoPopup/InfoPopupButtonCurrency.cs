/*
 * Info popup button whose popup data is a serialized currency data object, handed out through the
 * InfoPopupData override.
 */
using UnityEngine;

namespace Our.UI
{
    public class InfoPopupButtonCurrency : InfoPopupButtonGeneralBase
    {
        private const string TAG = "InfoPopupButtonCurrency: ";

        [SerializeField]
        private InfoPopupGuiDataCurrency.CurrencyData _InfoPopupData = new InfoPopupGuiDataCurrency.CurrencyData();

        protected override InfoPopupGuiDataBase.DataBase InfoPopupData { get { return _InfoPopupData; } }
    }
}
