/*
 * Shows or hides a collect indicator over the scrapyard and passes collect requests to the
 * scrapyard data handler. Awake resolves three Transforms by ID through
 * NewRequiredComponentsWithID, fetches the handler from GameData and sets the initial visibility.
 * Update shows the indicator only while the building is built and has resources to collect, and
 * then shows the coin and resource icons only for amounts above zero. Both click handlers collect,
 * passing the icon parents indexed by currency type.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Our
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ScrapyardCollectGeneratedResourcesIndicator : MonoBehaviour
	{
		private const string TAG = "ScrapyardCollectGeneratedResourcesIndicator: ";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		private string _CollectResourcesIndicatorParentComponentID = "collect_resources_indicator_parent";
		private Transform _CollectResourcesIndicatorParent;
			
		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		private string _CoinsIndicatorParentComponentID = "coins_indicator_parent";
		private Transform _CoinsIndicatorParent;

		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		private string _ResourcesIndicatorParentComponentID = "resources_indicator_parent";
		private Transform _ResourcesIndicatorParent;

		
		private NewRequiredComponentsWithID _NewComponentsWithID;
		/// <summary>
		/// Fetched or added on first access, so the lookups made from Awake always have the
		/// component.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}

				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID()
		{
			_CollectResourcesIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_CollectResourcesIndicatorParentComponentID);
			_CoinsIndicatorParent			 = NewComponentsWithID.GetRegisteredComponent<Transform>(_CoinsIndicatorParentComponentID);
			_ResourcesIndicatorParent		 = NewComponentsWithID.GetRegisteredComponent<Transform>(_ResourcesIndicatorParentComponentID);
		}

		public void OnCollectResourcesButtonClicked()
		{
			CollectResources();
		}

		public void OnScrapyardBuildingClicked()
		{
			CollectResources();
		}

		private void CollectResources()
		{
			// Clicking an unbuilt scrapyard does nothing.
			if(_ScrapyardBuildingDataHandler.IsBuildingBuilt)
			{
				List<Transform> currencyIndicatorParents = new List<Transform>();
				// The list is sized to the currency count and filled by SoftCurrencyType index,
				// matching the order the handler receives.
				currencyIndicatorParents.SetSize(SoftCurrency.Count);
				currencyIndicatorParents[(int)SoftCurrencyType.Coins] = _CoinsIndicatorParent;
				currencyIndicatorParents[(int)SoftCurrencyType.Resources] = _ResourcesIndicatorParent;
			
				_ScrapyardBuildingDataHandler.CollectGeneratedResources(currencyIndicatorParents);
			}
		}

		protected void Awake ()
		{
			// Component IDs must be resolved before the indicator's visibility is set below.
			UpdateComponentsWithID();

			_ScrapyardBuildingDataHandler = GameData.Get().ScrapyardDataHandler;

			_Displayed = _ScrapyardBuildingDataHandler.IsBuildingBuilt && _ScrapyardBuildingDataHandler.CanCollectGeneratedResources();
			_CollectResourcesIndicatorParent.gameObject.SetActive(_Displayed);
		}

		protected void Update ()
		{
			bool shouldDisplay = _ScrapyardBuildingDataHandler.IsBuildingBuilt && _ScrapyardBuildingDataHandler.CanCollectGeneratedResources();

			// SetActive on the indicator runs only when the wanted state changes, not every frame.
			if(_Displayed != shouldDisplay)
			{
				_Displayed = shouldDisplay;
				_CollectResourcesIndicatorParent.gameObject.SetActive(_Displayed);
			}

			// While the indicator is shown, icon visibility is recomputed every frame from the
			// amounts generated so far.
			if(_Displayed)
			{
				SoftCurrency generatedResources = _ScrapyardBuildingDataHandler.CalcCurrentlyGeneratedResources();
				_CoinsIndicatorParent.gameObject.SetActive(generatedResources._Coins > 0);
				_ResourcesIndicatorParent.gameObject.SetActive(generatedResources._Resources > 0);
			}
		}

		private ScrapyardBuildingDataHandler _ScrapyardBuildingDataHandler;

		/// <summary>
		/// The visibility last applied, which Update compares against.
		/// </summary>
		private bool _Displayed;
	}
}
