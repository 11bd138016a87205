/*
 * Singleton status bar for the defense editor. It shows CombatSceneController's current command
 * points, refreshed on its change event. It has a toggle that starts or stops energy
 * visualizations on the active grid. OnEnable subscribes both handlers and OnDisable removes them,
 * so repeated enable cycles never stack listeners. Start localizes the label once, using the
 * label's own text as the key and the player name as the argument.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using UnityEngine.Events;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorStatusBarScreen : BaseUnityUIScreen, IRestrictiveScreen
	{
		private const string TAG = "DefenseEditorStatusBarScreen: ";
		private static DefenseEditorStatusBarScreen _Instance;

		[RequiredComponentID(typeof(Text), false)]
		[SerializeField] private string _CommandPointsID = "command_points";
		[SerializeField]
		[RequiredComponentID(typeof(Toggle), false)]
		private string _PowerMapCheckboxID = "power_map_checkbox";
		[RequiredComponentID(typeof(Text), false)]
		[SerializeField] private string _DefenseEditorLabel = "defense_editor_label";

		
		public static DefenseEditorStatusBarScreen Get() {
			return _Instance;
		}

		/// <summary>
		/// A second instance logs an error and returns before base.Awake, leaving _Instance on the
		/// first one.
		/// </summary>
		protected override void Awake() {
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError("DefenseEditorStatusBarScreen: Instance already exists on GameObject: " + gameObject.name);
				return;
			}
			
			base.Awake();
		}

		protected override void OnEnable() {
			CombatSceneController.Get().OnCommandPointsChanged += OnCommandPointsChanged;
			// Refreshes immediately so the text is current without waiting for a change event.
			UpdateCommandPointsIndicator();

			Toggle checkbox = GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<Toggle>(_PowerMapCheckboxID);
			checkbox.onValueChanged.AddListener(OnPowerMapCheckboxClicked);
		}

		private void Start()
		{
			string playerName = GameData.Get().PlayerDataHandler.GetUserName();
			Text defenseLabel = NewRequiredComponentsWithID.GetRegisteredComponent<Text>(this, _DefenseEditorLabel);
			// The prefab's label text serves as the localisation key, and it is replaced with the
			// result. Running this again would look up the already localized text.
			string defaultString = Localisation.Get().GetString(defenseLabel.text, playerName);
			defenseLabel.text = defaultString;
		}

		protected override void OnDisable() {
			CombatSceneController.Get().OnCommandPointsChanged -= OnCommandPointsChanged;

			Toggle checkbox = GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<Toggle>(_PowerMapCheckboxID);
			checkbox.onValueChanged.RemoveListener(OnPowerMapCheckboxClicked);
		}
		
		private void UpdateCommandPointsIndicator() {
			Text text = GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<Text>(_CommandPointsID);
			text.text = CombatSceneController.Get().CurrentCommandPoints.ToString();
		}

		private void OnPowerMapCheckboxClicked(bool state) {
			// The layer is fetched from whatever grid is active at click time. True starts the
			// visualizations and false stops them.
			GridVisualizationLayerEnergy energyVis = CombatSceneController.Get().ActiveGrid.GetComponent<GridVisualizationLayerEnergy>();
			if (state)
			{
				energyVis.StartEnergyVisualizations();
			}
			else
			{
				energyVis.StopEnergyVisualizations();
			}
		}

		private void OnCommandPointsChanged(CombatSceneController csc) {
			UpdateCommandPointsIndicator();
		}
	}
}
