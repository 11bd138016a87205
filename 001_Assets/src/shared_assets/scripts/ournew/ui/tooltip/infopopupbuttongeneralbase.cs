/*
 * Abstract base for buttons that open an info popup. Awake resolves the button, the target
 * transform and an optional highlight text by ID, then registers the click listener. On click, the
 * highlight text is stored on the popup data, and the data and target transform are passed to
 * InfoPopupManager to open the popup. Subclasses supply the data through InfoPopupData and may
 * override TargetTransform.
 */
using UnityEngine;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
    /// Info popup button (general base).
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public abstract class InfoPopupButtonGeneralBase : MonoBehaviour
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupButtonGeneralBase: ";

        [SerializeField]
        [RequiredComponentID(typeof(Button), true)]
        protected string _ButtonComponentID = "info_popup_button";
        private Button _Button;

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), true)]
        protected string _TargetTransformComponentID = "info_popup_target_transform";
        private RectTransform _TargetTransform;

        /// <summary>
        /// Empty by default, which makes the highlight text optional; it is only looked up when an
        /// ID is set.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _HighlightTextComponentID = string.Empty;
        private Text _HighlightText;

        #endregion Member variables

        private NewRequiredComponentsWithID _NewComponentsWithID;

        #region Delegates

        /// <summary>
        /// Gets the info popup data.
        /// </summary>
        protected abstract InfoPopupGuiDataBase.DataBase InfoPopupData { get; }

        #endregion Delegates

        #region Class methods

        /// <summary>
        /// Fetched on first use, added to the object if it is missing, and cached.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        #region Components with ID

        /// <summary>
        /// Updates the components with ID.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            // Mandatory components.
            _Button = NewComponentsWithID.GetRegisteredComponent<Button>(_ButtonComponentID);

            _TargetTransform = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_TargetTransformComponentID);

            // Optional components.
            if (!_HighlightTextComponentID.IsEmptyOrNull())
            {
                _HighlightText = NewComponentsWithID.GetRegisteredComponent<Text>(_HighlightTextComponentID);
            }
        }

        #endregion Components with ID

        /// <summary>
        /// Gets the rect transform for the target game object.
        /// </summary>
        protected virtual RectTransform TargetTransform
        {
            get { return _TargetTransform; }
        }

        #region MonoBehaviour

        /// <summary>
        /// Not virtual, so subclasses that declare their own Awake must call this one. Without it
        /// the button gets no click listener.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();

            _Button.onClick.AddListener(OnButtonClicked);
        }

        #endregion MonoBehaviour

        #region Event callbacks

        private void OnButtonClicked()
        {
            // Set on every click because the field is not serialized. A null value makes the popup
            // clear its highlighted label. InfoPopupData and TargetTransform are read at click
            // time, so overrides can pick values based on current state.
            InfoPopupData._HighlightText = _HighlightText;
            InfoPopupManager.Get().OpenInfoPopupScreen(InfoPopupData, TargetTransform);
        }

        #endregion Event callbacks

        #endregion Class methods

    }
}
