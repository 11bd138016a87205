using UnityEngine;

namespace Our
{
	/// <summary>
	/// Class, which defines a single slot in <ItemSelectionScreenBase> GUI,
	/// where items selected for battle are placed.
	/// </summary>
	/// <remarks>
	/// Class should be placed on the root GameObject of the slot prefab.
	/// </remarks>
	public class SelectedIndicatorSlot : PrefabRequiredComponentsWithIDSource
	{
		#region Constants

		/// <summary>
		/// Tag used to identify class' logs.
		/// </summary>
		private const string TAG = "SelectedIndicatorSlot: ";

		#endregion


		#region Component ID constants

		/// <summary>
		/// Used both for registration in OnRegisterComponentsWithID and for the lookup in
		/// UnitIconParent. Both must use the same ID.
		/// </summary>
		private const string _UnitIconParentComponentID = "unit_icon_parent";
		
		#endregion
		
		#region Properties

		/// <summary>
		/// The <RectTransform> in the slot which holds the unit icons.
		/// </summary>
		public RectTransform UnitIconParent { get { return _ComponentsWithID.GetRegisteredComponent<RectTransform>(_UnitIconParentComponentID); } }

		#endregion

		#region Methods

		/// <inheritdoc />
		protected override void OnRegisterComponentsWithID()
		{
			// Registering here makes UnitIconParent resolvable. Every access performs a fresh
			// lookup by ID.
			_ComponentsWithID.RegisterComponent<RectTransform>(_UnitIconParentComponentID);
		}

		#endregion
	}
}
