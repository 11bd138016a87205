/*
 * Drives one cover's tile on a building screen, showing its sprites, name, unlock level, creation
 * cost and time, counts and locked or selected animator state, all taken from the attached cover
 * data handler. Awake resolves the UI parts by registered ID, starts the animator controller and
 * hooks the cover button. RebuildGUI copies handler state into those parts and runs again whenever
 * the cover, its building or the shared cover institute raises a change event. Subscriptions to
 * those events exist only while the screen is visible and are moved to the new handler across a
 * data change. Clicks and pressure touches are passed out through two public delegate fields with
 * the cover handler attached.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
    [RequireComponent(typeof(Our.NewRequiredComponentsWithID))]
    public class BuildingScreenCoverCoverIndicator : GuiDataComponentBase
    {
        /// <summary>
        /// Groups the animator parameters this tile drives; Awake initialises it only when an
        /// Animator was found, and SetSelected and RebuildGUI set values only under that same
        /// check.
        /// </summary>
        [Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _IsLocked = new GUIAnimatorBoolProperty("is_locked");
            public GUIAnimatorBoolProperty _IsSelected = new GUIAnimatorBoolProperty("is_selected");
            public GUIAnimatorIntProperty _RemainingCoverCapacity = new GUIAnimatorIntProperty(string.Empty);

            /// <summary>
            /// Each property must be added here to take part in the controller; the three are
            /// registered in the same order as they are declared.
            /// </summary>
            protected override void RegisterProperties()
            {
                AddProperty(_IsLocked);
                AddProperty(_IsSelected);
                AddProperty(_RemainingCoverCapacity);
            }
        }

        private const string TAG = "BuildingScreenCoverCoverIndicator: ";

        /// <summary>
        /// Each ID below names a registered UI part; UpdateComponentsWithID resolves only the IDs
        /// that pass its emptiness check, and every other field stays null.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Animator))]
        protected string _AnimatorComponentID = "cover_animator";

        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        protected string _CoverImageComponentID = "cover_image";
        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        protected string _CoverBigImageComponentID = string.Empty;
        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        protected string _CoverProfileImageComponentID = string.Empty;

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _CoverNameComponentID = "cover_name";
        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        protected string _CoverTypeImageComponentID = string.Empty;
        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        protected string _CoverButtonComponentID = "cover_button";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _CreatedCoversStatusComponentID = "created_covers_status";
        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _RemainingCoverCapacityLabelComponentID = string.Empty;

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _BuildTimeTextComponentID = string.Empty;
        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _CreationCostCoinsTextComponentID = string.Empty;
        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _CreationCostScrapTextComponentID = string.Empty;

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _RequiredPlayerLevelToUnlockComponentID = string.Empty;

        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        /// <summary>
        /// The paired strings are picked by RebuildGUI depending on whether the related capacity is
        /// zero; leaving a string empty makes RebuildGUI show the bare number instead.
        /// </summary>
        [SerializeField]
        private LocalisedString _CreatedCoversAvailableMoreString = new LocalisedString();
        [SerializeField]
        private LocalisedString _CreatedCoversUnavailableMoreString = new LocalisedString();
        [SerializeField]
        private LocalisedString _RemainingCoversAvailableString = new LocalisedString();
        [SerializeField]
        private LocalisedString _RemainingCoversUnvailableString = new LocalisedString();

        private Animator _Animator = null;

        private List<Image> _CoverImages = null;
        private List<Image> _CoverBigImages = null;
        private List<Image> _CoverProfileImages = null;

        private Text _CoverName = null;
        private Image _CoverTypeImage = null;
        private Button _CoverButton = null;

        private Text _CreatedCoversStatus = null;
        private Text _RemainingCoverCapacityLabel = null;

        private Text _BuildTimeText = null;
        private Text _CreationCostCoinsText = null;
        private Text _CreationCostScrapText = null;

        private Text _RequiredPlayerLevelToUnlock = null;

        /// <summary>
        /// Image IDs resolve to lists, so several images can share one ID and all receive the same
        /// sprite; every other ID resolves to a single component.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            if (!_AnimatorComponentID.IsEmptyOrNull())
                _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);

            if (!_CoverImageComponentID.IsEmptyOrNull())
                _CoverImages = NewComponentsWithID.GetRegisteredComponents<Image>(_CoverImageComponentID);

            if (!_CoverBigImageComponentID.IsEmptyOrNull())
                _CoverBigImages = NewComponentsWithID.GetRegisteredComponents<Image>(_CoverBigImageComponentID);

            if(!_CoverProfileImageComponentID.IsEmptyOrNull())
                _CoverProfileImages = NewComponentsWithID.GetRegisteredComponents<Image>(_CoverProfileImageComponentID);

            if (!_CoverNameComponentID.IsEmptyOrNull())
                _CoverName = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverNameComponentID);

            if (!_CoverTypeImageComponentID.IsEmptyOrNull())
                _CoverTypeImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CoverTypeImageComponentID);

            if (!_CoverButtonComponentID.IsEmptyOrNull())
                _CoverButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CoverButtonComponentID);

            if (!_CreatedCoversStatusComponentID.IsEmptyOrNull())
                _CreatedCoversStatus = NewComponentsWithID.GetRegisteredComponent<Text>(_CreatedCoversStatusComponentID);

            if (!_RemainingCoverCapacityLabelComponentID.IsEmptyOrNull())
                _RemainingCoverCapacityLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_RemainingCoverCapacityLabelComponentID);

            if (!_BuildTimeTextComponentID.IsEmptyOrNull())
                _BuildTimeText = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildTimeTextComponentID);

            if(!_CreationCostCoinsTextComponentID.IsEmptyOrNull())
                _CreationCostCoinsText = NewComponentsWithID.GetRegisteredComponent<Text>(_CreationCostCoinsTextComponentID);
            if(!_CreationCostScrapTextComponentID.IsEmptyOrNull())
                _CreationCostScrapText = NewComponentsWithID.GetRegisteredComponent<Text>(_CreationCostScrapTextComponentID);

            if (!_RequiredPlayerLevelToUnlockComponentID.IsEmptyOrNull())
                _RequiredPlayerLevelToUnlock = NewComponentsWithID.GetRegisteredComponent<Text>(_RequiredPlayerLevelToUnlockComponentID);
        }

        /// <summary>
        /// The cast uses as, so this is null whenever Data is not a CoverDataHandlerBase, and
        /// RebuildGUI and both subscription methods then do nothing.
        /// </summary>
        public CoverDataHandlerBase CoverData
        {
            get
            {
                return Data as CoverDataHandlerBase;
            }
        }

        /// <summary>
        /// Without the null check this would write to a controller that Awake never initialised.
        /// </summary>
        public void SetSelected(bool selected)
        {
            if(_Animator != null)
                _AnimatorController._IsSelected.SetValue(selected);
        }

        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            SubscribeDelegates();
        }
        
        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();

            UnsubscribeDelegates();
        }

        /// <summary>
        /// Runs while CoverData still returns the old handler, so the old handler's events are
        /// released before the data is swapped; without this the old cover would keep rebuilding
        /// this tile.
        /// </summary>
        protected override void OnBeforeDataChange()
        {
            base.OnBeforeDataChange();

            if(Application.isPlaying)
                UnsubscribeDelegates();
        }

        /// <summary>
        /// Resubscribes to the new handler only if the screen is showing; otherwise
        /// OnScreenBecameVisible does it later.
        /// </summary>
        protected override void OnAfterDataChange()
        {
            base.OnAfterDataChange();

            if(Application.isPlaying && ParentScreen.IsVisible)
                SubscribeDelegates();
        }
        
        protected override void RebuildGUI()
        {
            if(CoverData != null)
            {
                if(_CoverImages != null)
                    _CoverImages.ForEach(image => image.sprite = CoverData.CoverSprite);
				if(_CoverBigImages != null)
					_CoverBigImages.ForEach (image => image.sprite = CoverData.CoverBigSprite);
                if(_CoverProfileImages != null)
                    _CoverProfileImages.ForEach(image => image.sprite = CoverData.CoverProfileSprite);

                if(_CoverTypeImage != null)
                    _CoverTypeImage.sprite = CoverData.CoverTypeSprite;

                // The unlock level is always read from the cover building's first level data,
                // whatever the building's current level is.
                if(_RequiredPlayerLevelToUnlock != null)
                {
                    _RequiredPlayerLevelToUnlock.text = CoverData.CoverBuildingHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel.ToString();
                }

                // Both capacities stay 0 for a cover that is not created yet, which selects the
                // "unavailable" strings below and sends 0 to the animator.
                int coverCapacity = 0;
                int notCreatedCapacity = 0;
                if(CoverData.IsCoverCreated)
                {
                    notCreatedCapacity = CoverData.CalcFreeNotCreatedCoverCapacity();
                    coverCapacity = CoverData.CalcFreeCoverCapacity();

                    // Cost and build time texts are written only for created covers; for a locked
                    // cover they keep whatever text they had before.
                    var createCost = CoverData.CurrentPlayerCoverProperties._CreateCoverCost._SoftCurrencyCost;
                    if (_CreationCostCoinsText != null)
                    {
                        _CreationCostCoinsText.text = createCost._Coins.ToString();
                    }

                    if(_CreationCostScrapText != null)
                    {
                        _CreationCostScrapText.text = createCost._Resources.ToString();
                    }

                    if (_BuildTimeText != null)
                    {
                        int createTime = GameData.Get().CoverBuildingDataHandler.GetCurrentCreationTime(CoverData);
                        _BuildTimeText.text = GenericTimeFormatter.FormatStatic(createTime);
                    }
                }

                if (_CoverName != null)
                {
                    _CoverName.text = CoverData.CoverName;
                }

                if (_Animator != null)
                {
                    // Locked simply means not yet created; the animator also gets the not-created
                    // capacity, which is 0 for a locked cover.
                    var isLocked = !CoverData.IsCoverCreated;
                    _AnimatorController._IsLocked.SetValue(isLocked);
                    _AnimatorController._RemainingCoverCapacity.SetValue(notCreatedCapacity);
                }

                if(_CreatedCoversStatus != null)
                {
                    int createdCount = CoverData.GetCreatedCoversCount();
                    // The choice depends on the free created capacity, not on the count. For
                    // example, 3 created with 0 free uses the "unavailable" string, and 3 created
                    // with 2 free uses the "available" one.
                    LocalisedString format = (coverCapacity == 0) ? _CreatedCoversUnavailableMoreString : _CreatedCoversAvailableMoreString;
                    string formatedText = string.Empty;
                    if(format.IsEmpty)
                    {
                        formatedText = createdCount.ToString();
                    }
                    else if(format.TranslatedRawString.Contains("{1}"))
                    {
                        int currentCapacity = CoverData.IsCoverCreated ? CoverData.GetCurrentPlayerCreatedCoversCapacity() : 0;
                        formatedText = format.Format(createdCount, currentCapacity);
                    }
                    else
                    {
                        formatedText = format.Format(createdCount);
                    }
                    
                    _CreatedCoversStatus.text = formatedText;
                }

                if (_RemainingCoverCapacityLabel != null)
                {
                    // With 2 not-created slots free, the "available" string is formatted with 2;
                    // with 0 the "unavailable" string is formatted with 0.
                    LocalisedString format = (notCreatedCapacity == 0) ? _RemainingCoversUnvailableString : _RemainingCoversAvailableString;
                    string formatedText = string.Empty;
                    if (format.IsEmpty)
                    {
                        formatedText = notCreatedCapacity.ToString();
                    }
                    else
                    {
                        formatedText = format.Format(notCreatedCapacity);
                    }

                    _RemainingCoverCapacityLabel.text = formatedText;
                }
            }
        }

        /// <summary>
        /// The new keyword hides the base Awake, so base.Awake is called explicitly and runs before
        /// the ID lookups.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            UpdateComponentsWithID();

            if (_Animator != null)
            {
                _AnimatorController.Initialize(_Animator);
            }

            if (_CoverButton != null)
            {
                _CoverButton.onClick.AddListener(OnCoverButtonClicked);
                // A PressureButton also reports the start of a pressure touch, which is forwarded
                // through a separate delegate from the ordinary click.
                if(_CoverButton is PressureButton)
                {
                    var button = _CoverButton as PressureButton;
                    button._OnBeginPressureTouch.AddListener(OnCoverButtonPressureTouchBegin);
                }
            }
        }

		/// <summary>
		/// Builds the tutorial ID from the button's parent GameObject name. For example, a parent
		/// named "slot_2" gives "button_buildcover_slot_2".
		/// </summary>
		public void UpdateTutorialImportantButton()
		{
			var important = _CoverButton.GetComponent<TutorialImportantButtonUIComponent> ();
			if (important != null) {
				important.ID = "button_buildcover_" + important.gameObject.transform.parent.gameObject.name;
			}
        }

        /// <summary>
        /// Public delegate field that screens assign; it is called with the current CoverData,
        /// which may be null if Data is not a cover handler.
        /// </summary>
        public delegate void OnCoverButtonPressureTouchBeginDelegate(CoverDataHandlerBase coverDataHandler);
        public OnCoverButtonPressureTouchBeginDelegate _OnCoverButtonPressureTouchBegin;
        private void OnCoverButtonPressureTouchBegin()
        {
            if (_OnCoverButtonPressureTouchBegin != null)
                _OnCoverButtonPressureTouchBegin(CoverData);
        }

        /// <summary>
        /// Same pattern as the pressure delegate: the owner receives the tile's cover handler so it
        /// can tell which cover was clicked.
        /// </summary>
        public delegate void OnCoverButtonClickedDelegate(CoverDataHandlerBase coverDataHandler);
        public OnCoverButtonClickedDelegate _OnCoverButtonClicked;
        private void OnCoverButtonClicked()
        {
            if(_OnCoverButtonClicked != null)
                _OnCoverButtonClicked(CoverData);
        }
        
        /// <summary>
        /// Removing the handlers first makes repeated calls harmless, because removing a handler
        /// that was never added leaves the delegate unchanged, so no handler is registered twice.
        /// </summary>
        private void SubscribeDelegates()
        {
            if(CoverData != null)
            {
                UnsubscribeDelegates();

                // The first two events belong to this cover; the last three come from the shared
                // institute handler and fire for every cover, which is why their handlers compare
                // the cover argument.
                CoverData.CoverBuildingHandler._OnBuildingLevelChanged += OnCoverBuildingLevelChanged;
                CoverData._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;
                GameData.Get().CoverBuildingDataHandler._OnStartedCreatingCover += OnStartedCreatingCover;
                GameData.Get().CoverBuildingDataHandler._OnFinishedCreatingCover += OnFinishedCreatingCover;
                GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged += OnCoverInsitituteLevelChanged;
            }
        }

        /// <summary>
        /// This must remove exactly the five handlers that SubscribeDelegates adds, or stale
        /// handlers stay attached to the handlers.
        /// </summary>
        private void UnsubscribeDelegates()
        {
            if(CoverData != null)
            {
                CoverData.CoverBuildingHandler._OnBuildingLevelChanged -= OnCoverBuildingLevelChanged;
                CoverData._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;
                GameData.Get().CoverBuildingDataHandler._OnStartedCreatingCover -= OnStartedCreatingCover;
                GameData.Get().CoverBuildingDataHandler._OnFinishedCreatingCover -= OnFinishedCreatingCover;
                GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged -= OnCoverInsitituteLevelChanged;
            }   
        }

        /// <summary>
        /// Subscribed on this cover's own building handler, so it needs no cover check.
        /// </summary>
        private void OnCoverBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            RebuildGUI();
        }

        /// <summary>
        /// This event is raised by the cover's own handler, but the comparison still guards against
        /// any other handler reaching this method.
        /// </summary>
        private void OnCreatedCoversCountChanged(CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount)
        {
            if(coverDataHandler == CoverData)
                RebuildGUI();
        }

        /// <summary>
        /// The institute raises this for every cover, so only the matching tile rebuilds.
        /// </summary>
        private void OnStartedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            if(coverDataHandler == CoverData)
                RebuildGUI();
        }

        private void OnFinishedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            if(coverDataHandler == CoverData)
                RebuildGUI();
        }

        /// <summary>
        /// A change in the institute level can change costs, times and capacities for every cover,
        /// so the tile rebuilds without filtering.
        /// </summary>
        private void OnCoverInsitituteLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            RebuildGUI();
        }
    }
}
