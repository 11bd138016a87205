using UnityEngine;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
    /// Info popup button (general version).
    /// </summary>
    public class InfoPopupButtonGeneral : InfoPopupButtonGeneralBase
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupButtonGeneral: ";

        /// <summary>
        /// The same serialized instance is returned on every click. The highlight text set at click
        /// time therefore stays on it until the next click.
        /// </summary>
        [SerializeField]
        private InfoPopupGuiDataGeneral.GeneralData _InfoPopupData = new InfoPopupGuiDataGeneral.GeneralData();

        #endregion Member variables

        #region Class methods

        protected override InfoPopupGuiDataBase.DataBase InfoPopupData
        {
            get { return _InfoPopupData; }
        }

        #endregion Class methods
    }
}
