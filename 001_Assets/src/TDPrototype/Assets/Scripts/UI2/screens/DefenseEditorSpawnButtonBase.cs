/*
 * Base for defense editor buttons that spawn an emplacement by press and drag. A press creates the
 * object through the subclass's InstantiateObject and turns tracking on. While tracking, Update
 * moves the object under the last touch position and runs the subclass placement check each frame,
 * and OnDrag only refreshes that position. Releasing stops tracking and either places the object
 * or destroys it. Command points are read from CombatSceneController at Start and kept current
 * through its change event, which subclasses use to disable the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Our.UI
{
	public abstract class DefenseEditorSpawnButtonBase : ButtonCallbackHUDComponent
	{
		private const string TAG = "DefenseEditorSpawnButtonBase: ";

		[SerializeField] protected List<Sprite> _EnergyIndicatingIcons = null;
		protected GameDataHandlerBase _ButtonData;

		//A pointer to the spawned object at any given time
		protected GameObject					LastSpawnedObject;
		/// <summary>
		/// Added to the projected height when the object is moved; FinishPlacing resets it to 0.
		/// </summary>
		protected float							LastSpawnedObjectYExtent;
		
		protected bool							_ShouldUpdateGridPositioning;
		protected float							_LastSpawnTime;

		protected bool _Pressed = false;
		protected bool _ButtonDisabled = false;

		// position of 'touch' on UI element in pixels
		protected Vector2 _LastTouchPos = Vector2.zero;

		protected int _AvailableCommandPoints = 0;
		LocalisedString _CommandPointsLowMessage = new LocalisedString("COMMAND_POINTS_LOW_POPUP");

		protected abstract bool CheckObjectOnGridPlacement(GameObject o);
		protected abstract bool PlaceObjectOnGrid(GameObject o);
		
		protected abstract GameObject InstantiateObject(GameDataHandlerBase buttonData);

		void Start()
		{
			CombatSceneController csc = CombatSceneController.Get();
			if(csc != null) {
				// Start only takes the first value; later changes arrive through
				// OnCommandPointsChanged, and OnDestroy removes the subscription.
				this._AvailableCommandPoints = (int) csc.CurrentCommandPoints;
				csc.OnCommandPointsChanged += this.OnCommandPointsChanged;
			}
		}

		void OnDestroy()
		{
			CombatSceneController csc = CombatSceneController.Get();
			if(csc != null) {
				csc.OnCommandPointsChanged -= this.OnCommandPointsChanged;
			}
		}

		protected virtual void OnCommandPointsChanged(CombatSceneController csc)
		{
			// Floored, so 4.7 points count as 4.
			this._AvailableCommandPoints = Mathf.FloorToInt(csc.CurrentCommandPoints);
		}

		protected Sprite GetEnergyIcon(int itemLevel)
		{
			if(_EnergyIndicatingIcons.Count == 0) {
				Debug.LogError("DefenseEditorSpawnButtonBase: Energy icons are not specified!");
				return null;
			}

			// Levels start at 1: level 1 maps to index 0, and other values clamp, so with three
			// icons level 0 gives index 0 and level 7 gives index 2.
			int idx = Mathf.Clamp(itemLevel - 1, 0, _EnergyIndicatingIcons.Count - 1);

			return _EnergyIndicatingIcons[idx];
		}

		public virtual void SetButtonData(GameDataHandlerBase buttonData)
		{
			_ButtonData = buttonData;
		}

		protected virtual void Update()
		{
			if(_ShouldUpdateGridPositioning)
			{
				MoveObjectToProjectedCursorPosition(_LastTouchPos, LastSpawnedObject);
				CheckObjectOnGridPlacement(LastSpawnedObject);
			}
		}

		#region Overridden methods of IPointerDownHandler
		public override void OnPointerDown(PointerEventData data)
		{
			if(_ButtonDisabled) {
				// A disabled button only shows the low-command-points warning; nothing is spawned
				// and _Pressed stays false, so drag and release are ignored.
				SimpleMessagePopup.Get().ShowWarning(_CommandPointsLowMessage.TranslatedString);
				return;
			}

			_Pressed = true;
			base.OnPointerDown(data);

			_LastTouchPos = data.position;

			LastSpawnedObject = InstantiateObject(_ButtonData);
			MoveObjectToProjectedCursorPosition(_LastTouchPos, LastSpawnedObject);
			_ShouldUpdateGridPositioning = true;
		}
		#endregion
		#region Overridden methods of IDragHandler
		public override void OnDrag(PointerEventData data)
		{
			if(! _Pressed) return;
			base.OnDrag(data);

			_LastTouchPos = data.position;
		}
		#endregion
		#region Overridden methods of IPointerUpHandler
		public override void OnPointerUp(PointerEventData data)
		{
			if(! _Pressed) return;
			_Pressed = false;
			base.OnPointerUp(data);
			_ShouldUpdateGridPositioning = false;

			// Unity's null check also treats a destroyed object as missing.
			if(! LastSpawnedObject)
			{
				return;
			}

			CombatSceneController csc = CombatSceneController.Get(); 
			Grid grid = csc.ActiveGrid;
			if(grid == null)
			{
				Debug.LogWarning(TAG + "Grid object doesn't exist!");
				return;
			}

			// The final check uses the position Update last set, and a failed check destroys the
			// object.
			if(CheckObjectOnGridPlacement(LastSpawnedObject))
			{
				PlaceObjectOnGrid(LastSpawnedObject);
				
				Collider c = LastSpawnedObject.GetComponent<Collider>();
				if(c != null)
				{
					// MoveObjectToProjectedCursorPosition turns the collider off during the drag,
					// so it is turned back on once the object is placed.
					LastSpawnedObject.GetComponent<Collider>().enabled = true;
				}
				
				_LastSpawnTime = Time.timeSinceLevelLoad;
				FinishPlacing();
			}
			else
			{
				Debug.Log(TAG + "Can't spawn cover, incorrect placement.");
				GameObject.Destroy(LastSpawnedObject);
				FinishPlacing();
				return;
			}
		}
		#endregion

		/// <summary>
		/// Half alpha marks the icon as unavailable, and EnableImage restores full alpha.
		/// </summary>
		protected void DisableImage(Image img) {			
			Color col = img.color;
			col.a = 0.5f;
			img.color = col;
		}

		protected void EnableImage(Image img) {			
			Color col = img.color;
			col.a = 1.0f;
			img.color = col;
		}

		/// <summary>
		/// _ButtonDisabled is the flag OnPointerDown checks, and the Button's interactable flag is
		/// set to match.
		/// </summary>
		protected void DisableButton() {
			this._ButtonDisabled = true;
			GetComponent<Button>().interactable = false;
		}

		protected void EnableButton() {
			this._ButtonDisabled = false;
			GetComponent<Button>().interactable = true;
		}

		/// <summary>
		/// Resets the states after the spawn.
		/// </summary>
		protected void FinishPlacing()
		{
			LastSpawnedObject = null;
			LastSpawnedObjectYExtent = 0;
		}

		/// <summary>
		/// Moves the LastSpawnedObject to the projected curror position.
		/// </summary>
		/// <param name="cursorScreenPos">In screen space</param>
		protected void MoveObjectToProjectedCursorPosition(Vector2 cursorScreenPos, GameObject o)
		{
			Vector3 worldPos = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			// A layer mask with only the GroundPlane layer's bit set, passed to the cursor
			// projection.
			int planeLayer = 1 << LayerMask.NameToLayer("GroundPlane");
			RaycastUtils.TranslateCursorPositionToWorld(Camera.main, planeLayer, cursorScreenPos, out worldPos, out rotation);

			worldPos.y += LastSpawnedObjectYExtent;
			
			// Reads the collider on LastSpawnedObject rather than on o; every call in this class
			// passes LastSpawnedObject.
			BoxCollider bc = LastSpawnedObject.GetComponent<BoxCollider>();
			if (bc)
			{
				// A disabled collider reports empty bounds, so it is enabled to read its size and
				// then disabled again below for the drag.
				bc.enabled = true;
				
				Bounds b = bc.bounds;
				
				b.center = worldPos;

				// clamp bounds to grid bounds to make surebounding proper bounds
				b = GridUtils.ClampBoundsToGridGUIBounds(b);

				worldPos = b.center;
				// Shifts the pivot by the collider's center offset in x and z so that the clamped
				// box, not the pivot, sits at the cursor; y comes from the clamped bounds.
				worldPos = new Vector3(worldPos.x - bc.center.x, b.center.y, worldPos.z - bc.center.z);
				
				LastSpawnedObject.GetComponent<Collider>().enabled = false;
			}
			
			o.transform.position = worldPos;
			o.transform.rotation = rotation;
		}
	}
}
