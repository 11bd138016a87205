/*
 * Spawn button for power generators. It shows the cost and icon from its
 * PowerGeneratorDataHandlerBase and dims and disables itself when command points drop below the
 * emplacement cost. During a drag it spawns a disabled generator through PowerGeneratorManager,
 * which is enabled only once placed. GridUtils.CheckPlacement decides whether the generator's
 * current position is valid.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	public class DefenseEditorSpawnButtonPowerGenerator : DefenseEditorSpawnButtonBase
	{
		private const string TAG = "DefenseEditorSpawnButtonPowerGenerator: ";

		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		protected string _CPTextID = "CPText";

		[SerializeField] [RequiredComponentID(typeof(Image))]
		protected string _UnitIconID = "UnitIcon";

		private NewRequiredComponentsWithID IDComponent
		{
			get
			{
				return this.GetComponent<NewRequiredComponentsWithID>();
			}
		}

		private PowerGeneratorDataHandlerBase ButtonData
		{
			get
			{
				return (PowerGeneratorDataHandlerBase) _ButtonData;
			}
		}

		public override void SetButtonData(GameDataHandlerBase buttonData)
		{
			base.SetButtonData(buttonData);

			// Runs after base.SetButtonData because the cost check reads ButtonData; it sets the
			// starting enabled state before Start subscribes to later changes.
			OnCommandPointsChanged(CombatSceneController.Get());

			Text cpText = IDComponent.GetRegisteredComponent<Text>(_CPTextID);
			cpText.text = ButtonData.PlayersPowerGeneratorProperties._CommandPointsCost.ToString();

			Image icon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
			icon.sprite = ButtonData.Icon;
		}

		protected override bool CheckObjectOnGridPlacement(GameObject o)
		{
			PowerGeneratorBase pgb = GetRequiredComponent(o);
			return GridUtils.CheckPlacement(pgb, pgb.transform.position, true);
		}

		protected override bool PlaceObjectOnGrid(GameObject o)
		{
			PowerGeneratorBase pgb = GetRequiredComponent(o);
			pgb.enabled = true;
			return true;
		}

		protected override void OnCommandPointsChanged(CombatSceneController csc)
		{
			base.OnCommandPointsChanged(csc);

			// Equal points are enough: with 4 points and cost 4 the button stays enabled, and with
			// 3 points it is disabled.
			if(this._AvailableCommandPoints < ButtonData.PlayersEmplacementProperties._CommandPointsCost) {
				Image icon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
				this.DisableImage(icon);
				this.DisableButton();
			} else {
				Image icon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
				this.EnableImage(icon);
				this.EnableButton();
			}
		}

		protected override GameObject InstantiateObject(GameDataHandlerBase handler)
		{
			PowerGeneratorDataHandlerBase pgdh = (PowerGeneratorDataHandlerBase) handler;
			if(pgdh == null)
			{
				Debug.LogError(TAG + "Wrong game data provided to button: " + this.gameObject.name);
			}

			PowerGeneratorBase newPG = PowerGeneratorManager.SpawnPowerGenerator(pgdh);
			// Stays disabled while dragged; PlaceObjectOnGrid enables it when placement passes,
			// and a rejected one is destroyed by the base class.
			newPG.enabled = false;

			return newPG.gameObject;
		}

		private PowerGeneratorBase GetRequiredComponent(GameObject o)
		{
			// Logs an error and returns null when the object lacks the component.
			PowerGeneratorBase pgb = o.GetComponent<PowerGeneratorBase>();
			if(pgb == null)
			{
				Debug.LogError(TAG + "PowerGenerator component not found on object: " + o.name);
			}

			return pgb;
		}
	}
}
