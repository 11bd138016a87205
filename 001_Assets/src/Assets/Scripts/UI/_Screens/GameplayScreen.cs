/*
 * Holds the single gameplay screen instance and builds its bottom-row buttons from prefab lists.
 * Unit spawn buttons are laid out left to right from the screen's left edge, and commander ability
 * buttons right to left from the canvas width. Each added button also records a SelectedUnit entry
 * in one shared list, which the two reset paths prune by type so each clears only its own entries.
 * The query methods read remaining units and costs straight from the live spawn button components.
 */
using UnityEngine;
using System.Collections.Generic;
using Our.UI;

namespace Our.UI
{
    /// <summary>
    /// Manages individual unit spawn selection buttons anchored to the bottom left side of the gameplay screen
    /// </summary>
    public class GameplayScreen : BaseUnityUIScreen
    {
        private const string TAG = "GameplayScreen: ";

        #region static
        /// <summary>
        /// The first instance wins; a later one only logs an error and leaves Get() returning the
        /// first.
        /// </summary>
        private static GameplayScreen _Instance;
        public static GameplayScreen Get()
        {
            return _Instance;
        }
        #endregion

        #region Activity

        protected override void Awake()
        {
            base.Awake();

            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError( "GameplayScreen: Instance already exists on GameObject: " + transform.gameObject.name );
                return;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        #endregion

        #region UI Modifications

        [Tooltip("Template used for all spawn buttons, GameplayScreenSpawnButtonUIComponent is required on the template.")]
        [SerializeField]
        protected GameObject _SpawnButtonTemplatePrefab;

        [SerializeField]
        protected GameObject _CommanderAbilityButtonTemplatePrefab;

        [SerializeField]
        protected float _HorizontalPixelOffset = 0.0f;

        // clean struct just to be more extensible with unit info
        public class SelectedUnit
        {
            /// <summary>
            /// 0 for soldiers, otherwise the eCover or eCommanderAbility value cast to int;
            /// RemoveAllSpawnButtons and RemoveAllAbilityButtons split the shared list on this
            /// value.
            /// </summary>
            public int _UnitType;
            public string _UnitName = string.Empty;

            public SelectedUnit(string name, int type)
            {
                _UnitName = name;
                _UnitType = type;
            }
        };

        protected List<GameplayScreenSpawnButtonUIComponent> _SpawnButtons = new List<GameplayScreenSpawnButtonUIComponent>();
        protected List<GameplayScreenCommanderAbilityButtonUIComponent> _CommanderAbilityButtons = new List<GameplayScreenCommanderAbilityButtonUIComponent>();

        /// <summary>
        /// One list shared by spawn and ability buttons; GetNamesOfUsedUnits returns this same list
        /// object, so callers see later changes to it.
        /// </summary>
        protected List<SelectedUnit> _CurrentlyUsedUnits = new List<SelectedUnit>();

        /// <summary>
        /// Copied into each spawn button only when it is created, so IgnoreAvailableUnitsCount
        /// affects buttons added after the call, not existing ones.
        /// </summary>
        bool _UnitsCountsIgnored = false;

        /// <summary>
        /// Each button is placed one template width plus the offset to the right of the previous
        /// button's root; e.g. width 100, scale 1 and offset 10 give x = 10, 120, 230. Once five
        /// buttons exist, further prefabs are skipped with a warning before anything is
        /// instantiated.
        /// </summary>
        private void AddSpawnButton(GameObject spawnPrefab)
        {
            Vector2 anchoredPos = Vector2.zero;

            if (_SpawnButtons.Count > 0)
            {
                if (_SpawnButtons.Count > 4)
                {
                    Debug.LogWarning("GameplayScreen: Too many spawnable units, designed for max of 5.");
                    return;
                }

                GameplayScreenSpawnButtonUIComponent lastSpawnButton = _SpawnButtons[_SpawnButtons.Count - 1];
                UIComponentRoot lastSpawnButtonRoot = lastSpawnButton.GetComponentInParents<UIComponentRoot>();
                anchoredPos = lastSpawnButtonRoot.transform.GetRectTransform().anchoredPosition;
                // The step width comes from the template prefab, not from the previous instance.
                anchoredPos.x += GetPrefabUIDimensions().x;
            }

            anchoredPos.x += _HorizontalPixelOffset;

            GameObject newSpawnButton = Instantiate( _SpawnButtonTemplatePrefab );
            newSpawnButton.transform.SetParent(transform, false);
            newSpawnButton.transform.GetRectTransform().anchoredPosition = anchoredPos;

            GameplayScreenSpawnButtonUIComponent spawnButtonUIComponent = newSpawnButton.transform.GetComponentInChildren<GameplayScreenSpawnButtonUIComponent>(true);
            if ( spawnButtonUIComponent == null )
            {
                Debug.LogError("GameplayScreen: UIComponent template doesn't have GameplayScreenSpawnButtonUIComponent attached.");
                return;
            }

            spawnButtonUIComponent._IgnoreUnitsCount = _UnitsCountsIgnored;

            spawnButtonUIComponent.SetSpawnPrefab(spawnPrefab);

            // spawning soldiers or covers?
            Soldier soldier = spawnPrefab.GetComponent<Soldier>();
            Cover cover = spawnPrefab.GetComponent<Cover>();
            // A prefab with neither a Soldier nor a Cover still gets a button but no SelectedUnit
            // entry.
            if (soldier != null)
            {
                _CurrentlyUsedUnits.Add (new SelectedUnit (soldier.SoldierDataHandler.GameDataTypeID, 0));
            }
            else if (cover != null)
            {
                _CurrentlyUsedUnits.Add (new SelectedUnit (cover.GetCoverGameData.GameDataTypeID, (int)SelectedUnitTypeHelper.UnitType.eCover));
            }

            _SpawnButtons.Add( spawnButtonUIComponent );
        }

        /// <summary>
        /// Places ability buttons leftwards from the canvas width, one width plus the offset each;
        /// e.g. canvas 1920, width 100 and offset 10 give x = 1810, then 1700. The width comes from
        /// GetPrefabUIDimensions, which measures the spawn button template; a third ability is
        /// skipped with a warning.
        /// </summary>
        private void AddAbilityButton( GameObject spawnPrefab)
        {
            Vector2 anchoredPos = (Vector2)new Vector3( UIRoot.Get().GetCanvasRect().width, 0.0f );

            if (_CommanderAbilityButtons.Count > 0)
            {
                if (_CommanderAbilityButtons.Count > 1)
                {
                    Debug.LogWarning("GameplayScreen: Too many special abilities, designed for max of 2.");
                    return;
                }

                GameplayScreenCommanderAbilityButtonUIComponent lastAbilityButton = _CommanderAbilityButtons[_CommanderAbilityButtons.Count - 1];
                UIComponentRoot lastSpawnButtonRoot = lastAbilityButton.GetComponentInParents<UIComponentRoot>();
                anchoredPos = lastSpawnButtonRoot.transform.GetRectTransform().anchoredPosition;
                anchoredPos.x -= GetPrefabUIDimensions().x;
            }
            else
            {
                anchoredPos.x -= GetPrefabUIDimensions().x;
            }

            anchoredPos.x -= _HorizontalPixelOffset;


            GameObject newSpawnButton = Instantiate( _CommanderAbilityButtonTemplatePrefab );
            newSpawnButton.transform.SetParent(transform, false);
            newSpawnButton.transform.GetRectTransform().anchoredPosition = anchoredPos;
            GameplayScreenCommanderAbilityButtonUIComponent spawnButtonUIComponent = newSpawnButton.transform.GetComponentInChildren<GameplayScreenCommanderAbilityButtonUIComponent>(true);
            if ( spawnButtonUIComponent == null )
            {
                Debug.LogError("GameplayScreen: UIComponent template doesn't have GameplayScreenCommanderAbilityButtonUIComponent attached.");
                return;
            }

            spawnButtonUIComponent.SetSpecialAbilityPrefab(spawnPrefab);

            // spawning commander special abilities?
            CommanderSpecialAbilityBase commandSpecialAbility = spawnPrefab.GetComponent<CommanderSpecialAbilityBase>();

            if (commandSpecialAbility != null)
            {
                _CurrentlyUsedUnits.Add (new SelectedUnit (commandSpecialAbility.CommanderAbilityDataHandler.AbilityName, (int)SelectedUnitTypeHelper.UnitType.eCommanderAbility));
            }

            _CommanderAbilityButtons.Add( spawnButtonUIComponent );
        }

        private void RemoveSpawnButton(int index)
        {
            // Destroys the whole UIComponentRoot object, not just the component held in the list.
            Destroy( _SpawnButtons[index].GetComponentInParents<UIComponentRoot>().gameObject );
            _SpawnButtons.RemoveAt( index );
        }

        private void RemoveAbilityButton(int index)
        {
            Destroy( _CommanderAbilityButtons[index].GetComponentInParents<UIComponentRoot>().gameObject );
            _CommanderAbilityButtons.RemoveAt( index );
        }

        private void RemoveAllSpawnButtons()
        {
            // Walks backwards so RemoveAt never shifts an index still to be visited.
            for ( int i = _SpawnButtons.Count - 1; i >= 0; --i )
            {
                RemoveSpawnButton( i );
            }

            // Keeps the ability entries, so a spawn reset leaves the ability buttons' records in
            // place.
            _CurrentlyUsedUnits.RemoveAll( unit => unit._UnitType != (int)SelectedUnitTypeHelper.UnitType.eCommanderAbility );
        }

        private void RemoveAllAbilityButtons()
        {
            for ( int i = _CommanderAbilityButtons.Count - 1; i >= 0; --i )
            {
                RemoveAbilityButton( i );
            }

            _CurrentlyUsedUnits.RemoveAll( unit => unit._UnitType == (int)SelectedUnitTypeHelper.UnitType.eCommanderAbility );
        }

        public List<SelectedUnit> GetNamesOfUsedUnits()
        {
            return _CurrentlyUsedUnits;
        }

        public void ResetSpawnButtons(List<GameObject> newSpawnPrefabs)
        {
            // Null leaves the current buttons untouched, while an empty list clears them all.
            if ( newSpawnPrefabs == null )
            {
                return;
            }

            RemoveAllSpawnButtons();
            foreach( var newSpawnPrefab in newSpawnPrefabs )
            {
                AddSpawnButton(newSpawnPrefab);
            }
        }

        public void ResetAbilityButtons(List<GameObject> newSpawnPrefabs)
        {
            if ( newSpawnPrefabs == null )
            {
                return;
            }

            RemoveAllAbilityButtons();
            foreach( var newSpawnPrefab in newSpawnPrefabs )
            {
                AddAbilityButton(newSpawnPrefab);
            }
        }

        /// <summary>
        /// Size is the template's rect size times its local scale; e.g. 100 wide at scale 0.8 gives
        /// 80.
        /// </summary>
        private Vector2 GetPrefabUIDimensions()
        {
            Vector2 spawnButtonDimensions = Vector2.zero;

            Rect spawnButtonRect = _SpawnButtonTemplatePrefab.transform.GetRectTransform().rect;
            Vector2 localScale = (Vector2)_SpawnButtonTemplatePrefab.transform.localScale;

            spawnButtonDimensions.x = spawnButtonRect.width * localScale.x;
            spawnButtonDimensions.y = spawnButtonRect.height * localScale.y;

            return spawnButtonDimensions;
        }

        /// <summary>
        /// Returns -1 when there are no spawn buttons, but int.MaxValue when buttons exist and none
        /// is a type-0 button with units left, so both values mean no soldier is available.
        /// </summary>
        public int GetCheapestSpawnableSoldier()
        {
            if ( _SpawnButtons.Count == 0 )
            {
                return -1; // -1 signifies nothing available
            }

            int cheapestSoldierCost = int.MaxValue;

            foreach(GameplayScreenSpawnButtonUIComponent spawnButton in _SpawnButtons)
            {
                // make sure this spawnable is a soldier and that there's remaining units for this button
                if (spawnButton._Type == 0 && spawnButton._CommandPointsCost < cheapestSoldierCost && spawnButton.RemainingUnits > 0)
                {
                    cheapestSoldierCost = spawnButton._CommandPointsCost;
                }
            }

            return cheapestSoldierCost;
        }

        public void IgnoreAvailableUnitsCount(bool ignore)
        {
            _UnitsCountsIgnored = ignore;
        }

        public int GetNumAvailableSoldiers()
        {
            if ( _SpawnButtons.Count == 0 )
            {
                return 0;
            }

            int retCount = 0;

            foreach(GameplayScreenSpawnButtonUIComponent spawnButton in _SpawnButtons)
            {
                // make sure this spawnable is a soldier
                if (spawnButton._Type == 0)
                {
                    // The total is clamped after each add, so negative counts cannot pull it below
                    // 0; e.g. 3, -5, 4 gives 3, then 0, then 4.
                    retCount = Mathf.Max(retCount + spawnButton.RemainingUnits,0);
                }
            }

            return retCount;
        }

        /// <summary>
        /// Same sum as GetNumAvailableSoldiers but over every spawn button, whatever its type.
        /// </summary>
        public int GetNumAvailableUnits()
        {
            if (_SpawnButtons.Count == 0)
            {
                return 0;
            }

            int retCount = 0;

            foreach(GameplayScreenSpawnButtonUIComponent spawnButton in _SpawnButtons)
            {
                    retCount = Mathf.Max(retCount + spawnButton.RemainingUnits,0);
            }

            return retCount;
        }

        #endregion
    }
}
