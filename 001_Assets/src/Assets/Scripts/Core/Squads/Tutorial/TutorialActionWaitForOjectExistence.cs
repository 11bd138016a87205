using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	/// <summary>
	/// Checked every frame with no timeout. Succeeds as soon as an object of the chosen type and
	/// name is present (Existent) or absent (NonExistent).
	/// </summary>
	public class TutorialActionWaitForOjectExistence : TutorialActionBase
	{
		const string TAG = "TutorialActionWaitForOjectExistence: ";

		public enum ComponentType
		{
			Soldier,
			Cover,
			Turret
		}

		public enum Existence
		{
			/// <summary>
			/// Waits for object of the required type and name to be found in the scene.
			/// </summary>
			Existent,

			/// <summary>
			/// Waits for object of the required type and name not to exit in the scene.
			/// </summary>
			NonExistent
		}

		[SerializeField]
		protected ComponentType _ComponentType = ComponentType.Soldier;

		/// <summary>
		/// Only works if the component type is soldier, cover or turret.
		/// </summary>
		[SerializeField]
		protected string _ObjectName;

		[SerializeField]
		protected Existence _WaitForExistence = Existence.Existent;

		private void Update()
		{
			if (IsExistant())
			{
				if (_WaitForExistence == Existence.Existent)
				{
					SetState(ActionState.Succeeded);
				}
			}
			else // Not existant
			{
				if (_WaitForExistence == Existence.NonExistent)
				{
					SetState(ActionState.Succeeded);
				}
			}
		}

		private bool IsExistant()
		{
			MonoBehaviour result = null;

			if (_ComponentType == ComponentType.Soldier)
			{
				result = FindSoldier(_ObjectName);
			}
			else if (_ComponentType == ComponentType.Cover)
			{
				result = FindCover(_ObjectName);
			}
			else if (_ComponentType == ComponentType.Turret)
			{
				result = FindTurret(_ObjectName);
			}

			// Only the first object with the name matters, so duplicates do not change the result.
			// A type matching no branch counts as nonexistent.
			return result != null;
		}

		private Soldier FindSoldier(string gameObjectName)
		{
			foreach (var soldier in GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers)
			{
				// Exact, case-sensitive comparison with the GameObject name.
				if (soldier.name == gameObjectName)
				{
					return soldier;
				}
			}

			return null;
		}

		private Cover FindCover(string gameObjectName)
		{
			foreach (var cover in GameObjectManager<Cover, CoverManager>.Get().AllCovers)
			{
				if (cover.name == gameObjectName)
				{
					return cover;
				}
			}

			return null;
		}

		private TurretBase FindTurret(string gameObjectName)
		{
			foreach (var turret in GameObjectManager<TurretBase, TurretManager>.Get().AllTurrets)
			{
				if (turret.name == gameObjectName)
				{
					return turret;
				}
			}

			return null;
		}
	}
}
