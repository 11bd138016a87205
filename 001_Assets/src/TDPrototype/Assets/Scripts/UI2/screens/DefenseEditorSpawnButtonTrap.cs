/*
 * Spawn button for traps. It shows the cost and icon from its TrapDataHandlerBase and dims and
 * disables itself when command points drop below the emplacement cost. During a drag it spawns a
 * disabled trap through TrapManager, which is enabled only once placed. GridUtils.CheckPlacement
 * decides whether the trap's current position is valid.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorSpawnButtonTrap : DefenseEditorSpawnButtonBase
	{
		private const string TAG = "DefenseEditorSpawnButtonTrap: ";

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

		private TrapDataHandlerBase ButtonData
		{
			get
			{
				return (TrapDataHandlerBase) _ButtonData;
			}
		}

		public override void SetButtonData(GameDataHandlerBase buttonData)
		{
			base.SetButtonData(buttonData);

			// Runs after base.SetButtonData because the cost check reads ButtonData; it sets the
			// starting enabled state before Start subscribes to later changes.
			OnCommandPointsChanged(CombatSceneController.Get());

			Text cpText = IDComponent.GetRegisteredComponent<Text>(_CPTextID);
			cpText.text = ButtonData.PlayersTrapProperties._CommandPointsCost.ToString();

			Image icon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
			icon.sprite = ButtonData.Icon;
		}

		protected override bool CheckObjectOnGridPlacement(GameObject o)
		{
			TrapBase tb = GetRequiredComponent(o);
			return GridUtils.CheckPlacement(tb, tb.transform.position, true);
		}

		protected override void OnCommandPointsChanged(CombatSceneController csc)
		{
			base.OnCommandPointsChanged(csc);

			// Equal points are enough: with 2 points and cost 2 the button stays enabled, and with
			// 1 point it is disabled.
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

		protected override bool PlaceObjectOnGrid(GameObject o)
		{
			TrapBase tb = GetRequiredComponent(o);
			tb.enabled = true;
			return true;
		}

		protected override GameObject InstantiateObject(GameDataHandlerBase handler)
		{
			TrapDataHandlerBase tdh = (TrapDataHandlerBase) handler;
			if(tdh == null)
			{
				Debug.LogError(TAG + "Wrong game data provided to button: " + this.gameObject.name);
			}

			TrapBase newT = TrapManager.SpawnTrap(tdh);
			// Stays disabled while dragged; PlaceObjectOnGrid enables it when placement passes,
			// and a rejected one is destroyed by the base class.
			newT.enabled = false;

			return newT.gameObject;
		}

		private TrapBase GetRequiredComponent(GameObject o)
		{
			// Logs an error and returns null when the object lacks the component.
			TrapBase tb = o.GetComponent<TrapBase>();
			if(tb == null)
			{
				Debug.LogError(TAG + "Trap component not found on object: " + o.name);
			}

			return tb;
		}
	}
}
