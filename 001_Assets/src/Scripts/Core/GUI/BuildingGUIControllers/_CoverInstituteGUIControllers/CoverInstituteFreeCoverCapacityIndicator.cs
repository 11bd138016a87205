/*
 * Shows or hides a free cover capacity marker on the cover institute UI, and opens the cover
 * building screen when clicked. Start resolves the marker Transform by its component ID,
 * subscribes to the main cover building's level and cover-creation events and to each cover data
 * handler's created-count and building-level events, then sets the first state. OnDestroy removes
 * the same subscriptions. Every event just recomputes visibility from current GameData: the marker
 * is active only while the main building is built and its cover capacity is not filled.
 */
using UnityEngine;

namespace Our
{
	public class CoverInstituteFreeCoverCapacityIndicator : MonoBehaviour
	{
		private const string TAG = "CoverInstituteFreeCoverCapacityIndicator: ";

		//================================
		// Exported properties

		[RequiredComponentID(typeof(Transform), true)] [SerializeField] private string _FreeCoverCapacityIndicatorParentComponentID = "free_cover_capacity_indicator";

		//================================
		// Member variables

		private Transform _FreeCoverCapacityIndicatorParent;

		private NewRequiredComponentsWithID _NewComponentsWithID;
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null)
				{
					// Created on first access, so the component is found or added only when an ID
					// lookup is needed.
					_NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}

				return _NewComponentsWithID;
			}
		}

		//================================

		private void UpdateComponentsWithID()
		{
			_FreeCoverCapacityIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_FreeCoverCapacityIndicatorParentComponentID);
		}

		//================================

		public void OnClickedOnIndicator()
		{
			UI.BuildingScreenCover.Get().OpenScreen();
		}

		//================================
		// Calls

		protected void Start()
		{
			// Must run before UpdateIndicator, which dereferences the resolved marker Transform.
			UpdateComponentsWithID();

			CoverInstituteBuildingDataHandler mainCoverBuildingHandler = GameData.Get().CoverBuildingDataHandler;
			mainCoverBuildingHandler._OnBuildingLevelChanged += OnCoverBuildingLevelChanged;
			mainCoverBuildingHandler._OnStartedCreatingCover += OnStartedCreatingCover;

			// Each entry in CoverDataHandlerList also has its own building handler, whose level
			// changes feed the same recompute.
			for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; ++i)
			{
				CoverDataHandlerBase coverDataHandler = CoverDataHandlerHelper.CoverDataHandlerList[i];
				coverDataHandler._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;
				coverDataHandler.CoverBuildingHandler._OnBuildingLevelChanged += OnCoverBuildingLevelChanged;
			}

			UpdateIndicator();
		}

		protected void OnDestroy()
		{
			// Unsubscribing mirrors Start handler for handler, so the data handlers stop calling
			// into this destroyed component.
			CoverInstituteBuildingDataHandler mainCoverBuildingHandler = GameData.Get().CoverBuildingDataHandler;
			mainCoverBuildingHandler._OnBuildingLevelChanged -= OnCoverBuildingLevelChanged;
			mainCoverBuildingHandler._OnStartedCreatingCover -= OnStartedCreatingCover;

			for (int i = 0; i < CoverDataHandlerHelper.CoverDataHandlerList.Length; ++i)
			{
				CoverDataHandlerBase coverDataHandler = CoverDataHandlerHelper.CoverDataHandlerList[i];
				coverDataHandler._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;
				coverDataHandler.CoverBuildingHandler._OnBuildingLevelChanged -= OnCoverBuildingLevelChanged;
			}
		}

		//================================

		private void UpdateIndicator()
		{
			CoverInstituteBuildingDataHandler mainCoverBuildingHandler = GameData.Get().CoverBuildingDataHandler;
			// Both conditions come from the main cover building handler only; the per-handler
			// events just trigger the recompute.
			bool isIndicatorActive = mainCoverBuildingHandler.IsBuildingBuilt
				&& !mainCoverBuildingHandler.IsCoverCapacityFilled();

			_FreeCoverCapacityIndicatorParent.gameObject.SetActive(isIndicatorActive);
		}

		//================================
		// Events

		private void OnStartedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
		{
			// The event arguments are ignored; all three handlers recompute from current data.
			UpdateIndicator();
		}

		private void OnCreatedCoversCountChanged(CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount)
		{
			UpdateIndicator();
		}

		private void OnCoverBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			UpdateIndicator();
		}
	}
}
