/*
 * Builds one selectable indicator for each commander ability in the arsenal data, pads the row
 * with placeholder indicators up to a fixed count, and shows details of whichever indicator is
 * selected. Awake resolves the parent transform and the sibling components, and subscribes to the
 * selection manager; Start builds the indicators and shows the unselected state.
 * InstantiateIndicators can also run from the context menu outside play mode, and the two
 * serialized lists carry the instances made there into play mode, where they are reused rather
 * than recreated. Selection changes flow through OnSelectedCommanderAbilityChanged into the two
 * GUI data components.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Our.UI
{
    [RequireComponent(typeof(SelectableUIManager))]
    [RequireComponent(typeof(CommanderAbilityGuiData))]
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(CommanderAbilityPropertiesGuiData))]
    public class CommanderAbilitiesIndicators : ScreenComponentBase
    {
        private const string TAG = "CommanderAbilitiesIndicators: ";

        private Transform _CommanderAbilityIndicatorParent;

        #region Data.

        [RequiredComponentID(typeof(Transform), true)]
        [SerializeField]
        private string _CommanderAbilityIndicatorParentComponentID = "commander_ability_indicator_parent";
        [SerializeField]
        private CommanderAbilityIndicator _IndicatorPrefab;
        [SerializeField]
        [HideInInspector]
        private List<CommanderAbilityIndicator> _Indicators = new List<CommanderAbilityIndicator>();
        [SerializeField]
        private Transform _EmptyIndicatorPrefab;
        [HideInInspector]
        [SerializeField]
        private List<Transform> _EmptyIndicators = new List<Transform>();
        [SerializeField]
        private int _IndicatorsCount = 6;

        #endregion

        #region Variables.

        private SelectableUIManager _SelectableUIManager;

        private CommanderAbilityGuiData _CommanderAbilityGuiData;

        private CommanderAbilityPropertiesGuiData _CommanderAbilityPropertiesGuiData;

        #endregion

        #region Methods.

        /// <summary>
        /// Unity UI screen logic methods
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _CommanderAbilityIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_CommanderAbilityIndicatorParentComponentID);
        }

        /// <summary>
        /// Instantiates <see cref="CommanderAbilityIndicator"/>s for every commander special ability.
        /// </summary>
        [ContextMenu("Instantiate Indicatoes")]
        public void InstantiateIndicators()
        {
            // Remove null components.

            _Indicators.RemoveAll(i => i == null);

            // Create or update indicators.

            var arsenalData = GameData.Get().ArsenalBuildingDataHandler;

            for (var abilityIndex = 0; abilityIndex < arsenalData.GetCommanderAbilityHandlerCount(); abilityIndex++)
            {
                var abilityHandler = arsenalData.GetCommanderAbilityHandler(abilityIndex);

                // The list grows only when it has no entry for this ability index; existing
                // entries, including ones made in edit mode, are reinitialized in place.
                if (abilityIndex >= _Indicators.Count)
                {
                    var indicatorGameObject = OurPrefabUtils.Instatiate(_IndicatorPrefab.gameObject) as GameObject;
                    var indicator = indicatorGameObject.GetComponent<CommanderAbilityIndicator>();
                    _Indicators.Add(indicator);
                }

                var _Indicator = _Indicators[abilityIndex];

                _Indicator.transform.SetParent(_CommanderAbilityIndicatorParent, false);
                // The sibling index equals the ability index, which keeps the real indicators
                // ahead of the placeholders added later.
                _Indicator.transform.SetSiblingIndex(abilityIndex);
                _Indicator.Initialize(abilityHandler);

                // The selection manager is fetched in Awake, so registration happens only while
                // playing; edit-mode runs just lay out the indicators.
                if (Application.isPlaying)
                {
                    _SelectableUIManager.RegisterSelectableUI(_Indicator);
                }
            }

            while (_Indicators.Count > arsenalData.GetCommanderAbilityHandlerCount())
            {
                // Destroy is deferred to the end of the frame in play mode, while edit mode needs
                // DestroyImmediate; in both cases the entry is then taken off the end of the list.
                if (Application.isPlaying)
                {
                    Destroy(_Indicators.Last().gameObject);
                }
                else
                {
                    DestroyImmediate(_Indicators.Last().gameObject);
                }
                _Indicators.RemoveLast();
            }

            _Indicators.TrimExcess();

            // Create or remove default indicators.

            _EmptyIndicators.RemoveAll(i => i == null);

            // For example, a count of 6 with 4 abilities needs 2 placeholders; with 8 abilities,
            // Max clamps the result to 0 and every existing placeholder is destroyed.
            var missingEmptyIndicatorCount = Mathf.Max(0, _IndicatorsCount - _Indicators.Count);

            while (_EmptyIndicators.Count < missingEmptyIndicatorCount)
            {
                var _EmptyIndicatorGameObject = OurPrefabUtils.Instatiate(_EmptyIndicatorPrefab.gameObject) as GameObject;
                _EmptyIndicators.Add(_EmptyIndicatorGameObject.transform);
            }

            while (_EmptyIndicators.Count > missingEmptyIndicatorCount)
            {
                if (Application.isPlaying)
                {
                    Destroy(_EmptyIndicators.Last().gameObject);
                }
                else
                {
                    DestroyImmediate(_EmptyIndicators.Last().gameObject);
                }
                _EmptyIndicators.RemoveLast();
            }

            _EmptyIndicators.ForEach(indicator =>
                {
                    indicator.SetParent(_CommanderAbilityIndicatorParent, false);
                    // Moving each placeholder to the last position puts all of them after the real
                    // indicators, whatever their previous order.
                    indicator.SetAsLastSibling();
                });

            _EmptyIndicators.TrimExcess();
        }

        #endregion

        #region Handlers

        private void OnSelectedCommanderAbilityChanged(ISelectableUI selectableUI)
        {
            var commanderAbilityIndicator = selectableUI as CommanderAbilityIndicator;
            // Any selection that is not a CommanderAbilityIndicator, including null, yields a null
            // handler; both GUI components receive it, and it marks the ability data as
            // deselected.
            var commanderAbilityDataHandler = commanderAbilityIndicator == null
                                              ? null
                                              : commanderAbilityIndicator.CommanderAbilityDataHandler;
            _CommanderAbilityGuiData.SetData(commanderAbilityDataHandler);
            _CommanderAbilityGuiData.SetSelected(commanderAbilityDataHandler != null);
            _CommanderAbilityPropertiesGuiData.SetData(commanderAbilityDataHandler);
        }

        #endregion

        #region MonoBehaviour

        protected void Awake()
        {
            UpdateComponentsWithID();

            base.Awake();

            _SelectableUIManager = gameObject.GetOrAddComponent<SelectableUIManager>();
            _SelectableUIManager._OnSelectionChanged += OnSelectedCommanderAbilityChanged;

            _CommanderAbilityGuiData = gameObject.GetComponent<CommanderAbilityGuiData>();
            _CommanderAbilityPropertiesGuiData = gameObject.GetComponent<CommanderAbilityPropertiesGuiData>();
        }

        protected void Start()
        {
            base.Start();

            InstantiateIndicators();

            // Passing null puts the detail panels into the unselected state before anything is
            // picked.
            OnSelectedCommanderAbilityChanged(null);
        }

        protected override void OnScreenBecameVisible()
        {
            // Selects the first ability indicator each time the screen becomes visible.
            _Indicators[0].Select();
        }

        #endregion
    }
}
