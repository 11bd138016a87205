/*
 * Builds the defense editor's horizontal list of spawn buttons and scrolls it. On each enable it
 * resolves the ScrollRect by ID and replaces its content object. It then walks every game data
 * handler and adds one button for each emplacement that is created and available in the workshop
 * building, picking the power-generator, trap or turret prefab by handler type. Each added button
 * widens the content and re-lays out all children. The scroll buttons are bound on enable and
 * unbound on disable, and Get returns the first instance.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Our.UI;
using UnityEngine.Events;

namespace Our.UI
{
	// screen where user places defense emplacements
	// using the spawn buttons
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorEditScreen : BaseUnityUIScreen {

		#region attributes and props
		private const string TAG = "DefenseEditorEditScreen: ";

		// singleton
		private static DefenseEditorEditScreen _Instance;

		// Previously cached scroll rects
		protected ScrollRect _CachedScrollRect;

		[SerializeField]
		protected GameObject _PowerGeneratorButtonPrefab;

		[SerializeField]
		protected GameObject _TurretButtonPrefab;

		[SerializeField]
		protected GameObject _TrapButtonPrefab;

		/// <summary>
		/// Content object under the ScrollRect that holds the spawn buttons; its child count drives
		/// both scroll steps and layout.
		/// </summary>
		private GameObject _SpawnButtonsScrollObject;

		[SerializeField] [RequiredComponentID(typeof(ScrollRect))]
		protected string _SpawnButtonsScrollRectID = "SpawnButtonsScrollRect";

		[SerializeField] [RequiredComponentID(typeof(Button))]
		protected string _ScrollLeftButtonID = "LeftScrollButton";

		[SerializeField] [RequiredComponentID(typeof(Button))]
		protected string _ScrollRightButtonID = "RightScrollButton";


		private NewRequiredComponentsWithID IDComponents
		{
			get
			{
				return GetComponent<NewRequiredComponentsWithID>();
			}
		}
		#endregion
		
		#region singleton init stuff

		public static DefenseEditorEditScreen Get()
		{
			return _Instance;
		}
		#endregion
		
		#region MonoBehaviour methods

		/// <summary>
		/// A second instance logs an error and returns before base.Awake, so Get keeps returning
		/// the first one.
		/// </summary>
		protected override void Awake()
		{
			if(_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Must be resolved before ReConstructSpawnButtonsScrollObject, which parents the new
			// content under this ScrollRect.
			_CachedScrollRect = GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<ScrollRect>(_SpawnButtonsScrollRectID);

			ReConstructSpawnButtonsScrollObject();

			foreach(GameDataHandlerBase dataHandler in GameData.Get().AllDataHandlers.Values)
			{
				EmplacementDataHandlerBase emplacementDataHandler = dataHandler as EmplacementDataHandlerBase;
				if(emplacementDataHandler == null || ! emplacementDataHandler.IsEmplacementCreated || ! emplacementDataHandler.IsAvailableInWorkshopBuilding) {
					continue;
				}

				// Types are tried in order: power generator, then trap mine, then turret; a
				// handler matching none gets no button.
				PowerGeneratorDataHandlerBase powerGeneratorDataHandler = emplacementDataHandler as PowerGeneratorDataHandlerBase;
				if(powerGeneratorDataHandler) 
				{
					AddSpawnButton(_PowerGeneratorButtonPrefab, powerGeneratorDataHandler);
				}
				else 
				{
					TrapMineDataHandler trapMineDataHandler = emplacementDataHandler as TrapMineDataHandler;
					if(trapMineDataHandler) 
					{
						AddSpawnButton(_TrapButtonPrefab, trapMineDataHandler);
					}
					else 
					{
						TurretDataHandlerBase turretDataHandler = emplacementDataHandler as TurretDataHandlerBase;
						if(turretDataHandler) 
						{
							AddSpawnButton(_TurretButtonPrefab, turretDataHandler);
						}
					}
				}
			}

			_CachedScrollRect.horizontalNormalizedPosition = 0.0f;
			BindButton(_ScrollLeftButtonID, OnLeftScrollButtonClicked);
			BindButton(_ScrollRightButtonID, OnRightScrollButtonClicked);
		}

		private void Start() {

		}

		protected override void OnDisable()
		{
			UnBindButton(_ScrollLeftButtonID);
			UnBindButton(_ScrollRightButtonID);

			base.OnDisable();
		}

		protected override void OnDestroy()
		{
		}
		#endregion
		
		#region Button handlers

		private void OnLeftScrollButtonClicked()
		{
			Debug.Log(TAG + "Left scroll clicked");
			int numItems = _SpawnButtonsScrollObject.transform.childCount;

			if(numItems < 1) {
				return;
			}

			// Each click moves by 2/numItems of the normalized range, e.g. 0.25 with 8 buttons;
			// this step is used only when the ScrollRect has no SmoothScrollRect.
			float newPos = _CachedScrollRect.horizontalNormalizedPosition - 2.0f / numItems;

			SmoothScrollRect smoothScrollRect = _CachedScrollRect.GetComponent<SmoothScrollRect>();
			if(smoothScrollRect != null) {
				// SmoothScrollRect is given the power-generator button prefab's width as the item
				// width, whatever types are in the list.
				smoothScrollRect.ScrollToPreviousItem(_PowerGeneratorButtonPrefab.transform.GetRectTransform().rect.width);
			} else {
				_CachedScrollRect.horizontalNormalizedPosition = newPos;
			}
		}

		private void OnRightScrollButtonClicked()
		{
			Debug.Log(TAG + "Right scroll clicked");
			int numItems = _SpawnButtonsScrollObject.transform.childCount;

			if(numItems < 1) {
				return;
			}

			// Same step as the left button in the other direction; the position is not clamped
			// here.
			float newPos = _CachedScrollRect.horizontalNormalizedPosition + 2.0f / numItems;

			SmoothScrollRect smoothScrollRect = _CachedScrollRect.GetComponent<SmoothScrollRect>();
			if(smoothScrollRect != null) {
				smoothScrollRect.ScrollToNextItem(_PowerGeneratorButtonPrefab.transform.GetRectTransform().rect.width);
			} else {
				_CachedScrollRect.horizontalNormalizedPosition = newPos;
			}
		}
		#endregion

		#region Spawn buttons scroll management
		/// <summary>
		/// Destroys the previous content object and creates an empty RectTransform child of the
		/// ScrollRect with a zero sizeDelta width and the ScrollRect's height, then makes it the
		/// ScrollRect's content.
		/// </summary>
		private void ReConstructSpawnButtonsScrollObject()
		{
			if(_SpawnButtonsScrollObject != null) {
				GameObject.Destroy(_SpawnButtonsScrollObject);
			}

			var scrollRect = _CachedScrollRect;
			_SpawnButtonsScrollObject = new GameObject("spawn_buttons_scroll_object", typeof(RectTransform));
			_SpawnButtonsScrollObject.transform.SetParent(scrollRect.transform, false);
			_SpawnButtonsScrollObject.transform.Reset();

			Rect scrollContentRect = scrollRect.transform.GetRectTransform().rect;
			_SpawnButtonsScrollObject.transform.GetRectTransform().sizeDelta = new Vector2(0.0f, scrollContentRect.height);
			scrollRect.content = _SpawnButtonsScrollObject.transform.GetRectTransform();
		}

		/// <summary>
		/// Grows the content width by pixelDiff, splits the new width evenly among all children and
		/// places them left to right from the left edge, each offset by half its own width. For
		/// example, three 100-pixel buttons in a 300-wide content give itemWidth 100 and posX -150,
		/// so their x positions are -100, 0 and 100.
		/// </summary>
		private void RescaleScrollBar(int pixelDiff)
		{
			RectTransform parentRT = _SpawnButtonsScrollObject.transform.GetRectTransform();
			parentRT.sizeDelta = new Vector2(parentRT.rect.width + pixelDiff, parentRT.rect.height);

			float itemWidth = parentRT.rect.width / _SpawnButtonsScrollObject.transform.childCount;
			float posX = -parentRT.rect.width * 0.5f;

			for(int i = 0; i < _SpawnButtonsScrollObject.transform.childCount; i++)
			{
				RectTransform itemRT = _SpawnButtonsScrollObject.transform.GetChild(i).GetRectTransform();
				itemRT.anchoredPosition = new Vector2(posX + i * itemWidth + itemRT.rect.width * 0.5f, 0.0f);
			}
		}

		/// <summary>
		/// The button is parented before it is measured so that RescaleScrollBar counts it among
		/// the children; a prefab without DefenseEditorSpawnButtonBase is logged and stays in the
		/// list with no resize or data.
		/// </summary>
		private void AddSpawnButton(GameObject prefab, GameDataHandlerBase dataHandler)
		{
			GameObject newObject = GameObject.Instantiate<GameObject>(prefab);

			newObject.transform.SetParent(_SpawnButtonsScrollObject.transform, false);
			DefenseEditorSpawnButtonBase spawnButton = newObject.GetComponent<DefenseEditorSpawnButtonBase>();
			if(spawnButton == null)	{
				Debug.LogError(TAG + "Spawn button component not found on spawn button: " + prefab.name);
				return;
			}

			RescaleScrollBar((int)spawnButton.transform.GetRectTransform().rect.width);
			spawnButton.SetButtonData(dataHandler);
		}
		#endregion

		#region Buttons binding
		private void BindButton(string ID, System.Action callbackDelegate)
		{
			Button button = GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<Button>(ID);
			if(button != null)
			{
				// Wraps the Action so it can be added to onClick, then activates the button's
				// GameObject.
				UnityEngine.Events.UnityAction buttonAction = new UnityEngine.Events.UnityAction(callbackDelegate);
				button.onClick.AddListener(buttonAction);
				button.gameObject.SetActive(true);
			}
		}

		private void UnBindButton(string ID)
		{
			Button button = GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<Button>(ID);
			if(button != null)
			{
				// Clears every listener added from script on this button, so the next OnEnable can
				// bind again without duplicates.
				button.onClick.RemoveAllListeners();
			}
		}
		#endregion
	}
}
