/*
 * Builds and refreshes a building screen's skill tree panel, with one row per skill tree level and
 * a spacer between neighbouring rows, and drives the shared skill selection panel from the
 * selected skill. RebuildSkillTree reuses or instantiates row and spacer prefabs under the skill
 * tree parent, both from the editor context menu and at Start in play mode. Awake resolves
 * components and hooks the screen's open and close events. Opening subscribes to skill tree,
 * building level and coin events, picks an initial selection and refreshes everything; closing
 * removes those same subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;


namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(BuildingScreenBase))]
    [RequireComponent(typeof(TimerIndicatorUIManager))]
    [RequireComponent(typeof(BuildingScreenSkillSelection))]
    public abstract class BuildingScreenSkillTreeUI : MonoBehaviour
    {
        private const string TAG = "BuildingScreenSkillTreeUI: ";
        /// <summary>
        /// Component IDs are looked up through NewComponentsWithID. Only the skill tree parent ID
        /// is resolved unconditionally; the others are skipped when empty, and each resolved
        /// component is null-checked before use.
        /// </summary>
        [RequiredComponentID(typeof(Transform), isOptional: true)]
        [SerializeField]
        protected string _SkillTreeParentComponentID = "skill_tree_parent";
        [RequiredComponentID(typeof(Animator), isOptional: true)]
        [SerializeField]
        protected string _BadgeAnimatorComponentID = string.Empty;
        [RequiredComponentID(typeof(Text), isOptional:true)]
        [SerializeField]
        protected string _SkillModificationTimeTextComponentID = string.Empty;
        [SerializeField]
        [RequiredComponentID(typeof(Transform), isOptional:true)]
        protected string _SkillModificationTimeParentComponentID = string.Empty;
        [SerializeField]
        [RequiredComponentID(typeof(Transform), isOptional:true)]
        protected string _SkillModificationInProgressParentComponentID = string.Empty;

        /// <summary>
        /// Filled from the ID strings above by UpdateComponentsWithID; an optional field stays null
        /// when its ID is empty.
        /// </summary>
        private Transform _SkillTreeParent;
        private Animator _BadgeAnimator;
        private Text _SkillModificationTimeText;
        private Transform _SkillModificationTimeParent;
        private Transform _SkillModificationInProgressParent;
        [SerializeField]
        private BadgeAnimatorController _BadgeAnimatorController = new BadgeAnimatorController();

        private NewRequiredComponentsWithID _NewComponentsWithID;
        /// <summary>
        /// Looks the component up, or adds it, on first access and caches the result for later
        /// calls.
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
        /// <summary>
        /// Must run before any of the resolved fields are read; Awake and the editor branch of
        /// RebuildSkillTree both call it. An empty optional ID leaves its field untouched rather
        /// than clearing it.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _SkillTreeParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_SkillTreeParentComponentID);

            if(!_BadgeAnimatorComponentID.IsEmptyOrNull())
            {
                _BadgeAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_BadgeAnimatorComponentID);
            }
            
            if(!_SkillModificationTimeTextComponentID.IsEmptyOrNull())
            {
                _SkillModificationTimeText = NewComponentsWithID.GetRegisteredComponent<Text>(_SkillModificationTimeTextComponentID);
            }

            if(!_SkillModificationTimeParentComponentID.IsEmptyOrNull())
            {
                _SkillModificationTimeParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_SkillModificationTimeParentComponentID);
            }

            if(!_SkillModificationInProgressParentComponentID.IsEmptyOrNull())
            {
                _SkillModificationInProgressParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_SkillModificationInProgressParentComponentID);
            }
        }

        [SerializeField]
        private SkillLevelDataIndicatorUI _SkillLevelDataIndicatorUIPrefab;
        [FormerlySerializedAs("_PaddingBetweenSkillLines")]
        [SerializeField]
        private SkillBetweenLevelIndicatorUI _SkillBetweenLevelIndicatorPrefab;

        private IGameDataWithSkillTree _GameDataWithSkillTree;
        private SkillTree _SkillTree;

        [SerializeField]
        private bool _SelectFirstSkillWhenOpened;
        
        /// <summary>
        /// Serialized but hidden, so rows and spacers built in the editor are kept and reused by
        /// the next rebuild instead of being duplicated. Row index i matches loop index i in
        /// RebuildSkillTree, and spacer index i-1 sits just before row i.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private List<SkillLevelDataIndicatorUI> _CreatedSkillLevelDataIndicators;
        [HideInInspector]
        [SerializeField]
        private List<SkillBetweenLevelIndicatorUI> _CreatedSkillBetweenLevelIndicators;

        private BuildingScreenBase _BuildingScreen;
        private BuildingScreenSkillSelection _BuildingScreenSkillSelection;
        private TimerIndicatorUIManager _TimerIndicatorManager;
        /// <summary>
        /// Null when nothing is selected or when the selection is not a BuildingScreenSkillButton,
        /// because of the as cast.
        /// </summary>
        protected BuildingScreenSkillButton SelectedSkillButton
        {
            get
            {
                return _BuildingScreenSkillSelection.SelectedObject as BuildingScreenSkillButton;
            }
        }
        /// <summary>
        /// Reads through SelectedSkillButton, so use it only once that button is known to be
        /// non-null.
        /// </summary>
        private SkillDataHandlerBase SelectedSkill
        {
            get
            {
                return SelectedSkillButton.SkillData;
            }
        }
        protected abstract IGameDataWithSkillTree GetGameDataWithSkillTree();
        protected abstract void OnIndicateSkillDataChange(SkillDataHandlerBase skillDataBase);

        /// <summary>
        /// Outside play mode, Awake has not set up references, so this first resolves them and asks
        /// the game data to rebuild its skill tree. In play mode it relies on Awake having already
        /// run.
        /// </summary>
        [ContextMenu("RebuildSkillTree")]
        public void RebuildSkillTree()
        {
            if (!Application.isPlaying)
            {
                UpdateReferences();
                UpdateComponentsWithID();
                _GameDataWithSkillTree.RebuildSkillTree();
            }

            // Entries whose objects were destroyed compare equal to null under Unity's overloaded
            // equality, so they are dropped before reuse.
            _CreatedSkillLevelDataIndicators.RemoveAll(val => val == null);
            _CreatedSkillBetweenLevelIndicators.RemoveAll(val => val == null);
            
            // Walks the level list from its last entry to its first, so at i = 0 the last level
            // entry becomes the parent's first child.
            for (int i = 0; i < _SkillTree.LevelSkillList.Count; ++i)
            {
                var levelData = _SkillTree.LevelSkillList[_SkillTree.LevelSkillList.Count - i - 1];
                // A spacer goes before every row except the first. With three levels, rows take
                // sibling indices 0, 2 and 4 and spacers take 1 and 3. The spacer at 1 is given
                // the Level of list entries 2 and 1, in that order.
                if (i > 0)
                {
                    var prevLevelData = _SkillTree.LevelSkillList[_SkillTree.LevelSkillList.Count - i];
                    
                    SkillBetweenLevelIndicatorUI skillBetweenLevelIndicatorUI =
                        _CreatedSkillBetweenLevelIndicators.Count > i - 1
                            ? _CreatedSkillBetweenLevelIndicators[i - 1]
                            : null;
                    // Reuses the spacer stored at index i-1 when there is one. Otherwise it
                    // instantiates a new one and appends it, which lands it at index i-1 because
                    // all earlier indices are already filled.
                    if (skillBetweenLevelIndicatorUI == null)
                    {
                        var spacerUIObj = OurPrefabUtils.Instatiate(_SkillBetweenLevelIndicatorPrefab.gameObject) as GameObject;
                        skillBetweenLevelIndicatorUI = spacerUIObj.GetComponent<SkillBetweenLevelIndicatorUI>();
                        _CreatedSkillBetweenLevelIndicators.Add(skillBetweenLevelIndicatorUI);
                    }
                    // Passing false keeps the prefab's local layout values instead of preserving
                    // its world position under the new parent.
                    skillBetweenLevelIndicatorUI.transform.SetParent(_SkillTreeParent, false);
                    skillBetweenLevelIndicatorUI.transform.SetSiblingIndex(i * 2 - 1);
                    skillBetweenLevelIndicatorUI.Initialize(prevLevelData.Level, levelData.Level);
                }

                // Rows are reused or created the same way as spacers, keyed by index i.
                SkillLevelDataIndicatorUI skillLevelDataIndicatorUI = _CreatedSkillLevelDataIndicators.Count > i ? _CreatedSkillLevelDataIndicators[i] : null;
                if(skillLevelDataIndicatorUI == null)
                {
                    var uiObj = OurPrefabUtils.Instatiate(_SkillLevelDataIndicatorUIPrefab.gameObject) as GameObject;
                    skillLevelDataIndicatorUI = uiObj.GetComponent<SkillLevelDataIndicatorUI>();
                    _CreatedSkillLevelDataIndicators.Add(skillLevelDataIndicatorUI);
                }
                skillLevelDataIndicatorUI.transform.SetParent(_SkillTreeParent, false);
                skillLevelDataIndicatorUI.transform.SetSiblingIndex(i * 2);
                skillLevelDataIndicatorUI.Initialize(levelData, _TimerIndicatorManager);
                // Click forwarding is hooked up only in play mode, so editor rebuilds leave no
                // delegate on the rows.
                if (Application.isPlaying)
                {
                    skillLevelDataIndicatorUI._OnSkillButtonClicked += OnSkillButtonClicked;
                }
            }
            
            // Trims leftovers when the tree has shrunk: n levels need n rows and n-1 spacers, and
            // an empty tree needs zero spacers. Objects are removed from the end of each list.
            int desiredUISkillCount = _SkillTree.LevelSkillList.Count;
            int desiredSpaceCount = Mathf.Max(0, desiredUISkillCount - 1);
            while (_CreatedSkillLevelDataIndicators.Count > desiredUISkillCount)
            {
                // Destroy is not allowed outside play mode, so the editor path uses
                // DestroyImmediate.
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(_CreatedSkillLevelDataIndicators.Last().gameObject);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(_CreatedSkillLevelDataIndicators.Last().gameObject);
                }
                
                _CreatedSkillLevelDataIndicators.RemoveLast();
            }
            
            while(_CreatedSkillBetweenLevelIndicators.Count > desiredSpaceCount)
            {
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(_CreatedSkillBetweenLevelIndicators.Last().gameObject);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(_CreatedSkillBetweenLevelIndicators.Last().gameObject);
                }
                
                _CreatedSkillBetweenLevelIndicators.RemoveLast();
            }
        }

        /// <summary>
        /// Decides whether opening the screen preselects a skill; by default it returns the
        /// serialized flag, and subclasses can override it.
        /// </summary>
        protected virtual bool CanSelectSkillWhenOpened()
        {
            return _SelectFirstSkillWhenOpened;
        }
        
        /// <summary>
        /// Component IDs and references are resolved before subscribing, because the handlers and
        /// the badge controller use them. The badge controller is initialized only when the
        /// optional badge animator was found.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();
            UpdateReferences();
            
            _BuildingScreen._OnScreenOpening += OnScreenOpening;
            _BuildingScreen._OnScreenClosed += OnScreenClosed;

            _BuildingScreenSkillSelection._OnSelectionChanged += OnSelectedObjectChanged;

            if(_BadgeAnimator != null)
            {
                _BadgeAnimatorController.Initialize(_BadgeAnimator);
            }
        }

        /// <summary>
        /// Rows are built in Start, after Awake has filled in the references that RebuildSkillTree
        /// reads in play mode.
        /// </summary>
        protected void Start()
        {
            RebuildSkillTree();
        }

        /// <summary>
        /// Calls the subclass's GetGameDataWithSkillTree and reads the skill tree from the result,
        /// so that game data must already be available during Awake.
        /// </summary>
        protected void UpdateReferences()
        {
            _BuildingScreen = GetComponent<BuildingScreenBase>();
            _TimerIndicatorManager = GetComponent<TimerIndicatorUIManager>();
            _GameDataWithSkillTree = GetGameDataWithSkillTree();
            _BuildingScreenSkillSelection = GetComponent<BuildingScreenSkillSelection>();
            _SkillTree = _GameDataWithSkillTree.SkillTree;
        }

        /// <summary>
        /// Refreshes every row and spacer, then the selection panel. While the tree reports elite
        /// status unlocked, it fires the elite badge trigger on every call.
        /// </summary>
        protected void UpdateGUI()
        {
            UpdateIndicators();
            UpdateSelectedSkillRelatedGUI();

            if(_SkillTree.EliteStatusUnlocked && _BadgeAnimator != null)
            {
                _BadgeAnimatorController._UnlockedEliteStatus.SetTrigger();
            }
        }

        /// <summary>
        /// Treats the selection as a skill only when it is a skill button whose skill belongs to
        /// this screen's tree. Such a selection fills the selection panel and the modification time
        /// widgets. An empty selection hides those widgets and reports null to the subclass, and
        /// any other selection leaves them unchanged.
        /// </summary>
        protected void UpdateSelectedSkillRelatedGUI()
        {
            var selectedSkillButton = SelectedSkillButton;

            bool isSelectedSkillButtonSelected = selectedSkillButton != null && selectedSkillButton.SkillData.ParentGameData.SkillTree == _SkillTree;
            bool isNoObjectSelected = _BuildingScreenSkillSelection.SelectedObject == null;
            if(isSelectedSkillButtonSelected)
            {
                // The checks run in order. An activated skill is AlreadyUpgraded even if later
                // checks would pass, and CanUpgrade is chosen before an in-progress activation is
                // considered.
                BuildingScreenSkillSelection.UpgradeState upgradeState;
                if(selectedSkillButton.SkillData.IsActivated)
                {
                    upgradeState = BuildingScreenSkillSelection.UpgradeState.AlreadyUpgraded;
                }
                else if(selectedSkillButton.SkillData.CanActivateSkill())
                {
                    upgradeState = BuildingScreenSkillSelection.UpgradeState.CanUpgrade;
                }
                else if(selectedSkillButton.SkillData.IsActivatingInProgress())
                {
                    upgradeState = BuildingScreenSkillSelection.UpgradeState.IsUpgrading;
                }
                else
                {
                    upgradeState = BuildingScreenSkillSelection.UpgradeState.CannotUpgrade;
                }

                // The text order differs from the state order: an activation in progress is
                // reported before a paired-skill activation, which in turn selects the retrain
                // text over the purchase text.
                string upgradeButtonText;
                if(selectedSkillButton.SkillData.IsActivated)
                {
                    upgradeButtonText = Localisation.Get().GetString("SKILL_IS_ALREADY_ACTIVE");
                }
                else if(selectedSkillButton.SkillData.IsActivatingInProgress())
                {
                    upgradeButtonText = Localisation.Get().GetString("SKILL_IS_ACTIVATING");
                }
                else if (selectedSkillButton.SkillData.IsPairedSkillActivated())
                {
                    upgradeButtonText = Localisation.Get().GetString("RETRAIN_SKILL");
                }
                else
                {
                    upgradeButtonText = Localisation.Get().GetString("PURCHASE_SKILL");
                }

                _BuildingScreenSkillSelection.UpdateConfiguration(
                    selectedSkillButton, 
                    Localisation.Get().GetString(selectedSkillButton.SkillData._SkillNameLocKey),
                    Localisation.Get().GetString(selectedSkillButton.SkillData._SkillDescriptionLocKey),
                    selectedSkillButton.SkillData._ActivateCostConfig._SoftCurrencyCost,
                    upgradeState,
                    () =>
                    {
                        selectedSkillButton.SkillData.ActivateSkill();
                    },
                    upgradeButtonText);
            }
            if (isSelectedSkillButtonSelected && SelectedSkill != null)
            {
                if(_SkillModificationTimeParent != null)
                {
                    // Example: with elite status locked, this skill inactive and its paired skill
                    // active, the time panel is shown. The exception is when an activation is
                    // running and an in-progress panel exists to show instead.
                    bool shouldShowModificationTime = !_SkillTree.EliteStatusUnlocked && !SelectedSkill.IsActivated && SelectedSkill.IsPairedSkillActivated() && (!SelectedSkill.IsActivatingInProgress() || _SkillModificationInProgressParent == null);
                    _SkillModificationTimeParent.gameObject.SetActive(shouldShowModificationTime);
                }

                if(_SkillModificationInProgressParent != null)
                {
                    _SkillModificationInProgressParent.gameObject.SetActive(SelectedSkill.IsActivatingInProgress());
                }
                
                if(_SkillModificationTimeText != null)
                {
                    // Elite status forces the shown time to 0; otherwise the skill's
                    // _TimeToActivate is shown.
                    _SkillModificationTimeText.text = GenericTimeFormatter.FormatStatic(!_SkillTree.EliteStatusUnlocked ? SelectedSkill._TimeToActivate : 0);
                }
            }
            else if (isNoObjectSelected)
            {

                if (_SkillModificationTimeParent != null)
                {
                    _SkillModificationTimeParent.gameObject.SetActive(false);
                }
                
                if (_SkillModificationInProgressParent != null)
                {
                    _SkillModificationInProgressParent.gameObject.SetActive(false);
                }
            }

            if(isSelectedSkillButtonSelected)
            {
                OnIndicateSkillDataChange(selectedSkillButton.SkillData);
            }
            else if(isNoObjectSelected)
            {
                OnIndicateSkillDataChange(null);
            }
        }

        /// <summary>
        /// Spacers receive the game data's current level so they can compare it with the two levels
        /// each one stores.
        /// </summary>
        protected void UpdateIndicators()
        {            
            for(int i = 0; i < _CreatedSkillLevelDataIndicators.Count; ++i)
            {
                _CreatedSkillLevelDataIndicators[i].UpdateIndicator();
            }
            
            for(int i = 0; i < _CreatedSkillBetweenLevelIndicators.Count; ++i)
            {
                _CreatedSkillBetweenLevelIndicators[i].UpdateIndicator(_GameDataWithSkillTree.CurrentLevel);
            }
        }


        /// <summary>
        /// Subscribes to the same five events that OnScreenClosed removes, so these two methods
        /// must stay paired. With preselection on and at least one row, it selects the SkillA
        /// button of the last created row, which was built from the first level entry. Otherwise it
        /// clears the selection and calls Reselect. UpdateGUI then refreshes everything once.
        /// </summary>
        protected virtual void OnScreenOpening()
        {
            _SkillTree._OnSkillActivated += OnSkillActivated;
            _SkillTree._OnSkillStartedActivating += OnSkillStartedActivating;
            _SkillTree._OnEliteStatusUnlocked += OnEliteStatusUnlocked;
            _BuildingScreen.BuildingDataBase._OnBuildingLevelChanged += OnBuildingLevelChanged;
            GameData.Get().PlayerDataHandler._OnCoinsChanged += OnSoftCurrencyChanged;

            if(CanSelectSkillWhenOpened() && !_CreatedSkillLevelDataIndicators.IsEmptyOrNull())
            {
                _BuildingScreenSkillSelection.Select(_CreatedSkillLevelDataIndicators.Last().SkillAButton);
            }
            else
            {
                _BuildingScreenSkillSelection.Select(null);
                _BuildingScreenSkillSelection.Reselect();
            }

            UpdateGUI();
        }

        protected virtual void OnScreenClosed()
        {
            _SkillTree._OnSkillActivated -= OnSkillActivated;
            _SkillTree._OnSkillStartedActivating -= OnSkillStartedActivating;
            _SkillTree._OnEliteStatusUnlocked -= OnEliteStatusUnlocked;
            _BuildingScreen.BuildingDataBase._OnBuildingLevelChanged -= OnBuildingLevelChanged;
            GameData.Get().PlayerDataHandler._OnCoinsChanged -= OnSoftCurrencyChanged;
        }

        /// <summary>
        /// Rows forward their button clicks here, and the clicked button becomes the shared
        /// selection.
        /// </summary>
        protected virtual void OnSkillButtonClicked(BuildingScreenSelectableUpgradeButtonBase skillButton)
        {
            _BuildingScreenSkillSelection.Select(skillButton);
        }

        /// <summary>
        /// Spacer lock states depend on the current level, so a level change refreshes the whole
        /// GUI, not only the selection panel.
        /// </summary>
        private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            UpdateGUI();
        }

        /// <summary>
        /// This handler and the three below it refresh only the selection-related part of the GUI.
        /// </summary>
        private void OnSkillActivated(SkillDataHandlerBase activatedSkillData)
        {
            UpdateSelectedSkillRelatedGUI();
        }
        private void OnSkillStartedActivating(SkillDataHandlerBase activatedSkillData)
        {
            UpdateSelectedSkillRelatedGUI();
        }
        private void OnSoftCurrencyChanged(int newCurrencyValue, int oldCurrencyValue)
        {
            UpdateSelectedSkillRelatedGUI();
        }
        private void OnSelectedObjectChanged( ISelectableUI selectedObject )
        {
            UpdateSelectedSkillRelatedGUI();
        }

        /// <summary>
        /// Fires the one-off trigger at the moment elite status unlocks, whereas UpdateGUI fires
        /// the other trigger on every refresh once it is unlocked.
        /// </summary>
        private void OnEliteStatusUnlocked()
        {
            if (_BadgeAnimator != null)
            {
                _BadgeAnimatorController._UnlockedEliteStatusNow.SetTrigger();
            }
        }
        /// <summary>
        /// Holds the two badge animator triggers and registers both so that Initialize can bind
        /// them to the badge animator.
        /// </summary>
        [Serializable]
        private class BadgeAnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorTriggerProperty _UnlockedEliteStatus = new GUIAnimatorTriggerProperty("UnlockedEliteStatus");
            public GUIAnimatorTriggerProperty _UnlockedEliteStatusNow = new GUIAnimatorTriggerProperty("UnlockedEliteStatusNow");
            protected override void RegisterProperties()
            {
                AddProperty(_UnlockedEliteStatus);
                AddProperty(_UnlockedEliteStatusNow);
            }
        }
    }
}
