/*
 * Points the player at a registered tutorial button and ends the action when that button is used
 * or when a watched game count changes. On enable it finds the button by ID and hooks the touch
 * input module's click and pressure-touch validators, so only taps on that button pass. It also
 * subscribes to the button's click, turns off the UI root's event screen blocker and spawns an
 * indicator over the button. GoToNextAction tears all of this down and sets the final state a
 * tenth of a second later. A WaitUntilFinished action succeeds at once but keeps its hooks until a
 * later FinishAction action ends it through the shared static slot.
 */
using UnityEngine;
using Our.UI;
using UnityEngine.EventSystems;
using Quanolix.Utility;

namespace Our
{
	public class TutorialActionWaitForClickOnButton : TutorialActionBase, IBeginPressureTouchHandler
	{
		/// <summary>
		/// The two ClickedOn variants also end when the cover build or heal count rises above its
		/// value at enable. FinishAction only releases a waiting WaitUntilFinished action.
		/// </summary>
		public enum Operation
		{
			WaitUntilClicked,
			WaitUntilFinished,
			FinishAction,
			WaitUntilClickedOnBuildCover,
			WaitUntilClickedOnHealSoldier,
		}

		const string TAG = "TutorialActionWaitForClickOnButton: ";

		[SerializeField]
		protected GameObject _GUIIndicatorPrefab;

		[SerializeField]
		protected GameObject _HUDIndicatorPrefab;

		[SerializeField]
		protected float _UI_Y_Offset = 0.0f;

		[SerializeField]
		protected Operation _Operation = Operation.WaitUntilClicked;

		[SerializeField]
		protected bool _FailIfNoCoversAreBeingConstructed = false;

		[SerializeField]
		protected bool _FailIfNoSoldiersAreBeingHealed = false;

		/// <summary>
		/// These are snapshots taken in OnEnable. For example, 1 cover building at enable and 2 now
		/// counts as the player's build in Update.
		/// </summary>
		private int _CoversBeingBuiltAtStart;
		private int _SoldiersBeingHealedAtStart;

		[SerializeField]
		public string _TutorialButtonID;
		TutorialImportantButtonUIComponent _TutorialButtonUIComponent = null;

		[SerializeField]
		protected float _UIScale = 1f;

		/// <summary>
		/// Shared across all instances; only a WaitUntilFinished action stores itself here, and
		/// CleanupAction clears it.
		/// </summary>
		static TutorialActionWaitForClickOnButton _CurrentlyActiveWaitForClickAction = null;

		GameObject _PrefabInstance = null;
		
		TouchInputModule _CachedInputModule = null;
		public TouchInputModule CachedInputModule { get { return _CachedInputModule; } }

		[SerializeField]
		public bool _SimulateClickWithPressureTouch = false;
		[SerializeField]
		TutorialActionBase _EnforcedOnSucceededActionAfterPressureTouch = null;

		protected override void OnEnable()
		{
			base.OnEnable();

			_SoldiersBeingHealedAtStart = GetSoldierBeingHealedCount();
			_CoversBeingBuiltAtStart = GetCoversBeingBuiltCount();

			// FinishAction spawns no indicator and hooks no input; it closes the waiting action,
			// if any, and succeeds itself.
			if (_Operation == Operation.FinishAction)
			{
				if (_CurrentlyActiveWaitForClickAction != null)
				{
					if (_CurrentlyActiveWaitForClickAction._Operation == Operation.WaitUntilFinished)
					{
						_CurrentlyActiveWaitForClickAction.GoToNextAction(true);
					}
				}
				else
				{
					Debug.LogWarning(TAG + "Finish operation is called but no ClickOnButton action is waiting for it!");
				}

				SetSuccessfulState();
				return;
			}

			_TutorialButtonUIComponent = FindTutorialButton();
			if (_TutorialButtonUIComponent != null)
			{
				// Clicks cannot be filtered without the input module on the current event system,
				// so the action fails if it is missing.
				_CachedInputModule = EventSystem.current.GetComponent<TouchInputModule>();
				if (_CachedInputModule == null)
				{
					SetState(ActionState.Failed);
					return;
				}

				_CachedInputModule._OnValidateClick += OnValidateClick;
				_CachedInputModule._OnValidatePressureTouchBegin += OnValidatePressureTouch;

				_TutorialButtonUIComponent.RegisterPointerClickDelegate(OnClick);
				if (_SimulateClickWithPressureTouch)
				{
					_CachedInputModule.RegisterPressureTouchEventHandler(gameObject);
				}
				// The blocker stays off while this action holds the button; CleanupAction sets it
				// back to true.
				UIRoot.Get().AllowEventScreenBlocker = false;

				SpawnUIPrefab();
			}
			else
			{
				Debug.LogError(TAG + "Tutorial important button with name: " + _TutorialButtonID  + " not found!");

				SetState(ActionState.Failed);
			}

			if (_Operation == Operation.WaitUntilFinished)
			{
				if (_CurrentlyActiveWaitForClickAction != null)
				{
					Debug.LogError(TAG + "Only one ClickOnButton:WaitUntilFinished action is supported at a time!");
				}
				// Registering here lets a later FinishAction find this action. Succeeding at once
				// lets the tutorial continue while the indicator and input hooks stay live.
				_CurrentlyActiveWaitForClickAction = this;

				SetSuccessfulState();
			}
		}

		/// <summary>
		/// Polled every frame. The ClickedOn operations succeed when their count rises above the
		/// snapshot, and either fail flag ends the action with failure as soon as nothing of that
		/// kind is in progress.
		/// </summary>
		void Update()
		{
			if (_Operation == Operation.WaitUntilClickedOnBuildCover)
			{
				if (_CoversBeingBuiltAtStart < GetCoversBeingBuiltCount())
				{
					GoToNextAction(true);
				}
			}
			else if (_Operation == Operation.WaitUntilClickedOnHealSoldier)
			{
				if (_SoldiersBeingHealedAtStart < GetSoldierBeingHealedCount())
				{
					GoToNextAction(true);
				}
			}

			if (_FailIfNoCoversAreBeingConstructed)
			{
				if (IsAnyCoverBeingBuilt() == false)
				{
					GoToNextAction(false);
				}
			}

			if (_FailIfNoSoldiersAreBeingHealed)
			{
				if (IsAnySoldierBeingHealed() == false)
				{
					GoToNextAction(false);
				}
			}
		}

		int GetSoldierBeingHealedCount()
		{
			// Without a built hospital the count is 0, so the snapshot comparison cannot trigger.
			if(GameData.Get().HospitalDataHandler.IsBuildingBuilt == false)
				return 0;

			return GameData.Get().HospitalDataHandler.CalcHealedSoldiersCount ();
		}

		int GetCoversBeingBuiltCount()
		{
			if(GameData.Get().CoverBuildingDataHandler.IsBuildingBuilt == false)
				return 0;

			return GameData.Get().CoverBuildingDataHandler.CalculateCurrentlyCreatedCoversCount ();
		}

		bool IsAnySoldierBeingHealed()
		{
			if (GameData.Get().HospitalDataHandler.IsBuildingBuilt == false)
				return false;

			return GameData.Get().HospitalDataHandler.IsHealingSoldiers();
		}

		bool IsAnyCoverBeingBuilt()
		{
			if (GameData.Get().CoverBuildingDataHandler.IsBuildingBuilt == false)
				return false;
			
			return GameData.Get().CoverBuildingDataHandler.IsCreatingCovers();
		}

		bool IsComponentActive()
		{
			if(_TutorialButtonUIComponent == null
			   || _TutorialButtonUIComponent.enabled == false
			   || _TutorialButtonUIComponent.gameObject.activeInHierarchy == false)
			{
				return false;
			}
			return true;
		}

		TutorialImportantButtonUIComponent FindTutorialButton()
		{
			foreach (var button in TutorialImportantButtonUIComponent.TutorialButtons)
			{
				if (button.ID == _TutorialButtonID)
				{
					return button;
				}
			}
			return null;
		}

		bool OnValidatePressureTouch(PointerEventData pointerEvent)
		{
			return OnValidateClick(pointerEvent);
		}

		/// <summary>
		/// Walks up the parents of the raycast hit. Reaching the tutorial button accepts the tap;
		/// meeting any other Button first, or running out of parents, rejects it. For example, a
		/// tap on a label inside the tutorial button passes, but a tap on a different button nested
		/// inside it fails.
		/// </summary>
		bool OnValidateClick(PointerEventData pointerEvent)
		{
			if (IsComponentActive() == false)
				return false;

			for (Transform trans = pointerEvent.pointerCurrentRaycast.gameObject.transform; trans != null; trans = trans.parent)
			{
				if (trans == _TutorialButtonUIComponent.transform)
					return true;

				if (trans.GetComponent<UnityEngine.UI.Button>() != null)
				{
					return false;
				}
			}
			return false;
		}

		void OnClick(PointerEventData data)
		{
			if (_Operation == Operation.WaitUntilClicked || 
				_Operation == Operation.WaitUntilClickedOnBuildCover ||
				_Operation == Operation.WaitUntilClickedOnHealSoldier)
			{
				GoToNextAction(true);
			}
		}

		/// <summary>
		/// Cleanup runs at once, so clicks stop reaching this action. The state change is delayed
		/// 0.1 s through Invoke, which calls the methods below by their string names, so renaming
		/// those methods breaks it.
		/// </summary>
		void GoToNextAction(bool success)
		{
			if (success)
			{
				CleanupAction();
				Invoke("SetSuccessfulState", 0.1f);
			}
			else
			{
				CleanupAction();
				Invoke("SetFailedState", 0.1f);
			}
		}

		/// <summary>
		/// Undoes the input hooks, the blocker change and the indicator set up in OnEnable, and
		/// frees the shared slot if this action holds it.
		/// </summary>
		void CleanupAction()
		{
			if (_TutorialButtonUIComponent != null)
			{
				_TutorialButtonUIComponent.UnRegisterPointerClickDelegate(OnClick);
				_TutorialButtonUIComponent = null;

				if (_SimulateClickWithPressureTouch)
				{
					_CachedInputModule.UnregisterPressureTouchEventHandler(gameObject);
				}
			}

			if (_CachedInputModule != null)
			{
				_CachedInputModule._OnValidateClick -= OnValidateClick;
				_CachedInputModule._OnValidatePressureTouchBegin -= OnValidatePressureTouch;
			}

			UIRoot.Get().AllowEventScreenBlocker = true;

			if (_PrefabInstance != null)
			{
				Destroy(_PrefabInstance);
			}

			if (_CurrentlyActiveWaitForClickAction == this)
			{
				_CurrentlyActiveWaitForClickAction = null;
			}
		}

		void SetSuccessfulState()
		{
			SetState(ActionState.Succeeded);
		}

		void SetFailedState()
		{
			SetState(ActionState.Failed);
		}

		/// <summary>
		/// A RectTransform target gets the GUI indicator as a direct child, raised by _UI_Y_Offset
		/// and scaled by _UIScale. For example, an offset of 20 moves the anchored y from 0 to 20.
		/// Other targets get the HUD indicator under a new pivot raised by the same offset.
		/// </summary>
		bool SpawnUIPrefab()
		{
			if (_TutorialButtonUIComponent == null)
				return false;
			
			var rect = _TutorialButtonUIComponent.transform as RectTransform;
			if (rect != null)
			{
				_PrefabInstance = Instantiate(_GUIIndicatorPrefab) as GameObject;
				_PrefabInstance.transform.SetParent(rect, false);

				RectTransform instRect = _PrefabInstance.transform.GetRectTransform();
				instRect.anchoredPosition = new Vector2(instRect.anchoredPosition.x, instRect.anchoredPosition.y + _UI_Y_Offset);
				instRect.localScale = new Vector3(_UIScale, _UIScale, _UIScale);
			}
			else
			{
				GameObject indicatorRotationPivot = new GameObject("tutorial_arrow_pivot");
				indicatorRotationPivot.transform.SetParent(_TutorialButtonUIComponent.transform, false);
				indicatorRotationPivot.transform.Reset();

				indicatorRotationPivot.transform.localPosition = new Vector3(indicatorRotationPivot.transform.localPosition.x
				                        						, indicatorRotationPivot.transform.localPosition.y + _UI_Y_Offset
				                        						, indicatorRotationPivot.transform.localPosition.z);

				_PrefabInstance = Instantiate(_HUDIndicatorPrefab) as GameObject;
				_PrefabInstance.transform.SetParent(indicatorRotationPivot.transform);
				_PrefabInstance.transform.Reset();
				_PrefabInstance.transform.localScale = new Vector3(_UIScale, _UIScale, _UIScale);

				// The pivot replaces the indicator as the object to destroy, so cleanup removes
				// both together.
				_PrefabInstance = indicatorRotationPivot;
			}
			return true;
		}

		/// <summary>
		/// When an override action is assigned, it is written into the base class's
		/// succeeded-action field, and the pressure touch is then handled as a normal click.
		/// </summary>
		public void OnBeginPressureTouch(PointerEventData eventData)
		{
			if (_EnforcedOnSucceededActionAfterPressureTouch != null)
			{
				_EnforcedOnSucceededAction = _EnforcedOnSucceededActionAfterPressureTouch;
			}

			OnClick(eventData);
		}
	}
}
