/*
 * Info popup screen that finds its animator, close button, indicator target and data component by
 * ID. When opened with data, it checks the data with the data component, fills it in, mirrors the
 * indicator target onto a given rect and animates open through an animator bool. It registers with
 * InfoPopupManager in Start and unregisters in OnDestroy. The close button only sets the animator
 * bool back to false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class InfoPopup : BaseUnityUIScreen
    {
        private const string TAG = "InfoPopup: ";

        [RequiredComponentIDAttribute(typeof(Animator), isOptional: true)]
        [SerializeField]
        private string _AnimatorComponentID = "animator";

        [RequiredComponentIDAttribute(typeof(Button), isOptional: true)]
        [SerializeField]
        private string _CloseButtonComponentID = "close_button";

        [RequiredComponentIDAttribute(typeof(RectTransform), isOptional: true)]
        [SerializeField]
        private string _IndicatorTargetComponentID = "indicator_target";

        [RequiredComponentIDAttribute(typeof(InfoPopupGuiDataBase), isOptional: true)]
        [SerializeField]
        private string _BuildingInfoPopupGuiDataComponentID = "data_component";

        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        private Animator _Animator;
        private Button _CloseButton;
        private RectTransform _IndicatorTarget;
        private InfoPopupGuiDataBase _BuildingInfoPopupGuiData;
        private NewRequiredComponentsWithID _NewComponentsWithID;
        protected NewRequiredComponentsWithID NewComponentsWithID { get { if (_NewComponentsWithID == null) { _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>(); } return _NewComponentsWithID; } }

        private void UpdateComponentsWithID()
        {
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _CloseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CloseButtonComponentID);
            _IndicatorTarget = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_IndicatorTargetComponentID);
            _BuildingInfoPopupGuiData = NewComponentsWithID.GetRegisteredComponent<InfoPopupGuiDataBase>(_BuildingInfoPopupGuiDataComponentID);
        }

        /// <summary>
        /// Validity is decided entirely by the data component's CheckDataValidity.
        /// </summary>
        public Boolean CanSetData(InfoPopupGuiDataBase.DataBase popupData)
        {
            return _BuildingInfoPopupGuiData.CheckDataValidity(popupData);
        }

        public void OpenScreen(InfoPopupGuiDataBase.DataBase popupData, RectTransform indicatorRect)
        {
            // Invalid data logs an error that includes the data, and the method returns without
            // filling or opening anything.
            if (!CanSetData(popupData))
            {
                Debug.LogError(TAG + "Cannot open building info popup with invalid data ({0}).".Format_(popupData), gameObject);
                return;
            }

            _BuildingInfoPopupGuiData.SetData(popupData);

            _IndicatorTarget.MirrorTransform(indicatorRect);

            OpenScreen();
            // Set after OpenScreen to drive the open animation; OnCloseButtonClicked sets it back
            // to false.
            _AnimatorController._ScreenOpenState.SetValue(true);
            _BuildingInfoPopupGuiData.SetData(popupData);
        }

        #region Unity
        protected override void Awake()
        {
            // Components are resolved after base.Awake, and the animator controller is bound to
            // the resolved Animator before any open call sets its bool.
            base.Awake();
            UpdateComponentsWithID();

            _AnimatorController.Initialize(_Animator);

            // The close button is optional; only when it is present does clicking it clear the
            // open state.
            if (_CloseButton != null)
            {
                _CloseButton.onClick.AddListener(OnCloseButtonClicked);
            }
        }

        protected void Start()
        {
            // Paired with the unregister call in OnDestroy, keeping the popup known to
            // InfoPopupManager for its lifetime.
            InfoPopupManager.Get().RegisterInfoPopup(this);
        }

        protected void OnDestroy()
        {
            base.OnDestroy();
            InfoPopupManager.Get().UnregisterInfoPopup(this);
        }

        private void OnCloseButtonClicked()
        {
            _AnimatorController._ScreenOpenState.SetValue(false);
        }
        #endregion

        /// <summary>
        /// Holds the single bool property that opens and closes the popup; RegisterProperties adds
        /// it to the base controller.
        /// </summary>
        [Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _ScreenOpenState = new GUIAnimatorBoolProperty(String.Empty);

            protected override void RegisterProperties()
            {
                AddProperty(_ScreenOpenState);
            }
        }
    }
}
