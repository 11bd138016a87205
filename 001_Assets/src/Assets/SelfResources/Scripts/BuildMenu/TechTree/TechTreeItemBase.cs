/*
 * Base for tech tree entries. On Awake it finds the description Text by ID and stores the sibling
 * TechTreeGraphicStateSwitch. UpdateLevelGraphic forwards a level to that switch, and subclasses
 * set their text through SetDescription.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Base class for the items shown in the tech tree.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(TechTreeGraphicStateSwitch))]
	public abstract class TechTreeItemBase : GuiDataComponentBase 
	{
		#region CONSTANTS
		
		private const string TAG = "TechTreeItemBase: ";
		#endregion CONSTANTS
		
		#region SERIALIZED_PROPERTIES
		
		[RequiredComponentID(typeof(UnityEngine.UI.Text), true)]
		[SerializeField]
		protected string _DescriptionTextComponentID = "description_text";
		
		#endregion //SERIALIZED_PROPERTIES
		
		#region PRIVATE_PROPERTIES
		
		private UnityEngine.UI.Text _DescriptionText;
		
		private TechTreeGraphicStateSwitch _TechTreeGraphicStateSwitch;
		
		#endregion //PRIVATE_PROPERTIES
		
		#region PRIVATE_INSTANCE_METHODS
		
		private void UpdateComponentsWithID()
		{
			_DescriptionText = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_DescriptionTextComponentID);
		}
		
		/// <summary>
		/// Updates the item's graphic state for the given level.
		/// </summary>
		public void UpdateLevelGraphic(int level)
		{
			// Depends on Awake having stored the switch; RequireComponent ensures the component
			// exists on the object.
			_TechTreeGraphicStateSwitch.UpdateGraphic(level);
		}
		
		protected void SetDescription(string description)
		{
			// Needs the Text found in Awake, so it should not be called before this object has
			// awoken.
			_DescriptionText.text = description;
		}
		
		#endregion //PRIVATE_INSTANCE_METHODS
		
		#region MONOBEHAVIOUR
		
		protected void Awake()
		{
			UpdateComponentsWithID();
			
			base.Awake();
			
			_TechTreeGraphicStateSwitch = gameObject.GetComponent<TechTreeGraphicStateSwitch>();
		}
		
		#endregion //MONOBEHAVIOUR
	}
}
