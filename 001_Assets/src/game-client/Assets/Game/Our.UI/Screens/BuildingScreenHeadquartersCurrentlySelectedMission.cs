/*
 * Tracks which mission indicator is selected by delegating to a SelectableUIManager on the same
 * object. On each selection change it pushes the selected mission's data, or null, into every
 * mission GUI component on the object, then raises _OnSelectedMissionIndicatorChanged with the
 * indicator's root. The getters walk from indicator to root to mission data and return null at the
 * first missing link.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our.UI
{
	/// <summary>
	/// <para>Container component for the currently selected mission indicator, helps to react on selection changes.</para>
	/// </summary>
	[RequireComponent(typeof(SelectableUIManager))]
	[RequireComponent(typeof(BuildingScreenHeadquartersMissionGui))]
	public class BuildingScreenHeadquartersCurrentlySelectedMission : MonoBehaviour
	{
		#region Delegates

		/// <param name="currentMissionIndicator">
		/// <para>can be <c>null</c> if there is no mission selected currently</para>
		/// </param>
		public delegate void OnSelectedMissionIndicatorChangedDelegate(BuildingScreenHeadquartersMissionIndicatorRoot currentMissionIndicator);
		#endregion

		#region Fields

		private const string TAG = "BuildingScreenHeadquartersCurrentlySelectedMission: ";

		/// <summary>
		/// Raised after the GUIs are updated, so listeners already see the new data displayed.
		/// </summary>
		public OnSelectedMissionIndicatorChangedDelegate _OnSelectedMissionIndicatorChanged;

		private SelectableUIManager _SelectableUIManager;
		private List<BuildingScreenHeadquartersMissionGui> _MissionGui = new List<BuildingScreenHeadquartersMissionGui>();
		#endregion

		#region Constructors

		#endregion

		#region Methods

		/// <summary>
		/// <para>register the given <see cref="BuildingScreenHeadquartersMissionIndicator"/> for displaying in this.</para>
		/// </summary>
		public void RegisterMissionIndicator(BuildingScreenHeadquartersMissionIndicator missionIndicator)
		{
			_SelectableUIManager.RegisterSelectableUI(missionIndicator);
		}

		public BuildingScreenHeadquartersMissionIndicator GetCurrentMissionIndicator()
		{
			// Null when nothing is selected or when the selected UI is a different ISelectableUI
			// type.
			return _SelectableUIManager.CurrentlySelectedUI as BuildingScreenHeadquartersMissionIndicator;
		}

		public BuildingScreenHeadquartersMissionIndicatorRoot GetCurrentMissionIndicatorRoot()
		{
			BuildingScreenHeadquartersMissionIndicator modeIndicator = GetCurrentMissionIndicator();
			return modeIndicator != null ? modeIndicator.IndicatorRoot : null;
		}

		public MissionConfiguration GetCurrentMissionData()
		{
			BuildingScreenHeadquartersMissionIndicatorRoot modeIndicatorRoot = GetCurrentMissionIndicatorRoot();
			return modeIndicatorRoot != null ? modeIndicatorRoot.MissionData : null;
		}

		public void Unselect()
		{
			_SelectableUIManager.Unselect();
		}

		#endregion

		#region Procedures

		protected void Awake()
		{
			// Reuses an existing manager or adds one; its selection event is the only trigger for
			// updates here.
			_SelectableUIManager = gameObject.GetOrAddComponent<SelectableUIManager>();
			_SelectableUIManager._OnSelectionChanged += OnSelectionChanged;
			// Collected once in Awake, so GUI components added later are not updated; subclasses
			// such as the extended GUI are included.
			_MissionGui.AddRange(gameObject.GetComponents<BuildingScreenHeadquartersMissionGui>());
		}

		void OnSelectionChanged(ISelectableUI selectableUI)
		{
			_MissionGui.ForEach(g => g.SetData(GetCurrentMissionData()));

			if(_OnSelectedMissionIndicatorChanged != null)
			{
				_OnSelectedMissionIndicatorChanged(GetCurrentMissionIndicatorRoot());
			}
		}
		#endregion
	}
}
