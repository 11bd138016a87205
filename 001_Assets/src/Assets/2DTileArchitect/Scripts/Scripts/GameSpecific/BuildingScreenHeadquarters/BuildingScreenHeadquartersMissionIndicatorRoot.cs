/*
 * Ties one mission to its marker on the headquarters map. It registers with the enclosing mission
 * set and owns the child indicator that shows the mission, creating that indicator from the
 * headquarters prefab when none is assigned or found. Awake handles registration and makes sure
 * the indicator exists. Start, which Unity runs after every Awake, hands the indicator to the
 * headquarters screen's selected-mission tracker and initializes it. Selection and distance
 * queries are forwarded to that indicator.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI
{
public class BuildingScreenHeadquartersMissionIndicatorRoot : MonoBehaviour
{
	private const string TAG = "BuildingScreenHeadquartersMissionIndicatorRoot: ";


	#region Editor properties

	[SerializeField]
	[HideInInspector]
	[FormerlySerializedAs("_MissionData")]
	public MissionConfiguration _DeprecatedMissionData;


	[Tooltip("Reference to mission indicator prefab instance. If empty, if will be searched in this game object. If not found, it will be created automatically.")]
	[SerializeField]
	private BuildingScreenHeadquartersMissionIndicator _MissionIndicator;

	[SerializeField]
	[Tooltip("Reference to parent mission set. If empty, it will be searched in parents.")]
	private BuildingScreenHeadquartersMissionSet _MissionSetUI;


	[SerializeField]
	private MissionReference _MissionDataReference = new MissionReference();

	[FormerlySerializedAs("_MapConfiguration")]
	[SerializeField]
	[Tooltip("Configuration of map graphics; image for map and indicator position.")]
	private SpriteReferenceWithIndicator _MapGraphicConfiguration = new SpriteReferenceWithIndicator();

	#endregion


	/// <summary>
	/// A read moves a value left in the old serialized field into the reference, but only while the
	/// reference is empty; a write clears the old field so a later read cannot bring it back.
	/// </summary>
	public MissionConfiguration MissionData
	{
		get
		{
			// move deprecated mission data to reference (should happen only once)
			if(_MissionDataReference.MissionData == null
			   && _DeprecatedMissionData != null)
			{
				_MissionDataReference.MissionData = _DeprecatedMissionData;
				_DeprecatedMissionData = null;
			}

			return _MissionDataReference.MissionData;
		}
		set
		{
			_MissionDataReference.MissionData = value;
			_DeprecatedMissionData = null;
		}
	}

	public SpriteReferenceWithIndicator MapGraphicConfiguration { get { return _MapGraphicConfiguration; } }


	public BuildingScreenHeadquartersMissionSet MissionSetUI
	{
		get 
		{
			if (_MissionSetUI == null)
			{
				 // Searched among the parents only while the field is null, then cached for later
				 // calls.
				 _MissionSetUI = GetComponentInParent<BuildingScreenHeadquartersMissionSet>();
			}
			return _MissionSetUI;
		}
	}

	public BuildingScreenHeadquarters HeadquartersScreen { get { return MissionSetUI.HeadquartersScreen; } }

	protected void Awake()
	{
		MissionSetUI.RegisterMissionIndicator(this);

		Initialize();
	}

	protected void Start()
	{
		// Start runs after every Awake, so Initialize has already supplied _MissionIndicator and
		// the headquarters screen's own Awake setup is done.
		HeadquartersScreen.CurrentlySelectedMissionIndicator.RegisterMissionIndicator(_MissionIndicator);

		InitializeData();
	}

	public void Select()
	{
		_MissionIndicator.Select();
	}

	public void Initialize()
	{
		if (_MissionIndicator == null)
		{
			_MissionIndicator = GetComponentInChildren<BuildingScreenHeadquartersMissionIndicator>();
		}
		
		
		// A fresh copy is instantiated only when neither the inspector nor the children supply an
		// indicator; it is named after the mission ID when mission data is present.
		if (_MissionIndicator == null)
		{
			GameObject instance = OurPrefabUtils.Instatiate(HeadquartersScreen.MissionIndicatorPrefab.gameObject) as GameObject;
			_MissionIndicator = instance.GetOrAddComponent<BuildingScreenHeadquartersMissionIndicator>();
			if (MissionData != null)
			{
				instance.name = MissionData.MissionID;
			}
			
			if (_MissionIndicator != null)
			{
				// Parenting with worldPositionStays false and resetting position, rotation and
				// scale puts the copy exactly on this root; anchors 0..1 with zero offsets then
				// make its rect fill the root.
				_MissionIndicator.transform.SetParent(transform, false); // false == do not keep world position
				_MissionIndicator.transform.localPosition = Vector3.zero;
				_MissionIndicator.transform.localRotation = Quaternion.identity;
				_MissionIndicator.transform.localScale = Vector3.one;

				// make this stretch prefab
				RectTransform rectTransform = _MissionIndicator.transform.GetRectTransform();
				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;
				rectTransform.offsetMin = Vector2.zero;
				rectTransform.offsetMax = Vector2.zero;
			}
		}
	}

	private void InitializeData()
	{
		// With no mission assigned the indicator is left uninitialized.
		if (_MissionIndicator != null
			&& MissionData != null)
		{
			_MissionIndicator.Initialize(this);
		}
	}

	public float CalculateIndicatorDistance(Vector3 worldPoint)
	{
		return _MissionIndicator.CalculateIndicatorDistance(worldPoint);
	}
}

}
