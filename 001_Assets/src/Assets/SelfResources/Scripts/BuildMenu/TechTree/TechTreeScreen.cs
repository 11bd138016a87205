using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Screen showing the tech tree: what each commander level unlocks. Builds the tree when opened for a
	/// commander level it was not built for.
	/// </summary>
	public class TechTreeScreen : BaseUnityUIScreen, IRestrictiveScreen
	{
		private const string TAG = "TechTreeScreen: ";

		private static TechTreeScreen _Instance = null;

		[SerializeField]
		private TechTreeIndicatorManager _TechTreeIndicatorManager;

		public static TechTreeScreen Get()
		{
			return _Instance;
		}

		public void UpdateLevelGraphic()
		{
			// A closed screen rebuilds when next opened
			if (IsOpenedOrOpening)
			{
				_TechTreeIndicatorManager.UpdateLevelGraphic();
			}
		}

		protected override void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				// A duplicate returns before base.Awake and stays unregistered.
				return;
			}

			base.Awake();
		}

		protected override void OnDestroy()
		{
			if (_Instance == this)
			{
				_Instance = null;
			}

			base.OnDestroy();
		}

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();

			// The tree is rebuilt only when the player's level differs from the one it was built
			// for. Otherwise the screen just scrolls to the current level.
			if (!_TechTreeIndicatorManager.IsUpdated())
			{
				_TechTreeIndicatorManager.BuildTechTree();
			}
			else
			{
				_TechTreeIndicatorManager.FocusOnCurrentLevel();
			}
		}
	}
}
