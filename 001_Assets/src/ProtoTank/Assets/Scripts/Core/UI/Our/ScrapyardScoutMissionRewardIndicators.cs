/*
 * Shows a scout mission's rewards as icon-and-value indicators under a parent transform. The
 * indicators come from two recyclable pools: one for plain rewards and one for random rewards that
 * can play a reveal animation. DisplayRewards first disables every pooled indicator, then takes
 * one per displayable reward in order, so the parent's children line up with the reward list.
 * PrepareActionToAnimateCollectingRewards reads those children in the same order and returns a
 * deferred action that animates the values through GainedCurrencyAnimScreen and then disables the
 * indicators. Each random indicator reports when it finishes revealing, and the public callback
 * fires once none is still revealing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI
{
	////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Creates icon prefabs and sets their icons and numeric values on mission reward indicators panel
	/// </summary>
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
	public class ScrapyardScoutMissionRewardIndicators : MonoBehaviour
	{
		#region delegates

		public delegate void OnFinishedRevealingRandomIndicatorsDelegate();			///< called when all random reward indicators are revealed replacing its icons

		#endregion // delegates


		/// <summary>
		/// Value to apply to user after collecting mission rewards
		/// </summary>
		public struct RewardValueInfo
		{
			public Transform _Indicator;							///< indicator to calculate screen position
			public ScrapyardBuildingDataHandler.ScoutMissionRewardType _Type;		///< type of reward to apply value to
			public int _Value;										///< value to apply
		}


		private const string TAG = "ScrapyardScoutMissionRewardIndicators: ";

		[RequiredComponentID( typeof( Transform ), isOptional: true )]
		[SerializeField]
		protected string _RewardIndicatorsParentComponentID = "mission_reward_indicators_parent";	///< object which is parent of reward indicators

		private Transform _RewardIndicatorsParent;											///< object which is parent of reward indicators
		private NewRequiredComponentsWithID _NewComponentsWithID;
		
		public OnFinishedRevealingRandomIndicatorsDelegate	_OnFinishedRevealingRandomIndicators;			///< called when all random reward indicators are revealed replacing its icons
        
        [SerializeField]
		private ScrapyardScoutMissionRewardIndicator _RewardIndicatorPrefab;			///< instatiated prefabs of indicators
		
        [SerializeField]
		[Tooltip( "Specialized reward indicator for random rewards allowing an animation when mission is finished. If this field is left unassigned, standard reward indicator will be used." )]
		private ScrapyardScoutMissionRandomRewardIndicator _RandomRewardIndicatorPrefab;			///< instatiated prefabs of random indicators
        
		/// <summary>
		/// The pools are serialized but hidden so that indicators created by the editor preview
		/// persist; a disabled entry is free for reuse.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		private List<ScrapyardScoutMissionRewardIndicator> _RewardIndicators = new List<ScrapyardScoutMissionRewardIndicator>();			///< indicators for found rewards

		[SerializeField]
		[HideInInspector]
		private List<ScrapyardScoutMissionRandomRewardIndicator> _RandomRewardIndicators = new List<ScrapyardScoutMissionRandomRewardIndicator>();		///< indicators for found random rewards

		/// <summary>
		/// When true, an ongoing mission whose rewards are collectable but not yet revealed shows
		/// them revealed, animating the random slots.
		/// </summary>
		[SerializeField]
		private bool _CanRevealRewards = false;							///< Can replacing icons and values for random rewards?

		private ScrapyardMissionRewardIconsConfig _RewardIconsConfig;	///<  icon config


		#region properties

		/// <summary>
		/// Looked up on first use and cached, and added to the GameObject if absent.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID	///< storage of components with assigned id for automatic inspector fields assignment
		{ 
			get 
			{ 
				if ( _NewComponentsWithID == null )
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent< NewRequiredComponentsWithID >();
				}

				return _NewComponentsWithID;
			} 
		}


        private void UpdateComponentsWithID()
        {
			_RewardIndicatorsParent = NewComponentsWithID.GetRegisteredComponent< Transform >( _RewardIndicatorsParentComponentID );
        }


		/// <summary>
		/// Searched on this object or its parents until found, then cached; the reward icons come
		/// from it.
		/// </summary>
		private ScrapyardMissionRewardIconsConfig RewardIconsConfig		///< parent with reward icon config
		{ 
			get 
			{ 
				if ( _RewardIconsConfig == null )
				{
					_RewardIconsConfig = gameObject.GetComponentInParent< ScrapyardMissionRewardIconsConfig >();
				}

				return _RewardIconsConfig;
			} 
		}

		
		private ScrapyardBuildingDataHandler ScrapyardBuildingDataHandler	///< This scrapyard data handler
		{ 
			get { return GameData.Get().ScrapyardDataHandler; } 
		}


		#endregion // properties


		#region methods

		/// <summary>
		/// Display information about how much rewards ScrapyardBuildingDataHandler.ScoutMissionData contains
		/// </summary>
		/// <param name="missionData"> The mission.</param>
		public void DisplayRewards( ScrapyardScoutMissionDataGui.MissionData missionData )
		{
            ScrapyardBuildingDataHandler.ScoutMissionData thisScoutMissionData = missionData._MissionData;

			ResetRewardIndicators();

			ScrapyardBuildingDataHandler.ScoutMissionRewardType[] rewards = thisScoutMissionData.GetRewards();

			ScrapyardBuildingDataHandler.ScoutMissionRewardType[] revealedRewards = null;

            // Counts only rewards that received an indicator, so skipped ones leave no gap in the
            // sibling indexes.
            int indicatorsCounter = 0;

			// With no ongoing mission the flags below stay false, so random rewards show as random
			// indicators and values come from the mission plan.
			bool isMissionOngoing = missionData._OngoingMissionIndex.IsValidIndex();

			bool canCollectRewardsFromMission = isMissionOngoing && ScrapyardBuildingDataHandler.CanCollectRewardsFromMission( missionData._OngoingMissionIndex );
            
			bool areOngoingMissionRewardsRevealed = isMissionOngoing && ScrapyardBuildingDataHandler.AreOngoingMissionRewardsRevealed( missionData._OngoingMissionIndex );

			bool isRevealingMissionRewards = false;

			// Revealed types are fetched only for a collectable mission that is already revealed
			// or may be revealed now; in the second case isRevealingMissionRewards triggers the
			// animation below. A collectable, unrevealed mission with revealing disabled keeps
			// showing random slots.
			if ( canCollectRewardsFromMission )
			{
				bool canRevealOngoingMissionRewards = !areOngoingMissionRewardsRevealed && _CanRevealRewards;

				if ( areOngoingMissionRewardsRevealed || canRevealOngoingMissionRewards )
				{
					isRevealingMissionRewards = canRevealOngoingMissionRewards;
					revealedRewards = ScrapyardBuildingDataHandler.GetOngoingMissionRevealedRewardTypes( missionData._OngoingMissionIndex );
				}
			}

			for ( int i = 0; i < rewards.Length; ++ i )
			{
				ScrapyardBuildingDataHandler.ScoutMissionRewardType reward = rewards[ i ];

				// E.g. a Random slot on an already revealed mission becomes a plain indicator
				// showing its revealed type, while during a reveal it uses the random pool so that
				// Reveal can animate it.
				bool isRandom = reward == ScrapyardBuildingDataHandler.ScoutMissionRewardType.Random && ( isRevealingMissionRewards || !areOngoingMissionRewardsRevealed );			// spawning random indicator if `isRevealingMissionRewards`, so we can later use RevealAnimation

				// The revealed array is read with the same index as rewards, so both must share
				// order and length.
				if ( revealedRewards != null )
				{
					reward = revealedRewards[ i ];
				}
				
				ScrapyardScoutMissionRewardIndicator indicator = GetRewardIndicator( indicatorsCounter, isRandom, reward );

				if ( indicator != null )
				{
					++ indicatorsCounter;

					string rewardValueString;
					
					// A slot whose type is still Random shows empty text instead of a computed
					// value.
					if ( reward == ScrapyardBuildingDataHandler.ScoutMissionRewardType.Random )
					{
						rewardValueString = string.Empty;
					}
					else
					{ 
						// Ongoing missions are valued from their running state, planned ones from
						// the mission data.
						int rewardValue = missionData._OngoingMissionIndex.IsValidIndex() ?
							ScrapyardBuildingDataHandler.CalcScoutMissionRewardValueForOngoingMission( reward, missionData._OngoingMissionIndex ) :
							ScrapyardBuildingDataHandler.CalcScoutMissionRewardValue( reward, thisScoutMissionData );

						rewardValueString = rewardValue.ToString();
					}

					indicator.SetValue( rewardValueString );
					
					if ( isRandom )
					{
						// The prefab check mirrors GetRewardIndicator, which takes from the random
						// pool only when that prefab exists, so the cast yields a random indicator
						// here.
						if ( isRevealingMissionRewards && _RandomRewardIndicatorPrefab != null )		// if type is random and revealing rewards is possible, use animation for this indicator
						{
                            ScrapyardScoutMissionRandomRewardIndicator randomIndicator = indicator as ScrapyardScoutMissionRandomRewardIndicator;

							randomIndicator.Reveal();
						}
					}
                }
            }
		}
		

		/// <summary>
		/// Prepares action to present reward values being flying to target screen coordinates using appropriate GainedCurrencyAnimScreen method.
		/// </summary>
		/// <param name="missionData"> The mission.</param>
		public System.Action PrepareActionToAnimateCollectingRewards( ScrapyardScoutMissionDataGui.MissionData missionData )
		{
			// Values are computed and clamped now and captured in the returned closure, so
			// invoking it later animates these amounts.
			List< RewardValueInfo > rewardValues = new List< RewardValueInfo >();

			var revealedRewardTypes = ScrapyardBuildingDataHandler.GetOngoingMissionRevealedRewardTypes( missionData._OngoingMissionIndex );
			int indicatorDisplayIndex = 0;

			for ( int i = 0; i < revealedRewardTypes.Length; ++ i )
			{
				ScrapyardBuildingDataHandler.ScoutMissionRewardType rewardType = revealedRewardTypes[ i ];

				// None slots get no indicator in DisplayRewards, so skipping them here keeps
				// indicatorDisplayIndex aligned with the parent's child order.
				if ( rewardType != ScrapyardBuildingDataHandler.ScoutMissionRewardType.None )
				{	
					ScrapyardScoutMissionRewardIndicator indicator = _RewardIndicatorsParent.GetChild( indicatorDisplayIndex ++ ).GetComponent< ScrapyardScoutMissionRewardIndicator >();

					RewardValueInfo rewardValueInfo;

					rewardValueInfo._Indicator = indicator.ImageTransform;
					rewardValueInfo._Type = rewardType;
					rewardValueInfo._Value = ScrapyardBuildingDataHandler.CalcScoutMissionRewardValueForOngoingMission( rewardType, missionData._OngoingMissionIndex );

					// Coins and scrap are limited by the player data handler before animating;
					// diamonds and other types keep their computed value.
					switch ( rewardType )
					{
						case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Coins:
						{
							rewardValueInfo._Value = GameData.Get().PlayerDataHandler.ClampCoinsToAdd( rewardValueInfo._Value );
							break;
						}
						case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Scrap:
						{
							rewardValueInfo._Value = GameData.Get().PlayerDataHandler.ClampScrapsToAdd( rewardValueInfo._Value );
							break;
						}
					}
					rewardValues.Add( rewardValueInfo );
				}
			}

			System.Action animateCollectingRewards = ()=>
				AnimateCollectingRewards( rewardValues );

			return animateCollectingRewards;
		}


		public bool IsRevealingRandomIndicator()
		{
			// Destroyed and inactive pool entries are ignored, so only indicators currently shown
			// can make this true.
			return _RandomRewardIndicators.Find( i => i != null && i.gameObject.activeSelf && i.IsRevealing ) != null;
		}


		/// <summary>
		/// Animates the flying of reward values from their screen position to currency target point
		/// </summary>
		/// <param name="valuesList"> List of reward values and target indicators positions.</param>
		private void AnimateCollectingRewards( List< RewardValueInfo > valuesList )
		{
			for ( int i = 0; i < valuesList.Count; ++ i )
			{
				int rewardValue = valuesList[ i ]._Value;

				// Zero values, for example after clamping, produce no animation.
				if ( rewardValue > 0 )
				{
					Transform transformToCopyPositionFrom = valuesList[ i ]._Indicator;

					// Types without a case here, such as Random or None, are not animated.
					switch ( valuesList[ i ]._Type )
					{
						case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Coins:
						{
							GainedCurrencyAnimScreen.Get().AnimateSoftCurrency( SoftCurrencyType.Coins, rewardValue, transformToCopyPositionFrom );
							break;
						}
						case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Scrap:
						{
							GainedCurrencyAnimScreen.Get().AnimateSoftCurrency( SoftCurrencyType.Resources, rewardValue, transformToCopyPositionFrom );
							break;
						}
						case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Diamonds:
						{
							GainedCurrencyAnimScreen.Get().AnimateHardCurrency( rewardValue, transformToCopyPositionFrom );
							break;
						}
					}
				}
			}

			// Disabling afterwards returns every indicator to the pools for the next
			// DisplayRewards.
			ResetRewardIndicators();
		}


        #region MonoBehaviour

        /// <summary>
        /// Resolves the parent transform used for every indicator placement.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();
        }

		#endregion // MonoBehaviour


		#region inner workings

		/// <summary>
		/// Editor preview: lays out one indicator per reward type that has an icon, using the
		/// random pool for Random. Outside play mode it first looks up the parent itself, and it
		/// does nothing without the icon config, parent and plain prefab.
		/// </summary>
		[ContextMenu("Update Reward Indicators")]
		private void UpdateRewardIndicators()
        {
			if ( !Application.isPlaying )
			{
				UpdateComponentsWithID();
			}

			if ( RewardIconsConfig != null && _RewardIndicatorsParent != null && _RewardIndicatorPrefab != null )
			{
				ResetRewardIndicators();

				var rewardValues = System.Enum.GetValues( typeof( ScrapyardBuildingDataHandler.ScoutMissionRewardType ) );

				int counter = 0;
                foreach ( ScrapyardBuildingDataHandler.ScoutMissionRewardType rewardType in rewardValues )
				{
					ScrapyardScoutMissionRewardIndicator indicator = GetRewardIndicator( counter,
							useRandomIndicator: rewardType == ScrapyardBuildingDataHandler.ScoutMissionRewardType.Random,
							rewardType: rewardType );

					if ( indicator != null )
					{
						counter ++;
					}
				}
			}
		}


		private void ResetRewardIndicators()
		{
			// Destroyed objects compare equal to null in Unity and are dropped before Disable is
			// called on the rest.
			_RewardIndicators.RemoveAll( i => i == null );
			_RandomRewardIndicators.RemoveAll( i => i == null );

			_RewardIndicators		.ForEach( i => i.Disable() );
			_RandomRewardIndicators	.ForEach( i => i.Disable() );
		}


		private ScrapyardScoutMissionRewardIndicator GetRewardIndicator( int index, bool useRandomIndicator, ScrapyardBuildingDataHandler.ScoutMissionRewardType rewardType )
		{
			// Returns null for None or for a type without an icon, and callers then leave that
			// slot out. The random pool is used only when requested and its prefab is assigned;
			// otherwise the plain pool is used.
			ScrapyardScoutMissionRewardIndicator rewardIndicator = null;

			if ( rewardType != ScrapyardBuildingDataHandler.ScoutMissionRewardType.None )
			{
				Sprite icon = RewardIconsConfig.GetIcon( rewardType );

				if ( icon != null )
				{
					bool isRandomRewardIndicator = useRandomIndicator && _RandomRewardIndicatorPrefab != null;
					
					if ( isRandomRewardIndicator )
					{
						// Takes the first disabled entry; a new one is created only when every
						// pooled indicator is in use.
						rewardIndicator = _RandomRewardIndicators.Find( i => !i.IsEnabled );

						if ( rewardIndicator == null )
						{
							GameObject indicatorGo = OurPrefabUtils.Instatiate( _RandomRewardIndicatorPrefab.gameObject ) as GameObject;

							ScrapyardScoutMissionRandomRewardIndicator indicator = indicatorGo.GetComponent< ScrapyardScoutMissionRandomRewardIndicator >();

							// The reveal callback is subscribed once, at creation, so reused
							// indicators are not subscribed again.
							indicator._OnFinishedRevealing += OnRandomRewardFinishedRevealing;

							_RandomRewardIndicators.Add( indicator );

							rewardIndicator = indicator;
						}
					}
					else
					{
						rewardIndicator = _RewardIndicators.Find( i => !i.IsEnabled );
						
						if ( rewardIndicator == null )
						{
							GameObject indicatorGo = OurPrefabUtils.Instatiate( _RewardIndicatorPrefab.gameObject ) as GameObject;

							rewardIndicator = indicatorGo.GetComponent< ScrapyardScoutMissionRewardIndicator >();

							_RewardIndicators.Add( rewardIndicator );
						}
					}

					
					rewardIndicator.transform.SetParent( _RewardIndicatorsParent, false );
					// Reused indicators are reparented and reordered every time, so the parent's
					// child order follows the index passed in.
					rewardIndicator.transform.SetSiblingIndex( index );

					rewardIndicator.SetIcon( icon );
				}
			}

			return rewardIndicator;
		}
		

		/// <summary>
		/// Called after each random indicator finished revealing, invokes _OnFinishedRevealingRandomIndicators after all random indicators finished
		/// </summary>
		private void OnRandomRewardFinishedRevealing()
		{
			// E.g. with three random indicators revealing, the first two finishing do nothing and
			// the third invokes the callback.
			if ( !IsRevealingRandomIndicator() )
			{
				if ( _OnFinishedRevealingRandomIndicators != null )
				{
					_OnFinishedRevealingRandomIndicators();
				}
			}
		}


		#endregion // inner workings

		#endregion // methods
	}
}
