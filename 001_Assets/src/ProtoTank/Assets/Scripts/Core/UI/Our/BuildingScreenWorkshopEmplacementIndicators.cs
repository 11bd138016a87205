/*
 * Keeps one selectable indicator per workshop emplacement under a parent transform and pads the
 * row with placeholder indicators up to a fixed slot count. It also feeds the selected emplacement
 * into the detail GUI components on the same object. Awake resolves the parent and subscribes to
 * the selection manager's change event. Start builds the indicators and clears the detail panels,
 * and showing the screen selects a default indicator. InstantiateIndicators also runs from the
 * editor context menu, so it reuses and trims existing serialized instances instead of rebuilding
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System;


namespace Our.UI
{
	[ RequireComponent( typeof( EmplacementPropertiesGuiData ) ) ]
    [ RequireComponent( typeof( NewRequiredComponentsWithID ) ) ]
	[ RequireComponent( typeof( EmplacementGuiData ) ) ]
    [ RequireComponent( typeof( SelectableUIManager ) ) ]
	public class BuildingScreenWorkshopEmplacementIndicators : ScreenComponentBase
    {
		private const string TAG = "BuildingScreenWorkshopEmplacementIndicators: ";

        [ SerializeField ]
		[ RequiredComponentID( typeof( Transform ), isOptional: true ) ]
		[ FormerlySerializedAs( "_ArsenalIndicatorParentComponentID" ) ]
		private string _EmplacementIndicatorParentComponentID = "emplacement_indicator_parent";

		private Transform _EmplacementIndicatorParent;

        [ SerializeField ]
		private EmplacementIndicator _IndicatorPrefab;
		
        [ SerializeField ]
		private GameObject _EmptyIndicatorPrefab;
		
		/// <summary>
		/// Total slots shown; placeholders fill whatever the emplacements leave, e.g. 15 slots with
		/// 4 emplacements gives 11 placeholders.
		/// </summary>
		[ SerializeField ]
		private int _IndicatorCount = 15;
        
		/// <summary>
		/// Serialized but hidden so that indicators created in the editor are kept and reused by
		/// index instead of duplicated.
		/// </summary>
		[ SerializeField ]
        [ HideInInspector ]
		private List< EmplacementIndicator > _Indicators = new List< EmplacementIndicator >();

		[ SerializeField ]
        [ HideInInspector ]
		private List< GameObject > _EmptyIndicators = new List< GameObject >();

		private SelectableUIManager _SelectableUIManager;
		private EmplacementGuiData _SelectedEmplacementGuiData;
		private EmplacementPropertiesGuiData _EmplacementPropertiesGuiData;

		private void UpdateComponentsWithID()
        {
			_EmplacementIndicatorParent = NewComponentsWithID.GetRegisteredComponent< Transform >( _EmplacementIndicatorParentComponentID );
        }

		/// <summary>
		/// Reuses indicator i for emplacement i and instantiates one only when the list is shorter,
		/// then destroys the surplus from the end. Destroy is used in play mode and
		/// DestroyImmediate in the editor, where deferred destruction is not allowed.
		/// </summary>
		[ ContextMenu("Instantiate Indicatoes") ]
		public void InstantiateIndicators()
		{
			// remove lost references
			_Indicators.RemoveAll( i => i == null );

			List< EmplacementDataHandlerBase > emplacementDataHandler = GameData.Get().WorkshopBuildingDataHandler.EmplacementList;

			// instantiate indicators
			for ( int i = 0; i < emplacementDataHandler.Count; ++ i )
			{
				EmplacementDataHandlerBase data = emplacementDataHandler[ i ];
				
				if ( i >= _Indicators.Count )
				{	
					GameObject indicatorGo = OurPrefabUtils.Instatiate( _IndicatorPrefab.gameObject ) as GameObject;
					
					EmplacementIndicator indicator = indicatorGo.GetComponent< EmplacementIndicator >();

					_Indicators.Add( indicator );
				}

				EmplacementIndicator indicatorTempl = _Indicators[ i ];
				
				indicatorTempl.transform.SetParent( _EmplacementIndicatorParent, false );
				// The sibling index follows the emplacement order, so the layout matches the data
				// list.
				indicatorTempl.transform.SetSiblingIndex( i );

				indicatorTempl.Initialize( data );

				// Indicators are registered for selection only in play mode; the editor path just
				// lays out the hierarchy.
				if ( Application.isPlaying )
				{
					_SelectableUIManager.RegisterSelectableUI( indicatorTempl );
				}
			}

			// destroy unused indicators
			while ( _Indicators.Count > emplacementDataHandler.Count )
			{
				if ( Application.isPlaying )
				{
					GameObject.Destroy( _Indicators.Last().gameObject );
				}
				else
				{
					GameObject.DestroyImmediate( _Indicators.Last().gameObject );
				}

				_Indicators.RemoveLast();
			}

			_Indicators.TrimExcess();


			// remove lost references
			_EmptyIndicators.RemoveAll( i => i == null );
			
			// Clamped at zero, so having more emplacements than slots simply means no
			// placeholders.
			int requiredEmptyIndicatorsCount = Mathf.Max( 0, _IndicatorCount - _Indicators.Count );

			// instantiate empty indicators
			if ( _EmptyIndicatorPrefab != null )
			{
				for ( int i = _EmptyIndicators.Count; i < requiredEmptyIndicatorsCount; ++ i )
				{	
					_EmptyIndicators.Add( OurPrefabUtils.Instatiate( _EmptyIndicatorPrefab ) as GameObject );
				}
			}

            // destroy unused indicators
			while ( _EmptyIndicators.Count > requiredEmptyIndicatorsCount )
			{
				if ( Application.isPlaying )
				{
					GameObject.Destroy( _EmptyIndicators.Last().gameObject );
				}
				else
				{
					GameObject.DestroyImmediate( _EmptyIndicators.Last().gameObject );
				}

				_EmptyIndicators.RemoveLast();
			}

			_EmptyIndicators.ForEach( indicator =>
			{
				indicator.transform.SetParent( _EmplacementIndicatorParent, false );
				// Placeholders always sit after the real indicators.
				indicator.transform.SetAsLastSibling();
			} );

			_EmptyIndicators.TrimExcess();
		}


		protected void Awake()
        {
			// The parent transform is resolved before base.Awake and before Start builds any
			// indicators.
			UpdateComponentsWithID();

			base.Awake();

			_SelectableUIManager = gameObject.GetOrAddComponent< SelectableUIManager >();

			_SelectedEmplacementGuiData = gameObject.GetComponent< EmplacementGuiData >();
			_EmplacementPropertiesGuiData = gameObject.GetComponent< EmplacementPropertiesGuiData >();

			_SelectableUIManager._OnSelectionChanged += OnSelectedEmplacementChanged;
		}

        protected void Start()
        {
			base.Start();

			InstantiateIndicators();
			
			// A null selection clears the detail panels and marks nothing as selected.
			OnSelectedEmplacementChanged( null );
        }

        protected override void OnScreenBecameVisible()
        {
			base.OnScreenBecameVisible();

			EmplacementIndicator defaultEmplacementIndicator = GetDefaultEmplacementIndicator();
            
            defaultEmplacementIndicator.Select();
        }


		private void OnSelectedEmplacementChanged( ISelectableUI selectableUI )
		{
			// Anything that is not an EmplacementIndicator, including null, is treated as no
			// selection.
			EmplacementIndicator emplacementIndicator = selectableUI as EmplacementIndicator;
			EmplacementDataHandlerBase emplacementData = emplacementIndicator == null ? null : emplacementIndicator.EmplacementDataHandler;

			_SelectedEmplacementGuiData.SetData( emplacementData );
			_SelectedEmplacementGuiData.SetSelected( emplacementData != null );

			_EmplacementPropertiesGuiData.SetData( emplacementData );
		}

		
		/// <summary>
		/// Prefers the first emplacement that is upgrading, otherwise the first indicator, and
		/// returns null when there are no indicators. E.g. if only the third emplacement is
		/// upgrading, the third indicator is chosen.
		/// </summary>
		private EmplacementIndicator GetDefaultEmplacementIndicator()
		{
			EmplacementIndicator emplacementIndicator = null;

			for ( int i = 0; emplacementIndicator == null && i < _Indicators.Count; ++ i )
            {
                if ( _Indicators[ i ].EmplacementDataHandler.IsUpgrading() )
                {
                    emplacementIndicator = _Indicators[ i ];
                }
            }

			if ( emplacementIndicator == null && _Indicators.Count > 0 )
			{
				emplacementIndicator = _Indicators[ 0 ];
			}

			return emplacementIndicator;
		}
    }
}	// Our
