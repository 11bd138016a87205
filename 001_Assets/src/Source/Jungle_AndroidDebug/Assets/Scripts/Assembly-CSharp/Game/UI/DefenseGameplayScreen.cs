using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Gameplay screen holding the unit spawn buttons.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseGameplayScreen : BaseUnityUIScreen
	{
		const string TAG = "DefenseGameplayScreen: ";             // Tag for logging in console.

		//----------------------------------------------
		//      Editor Data Holding
		//----------------------------------------------

		// Prefab to instantiate when a spawn button has been pressed
		[Tooltip("Template used for all spawn buttons, GameplayScreenSpawnButtonUIComponent is required on the template.")]
		[SerializeField]
		protected GameObject        _SpawnButtonTemplatePrefab      = null;
		[RequiredComponentIDAttribute(typeof(Text))]
		[SerializeField]
		protected string			_CPRemainingID					= "CommandPointsRemaining";
		[SerializeField]
		protected GameObject		_ScrollDotPrefab       = null;
		[SerializeField]
		protected GameObject		_ScrollButtonPrefab    = null;
		[SerializeField]
		protected float 			_HorizontalPixelOffset = 0;
		//----------------------------------------------
		//      Singleton
		//----------------------------------------------

		// Singleton instance
		static DefenseGameplayScreen	_Instance = null;

		//----------------------------------------------
		//      Implementation
		//----------------------------------------------
		protected List<GameplayScreenSpawnButtonUIComponent>            _SpawnedButtons = new List<GameplayScreenSpawnButtonUIComponent>();

		//----------------------------------------------
		//      Singleton
		//----------------------------------------------
		public static DefenseGameplayScreen Get()
		{
			return _Instance;
		}

		protected override void Awake()
		{
			base.Awake();
			// A second instance logs an error and leaves _Instance pointing at the first one.
			// Base.Awake has still run for it.
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError("DefenseGameplayScreen: Instance already exists on GameObject: " + gameObject.name);
				return;
			}
		}

		//----------------------------------------------
		//      Initialization and de-initialization
		//----------------------------------------------
		protected override void OnEnable()
		{
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}

		//----------------------------------------------
		//      Implementation
		//----------------------------------------------

		// Add a button, translated by horizontal UI dimensions
		void AddButton(GameObject spawnPrefab)
		{
			// The first button sits at x = _HorizontalPixelOffset.
			Vector2 buttonPosition = Vector2.zero;
			// Adjust horizontal position by prefab size
			if (_SpawnedButtons.Count > 0)
			{
				// Each new button is placed at the previous button's position plus the template
				// width times its scale, plus the offset. With width 100, scale 0.8, offset 10 and
				// the previous button at x 10, the new x is 100. The y value is carried over from
				// the previous button.
				GameplayScreenSpawnButtonUIComponent button = _SpawnedButtons[_SpawnedButtons.Count - 1];
				// The position is read from the UIComponentRoot ancestor, because the tracked
				// component can sit below the instantiated root.
				UIComponentRoot parentUIComponentRoot = button.GetComponentInParents<UIComponentRoot>();
				buttonPosition = parentUIComponentRoot.transform.GetRectTransform().anchoredPosition;
				buttonPosition.x += GetPrefabUIDimensions().x;
			}

			buttonPosition.x += _HorizontalPixelOffset;

			// Instatiate button UI component
			GameObject newButton = (GameObject)Instantiate(_SpawnButtonTemplatePrefab);
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position.
			newButton.transform.SetParent(transform, false);

			//set newButton's anchored position
			newButton.transform.GetRectTransform().anchoredPosition = buttonPosition;

			// Try to get UI component on UI component's visual tree
			GameplayScreenSpawnButtonUIComponent uiComponent = newButton.transform.GetComponentInChildren<GameplayScreenSpawnButtonUIComponent>(true);

			if (uiComponent == null)
			{
				Debug.LogError("DefenseGameplayScreen: UIComponent template doesn't have GameplayScreenSpawnButtonUIComponent attached.");
				return;
			}

			uiComponent.SetSpawnPrefab(spawnPrefab);
			_SpawnedButtons.Add(uiComponent);
		}

		void RemoveButton(int index)
		{
			// This climbs to the direct child of this screen, so the whole instantiated object is
			// destroyed and not just the component's object.
			Transform root = _SpawnedButtons[index].transform;
			while (root.parent != null && root.parent != transform)
				root = root.parent;
			// Destroy takes effect at the end of the frame, while the list entry is removed at
			// once.
			Destroy(root.gameObject);
			_SpawnedButtons.RemoveAt(index);
		}

		void RemoveAllButtons()
		{
			// Removing from the end keeps the indices that are still to be visited valid.
			for (int i = _SpawnedButtons.Count - 1; i >= 0; --i)
				RemoveButton(i);
		}

		public void ResetSpawnButtons(List<GameObject> newSpawnPrefabs)
		{
			// A null list leaves the current buttons untouched. An empty list removes them all.
			if (newSpawnPrefabs == null)
			{
				return;
			}

			RemoveAllButtons();
			foreach (var newSpawnPrefab in newSpawnPrefabs)
				AddButton(newSpawnPrefab);
		}

		//Get Horizontal UI dimension of selected prefab (ui buttons are always in horizontal layout)
		Vector2 GetPrefabUIDimensions()
		{
			Vector2 prefabSize = Vector2.zero;

			//use rectTransform of the prefabe GameObject and the scale of the prefab as well so that we always get the actual size the button occupy
			Rect selectedButtonRectTransform = _SpawnButtonTemplatePrefab.transform.GetRectTransform().rect;
			Vector2 selectedButtonScale = _SpawnButtonTemplatePrefab.transform.localScale;

			prefabSize.x = selectedButtonRectTransform.width * selectedButtonScale.x;
			prefabSize.y = selectedButtonRectTransform.height * selectedButtonScale.y;
			return prefabSize;
		}

		public int GetCheapestSoldier()
		{
			// With no buttons this returns 1. With buttons but no soldier among them, it returns
			// Int32.MaxValue.
			if (_SpawnedButtons.Count == 0)
				return 1;

			int cheapest = Int32.MaxValue;

			foreach (var spawnedButton in _SpawnedButtons)
			{
				if (spawnedButton._Type == SelectedUnitTypeHelper.UnitType.eSoldier &&
				    spawnedButton._CommandPointsCost < cheapest)
					cheapest = spawnedButton._CommandPointsCost;
			}

			return cheapest;
		}
	}
}
