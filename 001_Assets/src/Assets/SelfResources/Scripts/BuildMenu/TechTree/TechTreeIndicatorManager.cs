/*
 * Builds a scrollable list with one indicator per player level, from 1 to the maximum level, and
 * attaches unlock items to each indicator. The items are hard currency rewards, buildings,
 * emplacements and inspector-set items. BuildTechTree first resolves the parent transform and
 * scroll rect by ID and clears any old indicators. It then creates the level indicators, which
 * must come first because every later step indexes _LevelIndicators by level minus one. Finally it
 * refreshes the graphics and scrolls to the player's level. _IsBuiltForLevel records the player
 * level at the last refresh so IsUpdated can tell whether a refresh is due.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our.UI
{
	/// <summary>
	/// Manages the tech tree. Should be placed in the scene, not in gui.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class TechTreeIndicatorManager : MonoBehaviour
	{
		#region CONSTANTS
		
		private const string TAG =	"TechTreeIndicatorManager: ";
		
		/// <summary>
		/// Stored in _IsBuiltForLevel by ClearTechTree so that IsUpdated does not report a match
		/// for any level from 1 upward until UpdateLevelGraphic runs again.
		/// </summary>
		private const int _InvalidLevel = -1;
		#endregion //CONSTANTS
		
		#region PRIVATE_PROPERTIES
		
		private Transform _LevelIndicatorParent;
		
		private UnityEngine.UI.ScrollRect _IndicatorsScrollRect;
		
		private NewRequiredComponentsWithID _NewComponentsWithID;
		
		#endregion //PRIVATE_PROPERTIES
		
		#region PROPERTIES
		
		[SerializeField]
		private TechTreeLevelIndicator _LevelIndicatorPrefab;
		
		[SerializeField]
		private TechTreeHardCurrencyItem _HardCurrencyItemPrefab;
		
		[SerializeField]
		private TechTreeBuildingItem _BuildingItemPrefab;
		
		[SerializeField]
		private TechTreeEmplacementItem _EmplacementItemPrefab;
		
		[SerializeField]
		private TechTreeGenericItem _GenericItemPrefab;
		
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				
				return _NewComponentsWithID;
			}
		}
		
		#endregion //PROPERTIES
		
		#region SERIALIZED_PROPERTIES
		
		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		protected string _LevelIndicatorParentComponentID = "level_indicator_parent";
		
		[SerializeField]
		[RequiredComponentID(typeof(UnityEngine.UI.ScrollRect), true)]
		protected string _IndicatorsScrollRectComponentID = "indicators_scroll_rect";
		
		[SerializeField]
		private List<TechTreeGenericItem.ItemData> _HardSetItems = new List<TechTreeGenericItem.ItemData>();
		
		/// <summary>
		/// Serialized but hidden so indicators built from the editor context menu stay tracked in
		/// the list and can still be removed later by ClearTechTree.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private List<TechTreeLevelIndicator> _LevelIndicators = new List<TechTreeLevelIndicator>();
		
		#endregion //SERIALIZED_PROPERTIES
		
		#region PRIVATE_INSTANCE_METHODS
		
		/// <summary>
		/// Called from Awake and again at the start of BuildTechTree, so the references are set
		/// when building is triggered from the context menu outside play mode.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			_LevelIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_LevelIndicatorParentComponentID);
			
			_IndicatorsScrollRect = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.ScrollRect>(_IndicatorsScrollRectComponentID);
		}
		#endregion //PRIVATE_INSTANCE_METHODS
		
		#region PUBLIC_INSTANCE_METHODS
		
		[ContextMenu("Build Tech Tree")]
		public void BuildTechTree()
		{
			UpdateComponentsWithID();
			
			// Clearing before building prevents duplicate indicators and keeps list index N-1
			// matching level N.
			ClearTechTree();
			
			BuildTechTree_BuildLevelIndicators();
			
			BuildTechTree_BuildBuildingIndicators();
			
			BuildTechTree_BuildEmplacementIndicators();
			
			BuildTechTree_BuildHardSetItems();
			
			UpdateLevelGraphic();
		}
		
		/// <summary>
		/// Instatiates a new LevelIndicator for each Level. 
		/// </summary>
		private void BuildTechTree_BuildLevelIndicators()
		{
			GameData gamaData = GameData.Get();
			
			PlayerDataHandler playerDataHandler = gamaData.PlayerDataHandler;
		
			const int firstLevel = 1;
			
			int lastLevel = playerDataHandler.MaxLevel;
			
			// The indicator for level N lands at list index N-1, so a MaxLevel of 20 fills indices
			// 0 to 19; the building, emplacement and hard-set steps rely on this mapping.
			for (int currentLevel = firstLevel; currentLevel <= lastLevel; currentLevel++)
			{
				//instantiate new LevelIndicator
				var miPrefab = OurPrefabUtils.Instatiate(_LevelIndicatorPrefab.gameObject) as GameObject; 
				var levelIndicator = miPrefab.GetComponent<TechTreeLevelIndicator>();
				_LevelIndicators.Add(levelIndicator);
				// Appends the level as two digits, so the level 3 indicator gets a name ending in
				// _03.
				levelIndicator.gameObject.name = "{0}_{1:00}".Format_(_LevelIndicatorPrefab.name , currentLevel);
				
				//set parent
				levelIndicator.transform.SetParent(_LevelIndicatorParent, false);
				
				//Move to the bottom
				levelIndicator.transform.SetAsLastSibling();
				
				//initialize for next elements
				levelIndicator.Initialize(currentLevel);
				
				//add hard currency for this level if needed
				int hardCurrencyReward ;
				{
					PlayerDataHandler.LevelData levelData = playerDataHandler.GetLevelData(currentLevel);
					
					hardCurrencyReward = levelData._LevelUpReward._HardCurrency;
				}
				
				// Levels without a positive currency reward get no currency item.
				if(hardCurrencyReward > 0)
				{
					levelIndicator.AddItem(_HardCurrencyItemPrefab, hardCurrencyReward);
				}
			}
		}
		
		/// <summary>
		/// BuildIndicator is expected to be called after: BuildTechTree_BuildLevelIndicators()
		/// </summary>
		private void BuildTechTree_BuildBuildingIndicators()
		{
			GameData gamaData = GameData.Get();
			
			PlayerDataHandler playerDataHandler = gamaData.PlayerDataHandler;
			
			int lastLevel = playerDataHandler.MaxLevel;
			
			for(int i = 0; i < gamaData.GetBuildingDataHandlersCount(); i++)
			{
				BuildingDataHandlerBase buildingDataHandler = gamaData.GetBuildingDataHandler(i);
				
				// A required level below 1, such as 0, is raised to 1 so the index below is never
				// negative; buildings that require more than MaxLevel are skipped.
				int firstBuildingLevel = Mathf.Max(1,buildingDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel);
				
				if(firstBuildingLevel <= lastLevel)
				{
					TechTreeLevelIndicator levelIndicatorLocal = _LevelIndicators[firstBuildingLevel - 1];
					levelIndicatorLocal.AddItem(_BuildingItemPrefab, buildingDataHandler);
				}
			}
		}
		
		private void BuildTechTree_BuildEmplacementIndicators()
		{
			GameData gameData = GameData.Get();
			
			PlayerDataHandler playerDataHandler = gameData.PlayerDataHandler;
			
			const int firstLevel = 1;
			
			int lastLevel = playerDataHandler.MaxLevel;
			
			WorkshopBuildingDataHandler workshopBuildingDataHandler = gameData.WorkshopBuildingDataHandler;
			
			const int firstWorkshopBuildingLevel = 1;
			
			int lastWorkshopBuildingLevel = workshopBuildingDataHandler.MaxBuildingLevel;
			
			List<EmplacementDataHandlerBase> emplacementList = workshopBuildingDataHandler.EmplacementList;
			for (int i = 0; i < emplacementList.Count; i++) 
			{
				EmplacementDataHandlerBase emplacementDataHandler = emplacementList[i];
				
				// The required workshop level is likewise raised to at least 1, and emplacements
				// needing a workshop level above its maximum are skipped.
				int firstWorkshopBuildingLevelValid = 
					Mathf.Max(firstWorkshopBuildingLevel, emplacementDataHandler.GetFirstLevelEmplacementData()._RequiredWorkshopBuildingLevel);
				
				if(firstWorkshopBuildingLevelValid <= lastWorkshopBuildingLevel)
				{
					// The row is chosen by the commander level that the workshop itself requires
					// at that level. For example, if an emplacement needs workshop level 3 and
					// that workshop level requires commander level 7, the item goes to index 6.
					int emplacementFirstLevel = 
						Mathf.Max(firstLevel, workshopBuildingDataHandler.GetBuildingLevelData(firstWorkshopBuildingLevelValid)._RequiredCommanderLevel);
						//Per design, FirstLevel is the max of required commander level and required workshop levels 
					
					if(emplacementFirstLevel <= lastLevel)
					{				
						TechTreeLevelIndicator tempTierIndicator = _LevelIndicators[emplacementFirstLevel - 1];
						
						tempTierIndicator.AddItem(_EmplacementItemPrefab, emplacementDataHandler);
					}
				}
			}
		}
		
		private void BuildTechTree_BuildHardSetItems()
		{
			GameData gameData = GameData.Get();
			
			PlayerDataHandler playerDataHandler = gameData.PlayerDataHandler;
			
			const int firstLevel = 1;
			
			int lastLevel = playerDataHandler.MaxLevel;
			
			for(int i = 0; i < _HardSetItems.Count; i ++)
			{
				TechTreeGenericItem.ItemData hardSetItem = _HardSetItems[i];
				
				// Unlike the other steps, out-of-range levels are clamped instead of skipped:
				// level 0 goes to index 0, and level 99 with MaxLevel 20 goes to index 19.
				int levelIndex = Mathf.Clamp(hardSetItem._Level, firstLevel, lastLevel) - firstLevel;
				
				TechTreeLevelIndicator tempTierIndicator = _LevelIndicators[levelIndex];
				
				tempTierIndicator.AddItem(_GenericItemPrefab, hardSetItem);
			}		
		}
		
		[ContextMenu("Clear Tech Tree")]
		public void ClearTechTree()
		{		
			// Removes entries whose objects were already destroyed (Unity reports them as null)
			// before their gameObjects are accessed.
			_LevelIndicators.RemoveAll(i => i == null);
			
			// Destroy is deferred and meant for play mode, while edit-mode calls from the context
			// menu need DestroyImmediate.
			if(UnityEngine.Application.isPlaying)
			{
				_LevelIndicators.ForEach(i => Destroy(i.gameObject));
			}
			else
			{
				_LevelIndicators.ForEach(i => DestroyImmediate(i.gameObject));
			}
			
			_LevelIndicators.Clear();
			
			_IsBuiltForLevel = _InvalidLevel;
		}
		
		/// <summary>
		/// Updates the level up buttons on all building tree elements according to current level.
		/// </summary>
		public void UpdateLevelGraphic()
		{
			const int firstLevel = 1;
			
			//Update Level Indicators Graphics
			for(int i = 0;i<_LevelIndicators.Count;i++)
			{
				// Converts the list index back to its level, so index 0 is level 1.
				int level = i + firstLevel;
				_LevelIndicators[i].UpdateLevelGraphic(level);
			}
			
			FocusOnCurrentLevel();
			
			// Recorded after the refresh so IsUpdated returns true until the player's level
			// changes.
			_IsBuiltForLevel = GameData.Get().PlayerDataHandler.Level;
		}
		
		private int _IsBuiltForLevel = _InvalidLevel;
		
		public bool IsUpdated()
		{
			// Returns false after ClearTechTree, and after any level change since the last
			// UpdateLevelGraphic.
			return  _IsBuiltForLevel == GameData.Get().PlayerDataHandler.Level;
		}
		
		public void FocusOnCurrentLevel()
		{
			const int firstLevel = 1;
			
			PlayerDataHandler playerDataHandler = GameData.Get().PlayerDataHandler;
			
			int lastLevel  = playerDataHandler.MaxLevel;
			
			int playerLevel =  playerDataHandler.Level;
			
			float indicatorsTotalHeight = _LevelIndicatorParent.GetRectTransform().rect.height;
			
			float parentVisibleHeight = _IndicatorsScrollRect.transform.GetRectTransform().rect.height;
			
			// Assumes all indicators share one height, found by dividing the parent's height by
			// the number of levels.
			float indicatorHeight=  indicatorsTotalHeight / (lastLevel - firstLevel + 1);
			
			float projectionHeight = indicatorHeight*(playerLevel- firstLevel) ;
			
			// A vertical normalized position of 1 is the top of the list. For example, with total
			// height 2000, visible height 500 and 20 levels, each row is 100; player level 6 gives
			// 500, and 1 - 500/1500 = 0.667. The clamp keeps the result within 0 to 1 for levels
			// near the end.
			float normalHeight = Mathf.Clamp01(1 - projectionHeight / (indicatorsTotalHeight - parentVisibleHeight));
			
			// Cancels any ongoing scroll velocity so inertia does not move the list away from the
			// position set next.
			_IndicatorsScrollRect.StopMovement();
			
			_IndicatorsScrollRect.verticalNormalizedPosition = normalHeight;
		}
		#endregion //PUBLIC_INSTANCE_METHODS
		
		#region MONOBEHAVIOUR
		
		protected void Awake()
		{			
			UpdateComponentsWithID();
		}
		
		#endregion //MONOBEHAVIOUR
	}
}
