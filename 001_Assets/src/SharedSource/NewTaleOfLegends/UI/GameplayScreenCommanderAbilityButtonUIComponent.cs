/*
 * Runs a HUD button for a commander ability. SetSpecialAbilityPrefab copies the cost, recharge
 * time, icon and grid range from the prefab and starts the cooldown already expired. Each frame,
 * Update redraws the radial cooldown fill and the tints, and while the button is pressed it
 * projects the last touch onto the ground plane to pick a center cell and highlight the cells in
 * range. A press begins placement only when the ability is recharged and affordable, a drag
 * records the position and scrolls the camera near the screen edges, and a release either spawns
 * the ability on the highlighted cells or cancels. Start must cache the grid visualization layer
 * before any placement begins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class GameplayScreenCommanderAbilityButtonUIComponent : ButtonCallbackHUDComponent
    {
        private const string TAG = "GameplayScreenCommanderAbilityButtonUIComponent: ";

		#region DesignerFields

		[HideInInspector]
		public Sprite _Icon;

		[HideInInspector]
		public int _CommandPointsCost;

		[HideInInspector]
		public float _Cooldown;

		[SerializeField]
		protected Sprite _PlacementVisualizationIcon;

		[SerializeField]
		protected Image _BackgroundIcon;

		[SerializeField]
		protected Text _CPCostText;

		[RequiredComponentIDAttribute(typeof(Image))]
		[SerializeField]
		protected string _ColorActiveButtonComponentsID = "color_active_components";

		#endregion

        //--------------------------------------SyncedVariablesFromDesigner-----------------------------------------------
        protected static Color _TextWarningColor = new Color(0.75f,0f,0f);
        protected static Color _DisabledComponentColor = new Color(0.5f, 0.5f, 0.5f);
		//--------------------------------------EndOfSyncedVariablesFromDesigner-------------------------------------------

		protected Vector2 _GridRange = new Vector2();
		protected GameObject _AbilityPrefab = null;
		protected CommanderSpecialAbilityBase _Ability = null;
		protected GridCell _LastCenterCell = null;
		protected List<GridCell> _CurrentCellsInRange = new List<GridCell>();
        protected Vector2 _LastTouchPos = Vector2.zero;
        private bool _IsDragging = false;

		protected bool _Pressed = false;
		protected float _LastSpawnTime;
        /// <summary>
        /// A sentinel of -1 lies outside the 0..1 range that GetRelativeCooldown returns, so the
        /// first Update always applies the fill and the colors.
        /// </summary>
        private float _LastRelCooldown = -1;

        GridVisualizationLayerCommanderAbility _CachedGridAbilityVisualizations;

        #region UnityFunc

        private void Start()
        {
            _CachedGridAbilityVisualizations = Grid.GetActiveGrid().GetComponent<GridVisualizationLayerCommanderAbility>();
        }
        private void Update()
        {
            UpdateColdownVisuals();
            if (_Pressed)
                UpdateAbilityPlacement();

            if (_IsDragging)
            {
                CombatCameraController cam = CombatCameraController.Get();
                cam.ScreenEdgeMoveCamera(_LastTouchPos);
            }
        }

        private void UpdateColdownVisuals()
        {
            // The result is compared with the cached value so that the fill and the tints are only
            // reapplied when something changed. This includes the jump to or from 0 when the
            // command points cross the cost.
            if (GetRelativeCooldown() != _LastRelCooldown)
            {
                _LastRelCooldown = GetRelativeCooldown();
                GetComponent<Image>().fillAmount = _LastRelCooldown;
                UpdateCPComponentsColor();
            }
        }
        private void UpdateCPComponentsColor()
        {
            var buttonColor = Color.white;
            var textColor = Color.white;

            // Affordable and recharged gives white for both, and affordable but still recharging
            // gives grey for both. Unaffordable gives red cost text and a grey button; in that
            // case _LastRelCooldown is already 0.
            if (CombatSceneController.Get().CurrentCommandPoints >= _CommandPointsCost)
            {
                if (_LastRelCooldown < 1f)buttonColor = textColor = _DisabledComponentColor;
            }
            else
            {
                textColor = _TextWarningColor;
                buttonColor = _DisabledComponentColor;
            }

            _CPCostText.color = textColor;

            List<Image> colorActiveComponents = NewRequiredComponentsWithID.GetRegisteredComponents<Image>(this, _ColorActiveButtonComponentsID);
            foreach(Image image in colorActiveComponents)
            {
                image.color = buttonColor;
            }
        }

        private float GetRelativeCooldown()
        {
            // Reporting 0 when points are short shows an empty fill and also makes OnPointerDown
            // reject the press, so one check covers both cost and recharge.
            if (CombatSceneController.Get() != null
                && CombatSceneController.Get().CurrentCommandPoints < _CommandPointsCost)
                return 0;

            // Example: with _Cooldown 10, a last spawn at 20 s and a current time of 25 s, this
            // gives (25 - 20) / 10 = 0.5. It is clamped at 1 once fully recharged.
            float cooldown = Mathf.Clamp01(
                (Time.timeSinceLevelLoad - _LastSpawnTime) / _Cooldown);
            return cooldown;
        }
        #endregion

        #region API
        /// <summary>
        /// set reference to abiltiy prefab and subscribe for input events
        /// </summary>
        /// <param name="prefab"></param>
        public void SetSpecialAbilityPrefab(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError(TAG + "SpecialAbilityPrefab is null!");
            }
            _AbilityPrefab = prefab;
            CommanderSpecialAbilityBase ability_script = _AbilityPrefab.GetComponent<CommanderSpecialAbilityBase>();
            // Without a CommanderSpecialAbilityBase on the prefab, the cost, recharge, icon and
            // range keep their previous values.
            if (ability_script != null)
            {
                _Cooldown = ability_script.CommanderAbilityProperties._RechargeTime;
                _CommandPointsCost = ability_script.CommanderAbilityProperties._CommandPointsCost;
                _Icon = ability_script.CommanderAbilityDataHandler.AbilityIcon;
                _GridRange = new Vector2(ability_script.CommanderAbilityProperties._AbilityRangeX, ability_script.CommanderAbilityProperties._AbilityRangeY);
            }

            // With cooldowns disabled in the debug settings, recharging takes one second instead
            // of the prefab's value.
            if (!DebugManager.Get().CooldownsEnabled)
                _Cooldown = 1.0f;

            // Back-dating the last spawn by one full cooldown makes the button ready at once: at
            // time 0 this gives (0 - (-c)) / c = 1.
            _LastSpawnTime = -_Cooldown;

            if (_Icon == null){
                Debug.LogError(TAG + "HUDIcon is NULL on prefab:" + _AbilityPrefab.name);
            }
            Image image = GetComponent<Image>();
            image.overrideSprite = _Icon;
            _BackgroundIcon.overrideSprite = _Icon;
            // Concatenating with an empty string turns the integer cost into label text.
            _CPCostText.text = string.Empty + _CommandPointsCost;
        }
        #endregion
         

        public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData data)
        {
            // The press is refused while the cooldown is not full or the points are short, and
            // _Pressed stays false.
            if (GetRelativeCooldown() < 1)
                return;
            _Pressed = true;

            base.OnPointerDown(data);
            _LastTouchPos = data.position;
            
            //so that ability indi orientation correction is disabled while using comm abilities
            CombatSceneController combat_scene = CombatSceneController.Get();
            combat_scene.SetGUIPlacing(true);
        }

        public override void OnDrag(UnityEngine.EventSystems.PointerEventData data)
        {
            // Drags that follow a refused press are ignored.
            if (!_Pressed)return;

            base.OnDrag(data);
            _LastTouchPos = data.position;
            _IsDragging = true;
            Image image = GetComponent<Image>();
            // A reddish tint warns that the pointer is still over the button itself, where
            // releasing would cancel the placement.
            if (!CanSpawnAbility(data))
            {
                image.color = new Color(1.0f, 0.5f, 0.5f);
            }
            else
            {
                image.color = Color.white;
            }
        }

        /// <summary>
        /// If placed over portrait - don't spawn ability 
        /// </summary>
        /// <param name="data"></param>
        public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData data)
        {
            if (!_Pressed) return;
            // Both flags are cleared first, so Update stops moving the placement and scrolling the
            // camera.
            _Pressed = false;
            _IsDragging = false;

            base.OnPointerUp(data); // this may call OnCallBack ,beware of the twice call!!

            if (CanSpawnAbility(data))
            {
                // The placement is recomputed here from the last recorded touch, so the cells are
                // up to date even if no Update ran after the final drag.
                UpdateAbilityPlacement();
                ExecuteAbility();
                // On this path the points are charged and the cooldown restarts whenever
                // CanSpawnAbility held, whether or not ExecuteAbility found any cells.
                FinishPlacing(true);
            }
            else
            {
                FinishPlacing(false);
            }

        }

        private bool CanSpawnAbility(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The check uses the object under the pointer at the moment of the event. Releasing
            // over this same button cancels the placement.
            return eventData.pointerCurrentRaycast.gameObject != gameObject;
        }

        /// <summary>
        /// Both outcomes leave GUI placing mode, remove the highlight, reset the cell cache and
        /// restore the button color. Only success deducts points and stamps the spawn time.
        /// </summary>
        private void FinishPlacing(bool successfulPlacement)
        {
            CombatSceneController combat_scene = CombatSceneController.Get();
            combat_scene.SetGUIPlacing(false);
            _CachedGridAbilityVisualizations.StopAbilityVisualization();
            _LastCenterCell = null;
            _CurrentCellsInRange.Clear();
            Image image = GetComponent<Image>();
            image.color = Color.white;

            if (successfulPlacement)
            {
                combat_scene.DecreaseCommandPoints(_CommandPointsCost);
                _LastSpawnTime = Time.timeSinceLevelLoad;
            }
        }

        protected void ExecuteAbility()
        {
            // If no cells are in range, no instance is created.
            if (_CurrentCellsInRange.Count > 0)
            {
                GameObject ability = UnityEngine.Object.Instantiate(_AbilityPrefab) as GameObject;
                CommanderSpecialAbilityBase ability_script = ability.GetComponent<CommanderSpecialAbilityBase>();
                ability_script.Execute(_CurrentCellsInRange);
            }
        }

        protected void UpdateAbilityPlacement()
        {
            Grid current_grid = Grid.GetActiveGrid();
            Vector3 world_pos = GetProjectedGridPosition(_LastTouchPos);
            GridCell center_cell = current_grid.GetClosestCell(world_pos);
            // Range and visualization are rebuilt only when the nearest cell changes, so moving
            // within one cell costs nothing. The float ranges are truncated to ints.
            if (center_cell != _LastCenterCell)
            {
                _LastCenterCell = center_cell;
                _CurrentCellsInRange = current_grid.GetCellsInRange(_LastCenterCell, (int)_GridRange.x, (int)_GridRange.y);

                _CachedGridAbilityVisualizations.StopAbilityVisualization();
                _CachedGridAbilityVisualizations.StartAbilityVisualization(_CurrentCellsInRange,_PlacementVisualizationIcon);
            }
        }

        protected Vector3 GetProjectedGridPosition(Vector2 cursorPos)
        {
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;

            // The mask has a single bit set, for the layer named GroundPlane, so the cursor ray is
            // projected only onto that layer.
            int CAST_LAYER_MASK = 1 << LayerMask.NameToLayer("GroundPlane");
            RaycastUtils.TranslateCursorPositionToWorld(Camera.main, CAST_LAYER_MASK, cursorPos, out position, out rotation);
            return position;
        }
    }
}
