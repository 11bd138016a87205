/*
 * Groups the mission markers on one page of the headquarters map and links that page to the paging
 * scroll view. Each mission root registers itself here in its Awake, and the set registers with
 * the headquarters screen in its own Awake. When the scroll view focuses this page's rect, the set
 * raises _OnFocusedMissionSet. It also checks the current focus in Start and on every enable, so
 * listeners learn about a page that is already focused.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace Our.UI
{
public class BuildingScreenHeadquartersMissionSet : MonoBehaviour 
{
	private const string TAG = "BuildingScreenHeadquartersMissionSet: ";


	public delegate void OnFocusedMissionSetDelegate(BuildingScreenHeadquartersMissionSet missionSetIndicator);
	public OnFocusedMissionSetDelegate _OnFocusedMissionSet;

	#region Editor properties
	[SerializeField]
	[FormerlySerializedAs("_MissionSet")]
	[FormerlySerializedAs("_MissionSetData")]
	[HideInInspector]
	private MissionConfigurationSet _DeprecatedMissionSetData;

	[SerializeField]
	[Tooltip("Reference to parent headquarters screen. If emtpy, it will be searched in parents.")]
	private BuildingScreenHeadquarters _HeadquartersScreen;


	/// <summary>
	/// Not serialized; the PagingScrollRect property finds it among the parents on first use and
	/// caches it.
	/// </summary>
	private PagingScrollRect _PagingScrollRect;
	#endregion


	[SerializeField]
	private MissionSetReference _MissionSetReference = new MissionSetReference();


	private List<BuildingScreenHeadquartersMissionIndicatorRoot> _MissionIndicators = 
		new List<BuildingScreenHeadquartersMissionIndicatorRoot>();

	/// <summary>
	/// Same lazy migration as on the mission roots: on first read an old serialized set moves into
	/// the reference if the reference is empty, and the old field is then cleared.
	/// </summary>
	public MissionConfigurationSet MissionSetData
	{
		get
		{
			// move deprecated mission set data to reference (should happen only once)
			if(_MissionSetReference.MissionSet == null
			   && _DeprecatedMissionSetData != null)
			{
				_MissionSetReference.MissionSet = _DeprecatedMissionSetData;
				_DeprecatedMissionSetData = null;
			}

			return _MissionSetReference.MissionSet;
		}
	}

	public BuildingScreenHeadquarters HeadquartersScreen
	{
		get 
		{
			if (_HeadquartersScreen == null)
			{
				_HeadquartersScreen = GetComponentInParent<BuildingScreenHeadquarters>();
			}
			return _HeadquartersScreen;
		}
	}

	public PagingScrollRect PagingScrollRect
	{
		get
		{
			if (_PagingScrollRect == null)
			{
				_PagingScrollRect = GetComponentInParent<PagingScrollRect>();
			}
			return _PagingScrollRect;
		}
	}

	protected void Awake()
	{
		HeadquartersScreen.RegisterMissionSetUI(this);
	}

	protected void Start()
	{
		PagingScrollRect._OnFocusedRectChanged += OnFocusedRectChanged;

		// The subscription only reports later changes, so the current focus is checked once right
		// away.
		OnFocusedRectChanged(PagingScrollRect.CurrentlyFocusedRect);
	}

	protected void OnEnable()
	{
		OnFocusedRectChanged(PagingScrollRect.CurrentlyFocusedRect);
	}

	private void OnFocusedRectChanged(RectTransform newFocusedRect)
	{
		// Compares the focused rect with this object's own transform, so only the page whose root
		// is focused raises the event.
		if (this.transform == newFocusedRect
		    && _OnFocusedMissionSet != null)
		{
			_OnFocusedMissionSet(this);
		}
	}

	public BuildingScreenHeadquartersMissionIndicatorRoot FindMissionIndicatorByMissionID(string missionID)
	{
		// Linear search returning the first registered root whose mission ID matches, or null if
		// none does.
		return _MissionIndicators.Find(i => i.MissionData.MissionID == missionID);
	}

	public void RegisterMissionIndicator(BuildingScreenHeadquartersMissionIndicatorRoot missionIndicator)
	{
		_MissionIndicators.AddWithoutDuplicate(missionIndicator);
	}

	public void OnMissionIndicatorSelected(BuildingScreenHeadquartersMissionIndicatorRoot focusedMissionIndicator)
	{
		// focus to the mission set object (so we handle paging == next/previous); we cannot focus unit/mission icon itself, because we need to see our label indicating all the other missions
		PagingScrollRect.SetFocusedRect(transform.GetRectTransform());
	}

	public BuildingScreenHeadquartersMissionIndicatorRoot GetClosestMissionIndicatorRoot(Vector3 worldPoint)
	{
		BuildingScreenHeadquartersMissionIndicatorRoot closestMissionIndicator = null;
		float closestDistance = float.MaxValue;
		// Strict less-than keeps the earlier registered root on ties: distances 5, 2, 2 pick the
		// second root, and with no roots registered the result stays null.
		for (int i = 0; i < _MissionIndicators.Count; ++i)
		{
			BuildingScreenHeadquartersMissionIndicatorRoot missionIndicator = _MissionIndicators[i];
			float distance = missionIndicator.CalculateIndicatorDistance(worldPoint);
			if (distance < closestDistance)
			{
				closestMissionIndicator = missionIndicator;
				closestDistance = distance;
			}
		}

		return closestMissionIndicator;
	}
}

}
