using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// <para>Part of the <see cref="BuildingScreenHeadquarters"/>.</para>
	/// <para>
	/// This is the mission indicator, wich is placed on a map-like panel. <br/>
	/// Each mission is associated with its own mission indicator. <br/>
	/// To focus the mission on the mission indicator a <see cref="BuildingScreenHeadquartersMissionIndicator"/> is displayed.<br/>
	/// The mission name and some more info is displayed in the <see cref="BuildingScreenHeadquartersCurrentlySelectedMission"/>.
	/// </para>
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(BuildingScreenHeadquartersMissionGui))]
	public class BuildingScreenHeadquartersMissionIndicator : ScreenComponentBase, ISelectableUI
	{
		#region Delegates

		#endregion
		#region Fields

		private const string TAG = "BuildingScreenHeadquartersMissionIndicator: ";

		[RequiredComponentID(typeof(Image))]
		[SerializeField]
		private string _MapImageComponentID = "map_image";
		private Image _MapImage;
		[SerializeField]
		[RequiredComponentID(typeof(RectTransform))]
		private string _InfoIndicatorComponentID = "info_indicator";
		private RectTransform _InfoIndicator;
		[SerializeField]
		[RequiredComponentID(typeof(PressureButton))]
		private string _MissionSelectButtonComponentID = "mission_select_button";
		PressureButton _MissionSelectButton;

		private List<BuildingScreenHeadquartersMissionGui> _MissionGui = new List<BuildingScreenHeadquartersMissionGui>();

		#endregion

		#region Constructors

		#endregion

		#region Procedures

		void UpdateComponentsWithID()
		{
			_MapImage = NewComponentsWithID.GetRegisteredComponent<Image>(_MapImageComponentID);
			_InfoIndicator = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_InfoIndicatorComponentID);
			_MissionSelectButton = NewComponentsWithID.GetRegisteredComponent<PressureButton>(_MissionSelectButtonComponentID);
		}


		#endregion

		#region Properties

		public OnSetSelectedUIDelegate OnSetSelectedUI { get; set; }
		public BuildingScreenHeadquartersMissionIndicatorRoot IndicatorRoot { get; private set; }
		#endregion

		#region Methods

		/// <summary>
		/// Pushes the mission data to every GUI on this object and pins the info indicator at the
		/// configured relative map point.
		/// </summary>
		public void Initialize(BuildingScreenHeadquartersMissionIndicatorRoot indicatorRoot)
		{
			IndicatorRoot = indicatorRoot;
			_MissionGui.ForEach(g => g.SetData(IndicatorRoot.MissionData));
			_MapImage.sprite = IndicatorRoot.MapGraphicConfiguration._Sprite;
			Vector2 relativePosition = IndicatorRoot.MapGraphicConfiguration._IndicatorRelativePosition;
			// The config measures y from the top, while anchors measure from the bottom. For
			// example, 0.2 becomes an anchor y of 0.8.
			relativePosition.y = 1 - relativePosition.y; //change +y to -y
			_InfoIndicator.anchorMin = relativePosition;
			// Equal min and max anchors pin a point rather than stretching the rect.
			_InfoIndicator.anchorMax = relativePosition;
		}

		/// <summary>
		/// <para>call this to notify that this indicator is selected right now</para>
		/// </summary>
		public void SetSelected(bool selected)
		{
			//this will be set in the selectableUIManager but this selected is just for animation purposes

			if(selected)
				//inform the mission set about the selection of this indicator
				IndicatorRoot.MissionSetUI.OnMissionIndicatorSelected(IndicatorRoot);


			//update guis for seeing my selection
			//set all gui elements selected - e.g. the badge
			_MissionGui.ForEach(g => g.SetSelected(selected));
		}

		public bool IsClosestIndicatorInSet(Vector3 worldPoint)
		{
			// True only when this root is the nearest in its set. Ties depend on the set's own
			// search.
			return IndicatorRoot.MissionSetUI.GetClosestMissionIndicatorRoot(worldPoint) == IndicatorRoot;
		}

		public float CalculateIndicatorDistance(Vector3 worldPoint)
		{
			return Vector3.Distance(_InfoIndicator.position, worldPoint);
		}
		#endregion

		#region Procedures

		protected void Awake()
		{
			UpdateComponentsWithID();

			//search for all mission gui after the components id update but before base.Awake, because this will call datainitilaize-stuff
			_MissionGui.Clear();
			_MissionGui.AddRange(GetComponents<BuildingScreenHeadquartersMissionGui>());
			
			base.Awake();
			// Listeners are added after base.Awake and the component lookup, so the button
			// reference is already set.
			_MissionSelectButton.onClick.AddListener(OnMissionSelectButtonClicked);
			_MissionSelectButton._OnBeginPressureTouch.AddListener(OnMissionButtonBeginPressureTouch);
		}

		void SelectMission()
		{
			// Opens the mission when allowed before selecting, so the selection handlers see the
			// opened state.
			if(IndicatorRoot.MissionData.CanBeOpened())
			{
				IndicatorRoot.MissionData.Open();
			}
			this.Select();
		}

		void StartMission()
		{
			// Selects again, so on the pressure path the open and select steps run twice.
			SelectMission();
			// May stop at the recommended-level confirmation instead of starting at once.
			IndicatorRoot.HeadquartersScreen.StartGame(IndicatorRoot.MissionData);
		}


		void OnMissionSelectButtonClicked()
		{
			//selects this mission
			SelectMission();
		}

		/// <summary>
		/// A pressure touch always selects the mission and starts it only when it is unlocked.
		/// </summary>
		void OnMissionButtonBeginPressureTouch()
		{
			//select the mission
			SelectMission();

			//and start it, if its not locked
			if(!IndicatorRoot.MissionData.IsLocked)
			{
				StartMission();
			}
		}
		#endregion
	}
}
