using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// Used on workshop screen to display dynamic emplacements list.
    /// </summary>
    [RequireComponent(typeof(EmplacementGuiData))]
    [RequireComponent(typeof(DynamicScreenComponent))]
    public class EmplacementIndicator : ScreenComponentBase, ISelectableUI
    {
        #region Fields

        private const string TAG = "EmplacementIndicator: ";

        /// <summary>
        /// Button component ID. Button component will be received from this ID.
        /// </summary>
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Button), true)]
        protected string _ButtonComponentID = "button";

        /// <summary>
        /// Button component.
        /// </summary>
        private Button _Button = null;

        private EmplacementGuiData _EmplacementGuiData = null;

        #endregion

        #region Methods

        /// <summary>
        /// This method is used to call EmplacementGuiData with same name.
        /// Sets selected state of the indicator.
        /// </summary>
        /// <param name="selected"></param>
        void ISelectableUI.SetSelected(bool selected)
        {
            // Reachable only through ISelectableUI. It forwards to the highlight on the GUI data
            // component.
            EmplacementGuiData.SetSelected(selected);
        }

        private void UpdateComponentsWithID()
        {
            _Button = NewComponentsWithID.GetRegisteredComponent<Button>(_ButtonComponentID);
        }

        #endregion

        #region Properties

        /// <summary>
        /// This indicator's OnUISelectedDelegate.
        /// </summary>
        public OnSetSelectedUIDelegate OnSetSelectedUI
        {
            get;
            set;
        }

        /// <summary>
        /// Get emplacement handler.
        /// </summary>
        public EmplacementDataHandlerBase EmplacementDataHandler
        {
            get
            {
                return EmplacementGuiData.EmplacementDataHandler;
            }
        }

        /// <summary>
        /// Getter for EmplacementGuiData.
        /// Sets EmplacementGuiData if it is null.
        /// </summary>
        private EmplacementGuiData EmplacementGuiData
        {
            get
            {
                if(_EmplacementGuiData == null)
                {
                    // Resolved lazily, so Initialize works even when called before Awake.
                    // RequireComponent normally means nothing gets added here.
                    _EmplacementGuiData = gameObject.GetOrAddComponent<EmplacementGuiData>();
                }

                return _EmplacementGuiData;
            }
        }


        #endregion

        public void Initialize(EmplacementDataHandlerBase emplacementDataHandler)
        {
            EmplacementGuiData.SetData(emplacementDataHandler);
            // The handler must be non-null. The GameObject is renamed after it.
            gameObject.name = emplacementDataHandler.name;
        }

        #region ScreenComponentBase Implementation

        protected void Awake()
        {
            UpdateComponentsWithID();
            _Button.onClick.AddListener(OnButtonClicked);

            base.Awake();
        }

        #endregion

        #region Event handlers

        private void OnButtonClicked()
        {
            // Selection is only reported to the owner through the delegate. The indicator does not
            // highlight itself; the owner calls SetSelected.
            if (OnSetSelectedUI != null)
            {
                OnSetSelectedUI(this, true);
            }
        }

        #endregion
    }
}
