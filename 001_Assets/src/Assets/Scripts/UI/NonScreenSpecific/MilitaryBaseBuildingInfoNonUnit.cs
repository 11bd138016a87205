/*
 * Fills the info section for buildings handled as neither soldier nor cover, showing one row per
 * property returned by BuildingDataHandler.GetGUIProperties. Rows are
 * MilitaryBaseBuildingPropertyGUI instances pooled in _PropertyIndicators. RebuildGUI hides every
 * row, then for each property GetFreePropertyIndicator reactivates a hidden row or creates a new
 * one under _StatusParent. Rows are never destroyed, so the pool grows to the largest property
 * count shown so far.
 */
using UnityEngine;
using System.Collections.Generic;
using JetBrains.Annotations;


namespace Our.UI
{
	using UI = UnityEngine.UI;
	/// <summary>
	/// Info component for military base buildings that are not soldiers, covers or similar.
	/// </summary>
	public class MilitaryBaseBuildingInfoNonUnit : MilitaryBaseBuildingInfoBase
	{
		private const string TAG = "MilitaryBaseBuildingInfoNonUnit: ";
		private const bool CheckForErrors = true;
		
		// Cached Components
		private Transform _StatusParent; // parent for instatiated _PropertyPrefabs

		/// <summary>
		/// Every row created so far; a row counts as free when its GameObject is inactive.
		/// </summary>
		private List<MilitaryBaseBuildingPropertyGUI> _PropertyIndicators = new List<MilitaryBaseBuildingPropertyGUI>(); // building properties

		// Inspector
		[SerializeField][RequiredComponentIDAttribute(typeof(Transform))]
		protected string _StatusParentComponentID = "status_parent";

		[SerializeField]
		private MilitaryBaseBuildingPropertyGUI _PropertyPrefab;

		//--------------------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			_StatusParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_StatusParentComponentID);
		}

		//==========================================================================
		// PUBLIC

		//--------------------------------------------------------------------------
		public override void RebuildGUI()
		{
			base.RebuildGUI();
			
			// Initialize the UI components to show the data provided by the Handler
			if(BuildingDataHandler != null)
			{
				// Hiding all rows first keeps unused rows from a longer earlier list out of view.
				// For example, three rows followed by two properties leaves the third row
				// inactive.
				_PropertyIndicators.ForEach(i => i.gameObject.SetActive(false)); // hide all indicators
				// An unbuilt building shows the properties for level 1 rather than its current
				// BuildingLevel.
				int lvl = (BuildingDataHandler.IsBuildingBuilt) ? BuildingDataHandler.BuildingLevel : 1;
				foreach(var property in BuildingDataHandler.GetGUIProperties(lvl))
				{
					MilitaryBaseBuildingPropertyGUI propertyIndicator = GetFreePropertyIndicator();
					propertyIndicator.SetData(property);
				}
			}
		}

		//==========================================================================
		// PRIVATE, PROTECTED
			
		//--------------------------------------------------------------------------
		protected void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();
		}
			
		//--------------------------------------------------------------------------
		protected override void OnBeforeDataChange()
		{
			base.OnBeforeDataChange();
			
			if(BuildingDataHandler != null)
			{
				// Unsubscribe from events we are subscribed to
			}
		}
		
		//--------------------------------------------------------------------------
		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();
			
			if(BuildingDataHandler != null)
			{
				// Subscribe to events we want to know about
			}
		}

		//--------------------------------------------------------------------------
		private MilitaryBaseBuildingPropertyGUI GetFreePropertyIndicator()
		{
			// Find returns the first inactive row in list order, so after the hide-all step rows
			// are reused from the start of the list.
			MilitaryBaseBuildingPropertyGUI result = _PropertyIndicators.Find(i => !i.gameObject.activeSelf);
			if(result == null)
			{
				// Runs only when no row is free. For example, with three rows and four properties,
				// the fourth call creates one more row. SetParent with false keeps the prefab's
				// local layout values rather than its world position.
				GameObject gameObject = OurPrefabUtils.Instatiate(_PropertyPrefab.gameObject) as GameObject;
				result = gameObject.GetComponent<MilitaryBaseBuildingPropertyGUI>();
				result.transform.SetParent(_StatusParent, false);

				_PropertyIndicators.Add(result);
			}

			result.gameObject.SetActive(true);
            // Moving each activated row to the end makes the on-screen order follow the order of
            // the properties.
            result.transform.SetAsLastSibling();
            return result;
		}
	} // class
}
