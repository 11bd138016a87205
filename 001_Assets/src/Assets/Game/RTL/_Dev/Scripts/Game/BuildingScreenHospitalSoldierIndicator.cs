/*
 * Drives one soldier's row in the hospital building screen. In Awake it finds its labels, icons,
 * buttons and animator by ID, and whenever RebuildGUI runs with soldier data it fills in the
 * sprites, name, unlock level, locked flag, healing time and cost, and injured counts. While the
 * parent screen is visible it listens to the soldier's building level, the soldier's injured
 * count, and the hospital's healing and level events. Level changes refresh everything; the other
 * events refresh only the injured part. Handlers are removed before the data changes and added
 * again afterwards, so they never stay attached to a previous soldier. Button clicks and pressure
 * touches go to public delegates, which receive the current soldier data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class BuildingScreenHospitalSoldierIndicator : GuiDataComponentBase
    {
        private const string TAG = "BuildingScreenHospitalSoldierIndicator: ";

        /// <summary>
        /// Filled from the registered component in UpdateComponentsWithID and null when its ID is
        /// empty; every write to an animator property first checks that it is non-null.
        /// </summary>
        [NonSerialized]
        public Animator _Animator = null;

        /// <summary>
        /// Each ComponentID string names a component registered with NewComponentsWithID; an empty
        /// string leaves the matching field unresolved, and the GUI code then skips that element.
        /// </summary>
        [RequiredComponentID(typeof(Animator), true)]
        [SerializeField]
        private string _AnimatorComponentID = "soldier_animator";

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _SoldierNameLabelComponentID = "soldier_name_label";

        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _SoldierIconComponentID = "soldier_icon";

        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _InjuredSoldierIconComponentID = string.Empty;

        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _InjuredSoldierBigIconComponentID = string.Empty;

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _InjuredNotHealedSoldiersCountLabelComponentID = "injured_not_healed_soldiers_count_label";

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _WoundedSoldiersStatusLabelComponentID = string.Empty;

        /// <summary>
        /// Values serialized under the name _OpenSoldierScreenButtonComponentID still load into
        /// this field.
        /// </summary>
        [RequiredComponentID(typeof(Button), true)]
        [FormerlySerializedAs("_OpenSoldierScreenButtonComponentID")]
        [SerializeField]
        private string _SoldierButtonComponentID = "soldier_button";

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _HealingTimeLabelComponentID = "healing_time_label";

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _HealingCostCoinsTextComponentID = string.Empty;

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _HealingBonusLabelComponentID = "healing_bonus_label";

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _RequiredPlayerLevelToUnlockComponentID = string.Empty;

        private Text _SoldierNameLabel = null;
        /// <summary>
        /// The icon lists start empty rather than null, so RebuildGUI's emptiness checks simply
        /// pass over them when no ID is set; _SoldierButtons starts null, and Awake checks it with
        /// IsEmptyOrNull.
        /// </summary>
        private List<Image> _SoldierIcons = new List<Image>();
        private List<Image> _InjuredSoldierIcons = new List<Image>();
        private List<Image> _InjuredSoldierBigIcons = new List<Image>();
        private Text _InjuredNotHealedSoldiersCountLabel = null;
        private Text _WoundedSoldiersStatusLabel = null;
        private List<Button> _SoldierButtons = null;
        private Text _HealingTimeLabel = null;
        private Text _HealingCostCoinsText = null;
        private Text _HealingBonusLabel = null;
        private Text _RequiredPlayerLevelToUnlock = null;

        /// <summary>
        /// Wraps the locked, selected and injured-count animator properties; it is initialized with
        /// _Animator in Awake, and only if an animator was found.
        /// </summary>
        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        /// <summary>
        /// Text for the wounded status label, formatted with the injured count and the soldier
        /// capacity; the zero variant below is used instead when the injured count is 0.
        /// </summary>
        [SerializeField]
        private LocalisedString _WoundedSoldiersStatusString = new LocalisedString();
        [SerializeField]
        private LocalisedString _ZeroWoundedSoldiersStatusString = new LocalisedString();

        /// <summary>
        /// Raised with the current SoldierData when any soldier button is clicked, or when a
        /// pressure button begins a pressure touch; BuildingScreenHospitalUnitInfoIndicator
        /// subscribes to both.
        /// </summary>
        public delegate void OnSoldierButtonClickedDelegate(SoldierDataHandlerBase soldierData);
        public OnSoldierButtonClickedDelegate _OnSoldierButtonClicked = null;

        public delegate void OnSoldierButtonPressureTouchBeginDelegate(SoldierDataHandlerBase soldierData);
        public OnSoldierButtonPressureTouchBeginDelegate _OnSoldierButtonPressureTouchBegin = null;


        /// <summary>
        /// Resolves each UI element by its ID and skips empty IDs, so those fields keep their
        /// initial null or empty list. Single elements use GetRegisteredComponent, while icons and
        /// buttons use GetRegisteredComponents because several elements may share one ID and all of
        /// them get updated.
        /// </summary>
        protected void UpdateComponentsWithID()
        {
            if (!_AnimatorComponentID.IsEmptyOrNull())
                _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);

            if (!_SoldierNameLabelComponentID.IsEmptyOrNull())
                _SoldierNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SoldierNameLabelComponentID);

            if (!_SoldierIconComponentID.IsEmptyOrNull())
                _SoldierIcons = NewComponentsWithID.GetRegisteredComponents<Image>(_SoldierIconComponentID);

            if (!_InjuredSoldierIconComponentID.IsEmptyOrNull())
                _InjuredSoldierIcons = NewComponentsWithID.GetRegisteredComponents<Image>(_InjuredSoldierIconComponentID);

            if (!_InjuredSoldierBigIconComponentID.IsEmptyOrNull())
                _InjuredSoldierBigIcons = NewComponentsWithID.GetRegisteredComponents<Image>(_InjuredSoldierBigIconComponentID);

            if (!_InjuredNotHealedSoldiersCountLabelComponentID.IsEmptyOrNull())
                _InjuredNotHealedSoldiersCountLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_InjuredNotHealedSoldiersCountLabelComponentID);

            if (!_WoundedSoldiersStatusLabelComponentID.IsEmptyOrNull())
                _WoundedSoldiersStatusLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_WoundedSoldiersStatusLabelComponentID);

            if (!_SoldierButtonComponentID.IsEmptyOrNull())
                _SoldierButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_SoldierButtonComponentID);

            if (!_HealingTimeLabelComponentID.IsEmptyOrNull())
                _HealingTimeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealingTimeLabelComponentID);

            if (!_HealingCostCoinsTextComponentID.IsEmptyOrNull())
                _HealingCostCoinsText = NewComponentsWithID.GetRegisteredComponent<Text>(_HealingCostCoinsTextComponentID);

            if (!_HealingBonusLabelComponentID.IsEmptyOrNull())
                _HealingBonusLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealingBonusLabelComponentID);

            if (!_RequiredPlayerLevelToUnlockComponentID.IsEmptyOrNull())
                _RequiredPlayerLevelToUnlock = NewComponentsWithID.GetRegisteredComponent<Text>(_RequiredPlayerLevelToUnlockComponentID);
        }

        //--------------------------------------------------------------
        //	Properties
        //--------------------------------------------------------------
        public SoldierDataHandlerBase SoldierData
        {
            // The cast uses as, so data of any other type yields null and RebuildGUI then changes
            // nothing.
            get { return Data as SoldierDataHandlerBase; }
        }

        //--------------------------------------------------------------
        //	Public methods
        //--------------------------------------------------------------
        public void SetSelected(bool selected)
        {
            // Only sets the animator's selection flag, and only when an animator was resolved.
            if (_Animator != null)
                _AnimatorController._IsSelected.SetValue(selected);
        }

        //--------------------------------------------------------------
        //	OnScreenEvents
        //--------------------------------------------------------------
        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            // Subscriptions follow visibility, so a hidden row does not refresh on game events.
            SubscribeDelegates();
        }

        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();

            UnsubscribeDelegates();
        }

        //--------------------------------------------------------------
        //	Panel events
        //--------------------------------------------------------------
        protected override void OnBeforeDataChange()
        {
            base.OnBeforeDataChange();

            // Runs while Data still holds the old soldier, so the handlers come off that soldier's
            // events; in edit mode subscriptions are left alone.
            if (Application.isPlaying)
                UnsubscribeDelegates();
        }

        protected override void OnAfterDataChange()
        {
            base.OnAfterDataChange();

            // Subscribes to the new soldier only while the parent screen is showing; otherwise
            // OnScreenBecameVisible subscribes later.
            if (Application.isPlaying && ParentScreen.IsVisible)
                SubscribeDelegates();
        }

        protected override void RebuildGUI()
        {
            // With no soldier data nothing is touched, and the row keeps whatever it showed
            // before.
            if (SoldierData != null)
            {
                if (!_SoldierIcons.IsEmptyOrNull())
                {
                    _SoldierIcons.ForEach((System.Action<Image>)((icon) =>
                    {
                        icon.sprite = SoldierData.SoldierProfileSprite;
                    }));
                }

                if (!_InjuredSoldierIcons.IsEmptyOrNull())
                {
                    _InjuredSoldierIcons.ForEach((System.Action<Image>)((icon) =>
                    {
                        icon.sprite = SoldierData.InjuredSoldierSprite;
                    }));
                }

                if (!_InjuredSoldierBigIcons.IsEmptyOrNull())
                {
                    _InjuredSoldierBigIcons.ForEach((System.Action<Image>)((icon) =>
                    {
                        icon.sprite = SoldierData.InjuredSoldierBigSprite;
                    }));
                }

                if (_RequiredPlayerLevelToUnlock != null)
                {
                    // Shows the commander level required by the first level of the soldier's
                    // building.
                    _RequiredPlayerLevelToUnlock.text =
                        SoldierData.BuildingDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel.ToString();
                }

                if (_SoldierNameLabel != null)
                {
                    _SoldierNameLabel.text = SoldierData.SoldierName;
                }

                if (_Animator != null)
                {
                    // The row is animated as locked while the soldier's building is not built.
                    _AnimatorController._IsLocked.SetValue(
                        !SoldierData.BuildingDataHandler.IsBuildingBuilt);
                }

                // Both helpers read SoldierData without a null check, so they are called inside
                // this guard.
                UpdateHealingInfoGUI();
                UpdateInjuredSoldiersGUI();
            }
        }

        protected void UpdateInjuredSoldiersGUI()
        {
            if (_Animator != null)
            {
                // The injured-not-healed count is calculated separately for the animator's int
                // property and for the label text.
                _AnimatorController._InjuredSoldiersCount.SetValue(
                    SoldierData.CalcInjuredNotHealedSoldiersCount());
            }

            if (_InjuredNotHealedSoldiersCountLabel != null)
            {
                _InjuredNotHealedSoldiersCountLabel.text =
                    SoldierData.CalcInjuredNotHealedSoldiersCount().ToString();
            }

            if (_WoundedSoldiersStatusLabel != null)
            {
                // The status label uses InjuredSoldiers, not the not-healed count. With 0 injured
                // and a capacity of 5, the zero string is formatted with (0, 5); with 3 injured it
                // is the normal string with (3, 5).
                int soldierCount = SoldierData.InjuredSoldiers;
                int soldierCapacity = SoldierData.SoldierCapacity;
                if (soldierCount == 0)
                    _WoundedSoldiersStatusLabel.text =
                        _ZeroWoundedSoldiersStatusString.Format(soldierCount, soldierCapacity);
                else
                    _WoundedSoldiersStatusLabel.text =
                        _WoundedSoldiersStatusString.Format(soldierCount, soldierCapacity);
            }
        }

        /// <summary>
        /// Gives each soldier button's TutorialImportantButtonUIComponent an ID of "button_heal_"
        /// plus the name of the button's parent object. Initialize calls this after renaming the
        /// indicator object to the soldier's GameDataTypeID, so buttons directly under that object
        /// get the type ID in their name.
        /// </summary>
        public void UpdateTutorialImportantButton()
        {
            foreach (var button in _SoldierButtons)
            {
                var importantButton = button.GetComponent<TutorialImportantButtonUIComponent>();

                if (importantButton != null)
                    importantButton.ID = "button_heal_" + importantButton.gameObject.transform.parent.gameObject.name;
            }
        }

        protected void UpdateHealingInfoGUI()
        {
            // Healing time and cost are written only for created soldiers; otherwise these labels
            // keep their earlier text. The time comes from the hospital handler and is formatted
            // by TimeUtils.FormatStaticTime.
            if (_HealingTimeLabel != null && SoldierData.IsSoldierCreated)
            {
                var hospitalDataHandler = GameData.Get().HospitalDataHandler;
                int healTime = hospitalDataHandler.CalcCurrentSoldierHealTime(SoldierData);
                _HealingTimeLabel.text = TimeUtils.FormatStaticTime(healTime);
            }

            if (_HealingCostCoinsText != null && SoldierData.IsSoldierCreated)
            {
                // Shows only the coin part of the soldier's soft-currency heal cost.
                _HealingCostCoinsText.text = SoldierData.CurrentSoldierProperties._HealCost._SoftCurrencyCost._Coins.ToString();
            }

            if (_HealingBonusLabel != null)
            {
                // The bonus label always formats PERCENTAGE_BONUS with the argument 0.
                _HealingBonusLabel.text = Localisation.Get().GetString("PERCENTAGE_BONUS", 0);
            }
        }


        //--------------------------------------------------------------
        //	Monobehaviour events
        //--------------------------------------------------------------
        protected void Awake()
        {
            base.Awake();
            // Must run before the animator setup and button wiring below, because both use the
            // fields resolved here.
            UpdateComponentsWithID();

            if (_Animator != null)
                _AnimatorController.Initialize(_Animator);

            if (!_SoldierButtons.IsEmptyOrNull())
            {
                for (int i = 0; i < _SoldierButtons.Count; i++)
                {
                    // Listeners are added once, in Awake, and stay for the component's lifetime
                    // regardless of visibility; they read SoldierData when clicked, so changing
                    // the data needs no rewiring.
                    _SoldierButtons[i].onClick.AddListener(OnSoldierButtonClicked);

                    // PressureButton is a Button type; these buttons also report the start of a
                    // pressure touch, in addition to the click added above.
                    if (_SoldierButtons[i] is PressureButton)
                    {
                        var pressureButton = _SoldierButtons[i] as PressureButton;
                        pressureButton._OnBeginPressureTouch.AddListener(OnSoldierButtonPressureTouchBegin);
                    }
                }
            }
        }

        //--------------------------------------------------------------
        //	Private methods
        //--------------------------------------------------------------
        private void SubscribeDelegates()
        {
            if (SoldierData != null)
            {
                // Removing first keeps a repeated call from registering any handler twice;
                // removing a handler that is not attached does nothing.
                UnsubscribeDelegates();
                // A change in the soldier's building level, or in the hospital's level, triggers a
                // full RebuildGUI; the injured-count and healing events refresh only the injured
                // part.
                SoldierData.BuildingDataHandler._OnBuildingLevelChanged += OnSoldierBuildingLevelChanged;
                SoldierData._OnInjuredSoldiersCountChanged += OnInjuredSoldiersCountChanged;

                var gameData = GameData.Get();
                var hospitalDataHandler = gameData.HospitalDataHandler;
                hospitalDataHandler._OnSoldierStartHealing += OnSoldierStartHealing;
                hospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;
                hospitalDataHandler._OnBuildingLevelChanged += OnHospitalBuildingLevelChanged;
            }
        }

        private void UnsubscribeDelegates()
        {
            if (SoldierData != null)
            {
                // Has to run while SoldierData is still the soldier that was subscribed, which is
                // why OnBeforeDataChange calls it before the data is swapped.
                SoldierData.BuildingDataHandler._OnBuildingLevelChanged -= OnSoldierBuildingLevelChanged;
                SoldierData._OnInjuredSoldiersCountChanged -= OnInjuredSoldiersCountChanged;

                var gameData = GameData.Get();
                var hospitalDataHandler = gameData.HospitalDataHandler;
                hospitalDataHandler._OnSoldierStartHealing -= OnSoldierStartHealing;
                hospitalDataHandler._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;
                hospitalDataHandler._OnBuildingLevelChanged -= OnHospitalBuildingLevelChanged;
            }
        }

        private void OnSoldierButtonPressureTouchBegin()
        {
            // Null-checked because no listener may be attached.
            if (_OnSoldierButtonPressureTouchBegin != null)
                _OnSoldierButtonPressureTouchBegin.Invoke(SoldierData);
        }

        private void OnSoldierButtonClicked()
        {
            if (_OnSoldierButtonClicked != null)
                _OnSoldierButtonClicked.Invoke(SoldierData);
        }


        //--------------------------------------------------------------
        //	Event handler
        //--------------------------------------------------------------
        private void OnSoldierBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            RebuildGUI();
        }

        private void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
        {
            UpdateInjuredSoldiersGUI();
        }

        private void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
        {
            // Hospital healing events report every soldier type, so only an event whose
            // GameDataTypeID matches this row refreshes it; the bed index is not used.
            if (soldierGameDataTypeID == SoldierData.GameDataTypeID)
                UpdateInjuredSoldiersGUI();
        }

        private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
        {
            if (soldierGameDataTypeID == SoldierData.GameDataTypeID)
                UpdateInjuredSoldiersGUI();
        }

        private void OnHospitalBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            RebuildGUI();
        }


        //--------------------------------------------------------------
        //	Helper classes
        //--------------------------------------------------------------
        [Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            //--------------------------------------------------------------
            //	Public properties
            //--------------------------------------------------------------
            public GUIAnimatorBoolProperty _IsLocked = new GUIAnimatorBoolProperty("is_locked");
            public GUIAnimatorBoolProperty _IsSelected = new GUIAnimatorBoolProperty("is_selected");
            public GUIAnimatorIntProperty _InjuredSoldiersCount = new GUIAnimatorIntProperty("injured_soldiers_count");


            //--------------------------------------------------------------
            //	Overrdies
            //--------------------------------------------------------------
            protected override void RegisterProperties()
            {
                // Registers the three properties declared above with the base controller.
                AddProperty(_IsLocked);
                AddProperty(_IsSelected);
                AddProperty(_InjuredSoldiersCount);
            }
        }
    }
}
