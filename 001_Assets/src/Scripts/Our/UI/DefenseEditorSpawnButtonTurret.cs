/*
 * Spawn button in the defense editor for turrets, built on DefenseEditorSpawnButtonBase.
 * SetButtonData fills the command-point cost, the energy icon and the unit icon from the turret
 * data handler. It also evaluates affordability at once, and later command-point changes repeat
 * that check. InstantiateObject spawns the turret through TurretManager and disables its
 * component. PlaceObjectOnGrid enables the component again and refreshes an arsenal battery
 * indicator when the turret has one. Placement checks run GridUtils.CheckPlacement at the turret's
 * current position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorSpawnButtonTurret : DefenseEditorSpawnButtonBase
	{
		private const string TAG = "DefenseEditorSpawnButtonTurret: ";

		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _CPTextID = "CPText";
		[RequiredComponentID(typeof(Image))]
		[SerializeField] protected string _EnergyIndicatorID = "EnergyIndicator";
		[RequiredComponentID(typeof(Image))]
		[SerializeField] protected string _UnitIconID = "UnitIcon";

		#region Convenience components
		
		private NewRequiredComponentsWithID IDComponent {
			get {
				return GetComponent<NewRequiredComponentsWithID>();
			}
		}

		/// <summary>
		/// Casts the base _ButtonData and fails with an invalid cast if the data is not a
		/// TurretDataHandlerBase.
		/// </summary>
		private TurretDataHandlerBase ButtonData {
			get {
				return (TurretDataHandlerBase)_ButtonData;
			}
		}

		#endregion

		public override void SetButtonData(GameDataHandlerBase buttonData) {
			base.SetButtonData(buttonData);

			// Evaluates affordability once right away, so the button state matches the current
			// points before any change event arrives.
			OnCommandPointsChanged(CombatSceneController.Get());

			Text cpText = IDComponent.GetRegisteredComponent<Text>(_CPTextID);
			cpText.text = ButtonData.PlayersTurretProperties._CommandPointsCost.ToString();

			Image energyImage = IDComponent.GetRegisteredComponent<Image>(_EnergyIndicatorID);
			energyImage.sprite = GetEnergyIcon(ButtonData.PlayersTurretProperties._RequiredPowerLevel);

			Image unitIcon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
			unitIcon.sprite = ButtonData.Icon;
		}

		protected override bool CheckObjectOnGridPlacement(GameObject o) {
			TurretBase turretComponent = GetRequiredComponent(o);
			return GridUtils.CheckPlacement(turretComponent, turretComponent.transform.position, true);
		}

		protected override void OnCommandPointsChanged(CombatSceneController csc) {
			base.OnCommandPointsChanged(csc);
			
			// Below the cost, the icon and the button are disabled. For example, 3 available
			// points against a cost of 5 disable both, and 5 against 5 enables them.
			if (_AvailableCommandPoints < ButtonData.PlayersEmplacementProperties._CommandPointsCost) {
				Image img = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
				DisableImage(img);
				DisableButton();
			}
			else {
				Image img = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
				EnableImage(img);
				EnableButton();
			}

		}

		protected override bool PlaceObjectOnGrid(GameObject o) {
			TurretBase turretComponent = GetRequiredComponent(o);
			// Undoes the disabling from InstantiateObject once the turret is placed. The method
			// always returns true.
			turretComponent.enabled = true;

			//special operation for Arsenal Building's turret: update battery indicator
			HUDArsenalDefenseEditorButton defenseEditor = turretComponent.GetComponentInChildren<HUDArsenalDefenseEditorButton>();
			if (defenseEditor != null) {
				defenseEditor.UpdateBatteryIndicator();
			}
			return true;
		}

		protected override GameObject InstantiateObject(GameDataHandlerBase handler) {
			TurretDataHandlerBase turretDataHandler = (TurretDataHandlerBase)handler;
			if (turretDataHandler == null) {
				Debug.LogError("DefenseEditorSpawnButtonTurret: Wrong game data provided to button: " + gameObject.name);
			}

			TurretBase turretComponent = TurretManager.SpawnTurret(turretDataHandler);
			// Kept disabled until PlaceObjectOnGrid enables it.
			turretComponent.enabled = false;
			return turretComponent.gameObject;
		}
		
		private TurretBase GetRequiredComponent(GameObject o) {
			// Logs when the object has no TurretBase and returns null.
			TurretBase turretComponent = o.GetComponent<TurretBase>();
			if (turretComponent == null) {
				Debug.LogError("DefenseEditorSpawnButtonTurret: PowerGenerator component not found on object: " + o.name);
			}
			return turretComponent;
		}
	}
}
