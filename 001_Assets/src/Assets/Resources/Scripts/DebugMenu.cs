/*
 * Builds and draws an immediate-mode debug menu as a tree of named groups, each holding sliders,
 * buttons and checkboxes that read and write their values through caller-supplied delegates.
 * DebugMenu is a persistent single instance that owns the root group and forwards add, get and
 * remove calls to it, using the root when the caller passes a null group. On each OnGUI pass while
 * DebugManager.Visible is true, Draw runs on the root: it stacks the root's enabled items in
 * columns, then recursively draws each active child group one column further right. Clicking a
 * group header toggles that group and closes its siblings. DebugManager.Get() must already return
 * an instance with a DebugConfig before the menu or any group is constructed.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Our
{
	[RequireComponent(typeof(DebugManager))]
	public class DebugMenu : MonoBehaviour
	{
		/// <summary>
		/// The checkbox delegates receive the checkbox's own name, so one getter and setter pair
		/// can serve several checkboxes.
		/// </summary>
		public delegate void OnButtonDelegate();
		public delegate float GetSliderValueDelegate();
		public delegate void SetSliderValueDelegate(float newValue);
		public delegate bool GetCheckboxValueDelegate(string checkboxName);
		public delegate void SetCheckboxValueDelegate(string checkboxName, bool newValue);

		/// <summary>
		/// Items start disabled; the group Add methods switch them on, and Draw skips disabled
		/// items without counting them toward a column.
		/// </summary>
		public class Item
		{
			public string _Name = string.Empty;
			public bool enabled = false;
		}

		/// <summary>
		/// _Min and _Max are the range handed to GUI.HorizontalSlider, and the getter is read each
		/// frame, so the slider follows outside changes to the value.
		/// </summary>
		public class Slider : Item
		{
			public GetSliderValueDelegate _GetValueDelegate;
			public SetSliderValueDelegate _SetValueDelegate;
			public float _Min = 0;
			public float _Max = 1;

			public Slider(string name, float min, float max, GetSliderValueDelegate getValueDelegate, SetSliderValueDelegate setValueDelegate)
			{
				_Name = name;
				_Min = min;
				_Max = max;
				_SetValueDelegate = setValueDelegate;
				_GetValueDelegate = getValueDelegate;
			}
		}

		public class Button : Item
		{
			public OnButtonDelegate _Delegate;

			public Button(string name, OnButtonDelegate del)
			{
				_Name = name;
				_Delegate = del;
			}
		}

		public class Checkbox : Item
		{
			public GetCheckboxValueDelegate _GetValueDelegate;
			public SetCheckboxValueDelegate _SetValueDelegate;

			public Checkbox(string name, GetCheckboxValueDelegate getDelegate, SetCheckboxValueDelegate setDelegate)
			{
				_Name = name;
				_GetValueDelegate = getDelegate;
				_SetValueDelegate = setDelegate;
			}
		}

		/// <summary>
		/// Root of the tree, built in Awake with no parent and marked active so Draw always renders
		/// it; every call that takes a null group falls back to it.
		/// </summary>
		public DebugMenuGroup _DefaultGroup;
		protected const string TAG = "DebugMenu: ";

		protected static DebugMenu _Instance;
		public static DebugMenu Get()
		{
			return _Instance;
		}

		private DebugConfig _DebugConfig;

		private void Awake()
		{
			// A second instance destroys its whole GameObject, including the DebugManager that
			// RequireComponent keeps alongside it, and returns before the root group is built.
			if (_Instance != null)
			{
				Debug.Log("DebugMenu: Instance already exists!");
				DestroyImmediate(this.gameObject);
				return;
			}
			else
			{
				_Instance = this;
			}

			DontDestroyOnLoad(gameObject);

			_DefaultGroup = new DebugMenuGroup(null, "DefaultGroup");
			_DefaultGroup.enabled = true;
			_DefaultGroup._Active = true;

			// Throws if DebugManager.Get() is still null at this point, because the root group
			// constructor above also dereferences it.
			_DebugConfig = DebugManager.Get().DebugConfig;

			// State the component is disabled by default
			enabled = false;
		}

		private void OnEnable()
		{
			// While the menu component is enabled, DebugManager turns off the current EventSystem
			// so clicks on the menu do not also reach the game UI; OnDisable hands input back.
			DebugManager.Get().DisableInput();
		}

		private void OnDisable()
		{
			DebugManager.Get().EnableInput();
		}

		private void OnGUI()
		{
			// A lower depth draws on top of other OnGUI content; it is set before the visibility
			// check so it applies on every pass.
			GUI.depth = -1;

			if (!DebugManager.Visible)
			{
				return;
			}
			_DefaultGroup.Draw(Screen.width * _DebugConfig.MenuPosition.x);
		}

		// Return group from the default menu group.
		public DebugMenuGroup GetGroup(string name)
		{
			return _DefaultGroup.GetGroup(name);
		}

		// Iteratively search group from the default menu group.
		public DebugMenuGroup FindGroup(string name)
		{
			return _DefaultGroup.FindGroup(name);
		}

		/// <summary>
		/// Group names are unique per parent, so calling this twice with the same name returns the
		/// group created the first time.
		/// </summary>
		public DebugMenuGroup AddGroup(string newGroupName)
		{
			return AddGroup(null, newGroupName);
		}

		public DebugMenuGroup AddGroup(DebugMenuGroup group, string newGroupName)
		{
			if (group == null)
			{
				group = _DefaultGroup;
			}

			return group.AddGroup(newGroupName);
		}

		/// <summary>
		/// Opening a group first deactivates every child of its parent, recursively, so sibling
		/// groups and their open descendants close. Closing only clears this group's flag and
		/// leaves its own children as they were.
		/// </summary>
		public void ToggleGroup(DebugMenuGroup group)
		{
			bool active = group._Active;
			if (!active && group._Parent != null)
			{
				group._Parent.DeactivateAllChildren();
			}

			group._Active = !active;
		}

		public Slider AddSlider(DebugMenuGroup group, string itemName, float min, float max, GetSliderValueDelegate getValueDelegate, SetSliderValueDelegate setValueDelegate)
		{
			if (group == null)
			{
				group = _DefaultGroup;
			}

			return group.AddSlider(itemName, min, max, getValueDelegate, setValueDelegate);
		}

		public Button AddButton(DebugMenuGroup group, string itemName, OnButtonDelegate onButtonDelegate)
		{
			if (group == null)
			{
				group = _DefaultGroup;
			}
			return group.AddButton(itemName, onButtonDelegate);
		}

		public Checkbox AddCheckbox(DebugMenuGroup group, string itemName, GetCheckboxValueDelegate getValueDelegate, SetCheckboxValueDelegate setValueDelegate)
		{
			if (group == null)
			{
				group = _DefaultGroup;
			}

			return group.AddCheckbox(itemName, getValueDelegate, setValueDelegate);
		}

		public T GetItem<T>(DebugMenuGroup group, string itemName) where T : Item
		{
			if (group == null)
			{
				group = _DefaultGroup;
			}
			return group.GetItem<T>(itemName);
		}

		/// <summary>
		/// Searches only the given group's own list by name; for nested lookup, find the group
		/// first with FindGroup.
		/// </summary>
		public void RemoveItem<T>(DebugMenuGroup group, string itemName) where T : Item
		{
			if (group == null)
			{
				group = _DefaultGroup;
			}

			group.RemoveItem<T>(itemName);
		}

		public void RemoveItem<T>(T item) where T : Item
		{
			_DefaultGroup.RemoveItem<T>(item);
		}
	}

	/// <summary>
	/// One node of the menu tree. The lists keep items in insertion order, and Draw renders them in
	/// this order: group headers, then sliders, then buttons, then checkboxes.
	/// </summary>
	public class DebugMenuGroup
	{
		public string _Name = string.Empty;
		public bool _Active = false;
		public bool enabled = true;
		public DebugMenuGroup _Parent;

		/// <summary>
		/// The styles are static and shared by every group, so the per-group text colour in Draw is
		/// reassigned before each header button is drawn.
		/// </summary>
		protected static GUIStyle _ButtonStyle = null;
		protected static GUIStyle _CheckboxGuiStyle = null;
		protected static GUIStyle _GroupStyle = null;

		public static GUIStyle ButtonStyle
		{
			get { return _ButtonStyle; }
		}

		private List<DebugMenuGroup> _Groups;
		private List<DebugMenu.Slider> _Sliders;
		private List<DebugMenu.Button> _Buttons;
		private List<DebugMenu.Checkbox> _Checkboxes;

		/// <summary>
		/// Shared by all groups and overwritten by each constructor with the same DebugManager
		/// config.
		/// </summary>
		protected static DebugConfig _DebugConfig;
		protected static GUIStyle _GuiStyle;

		public DebugMenuGroup(DebugMenuGroup parent, string name)
		{
			_Parent = parent;
			_Name = name;

			_Groups = new List<DebugMenuGroup>();
			_Sliders = new List<DebugMenu.Slider>();
			_Buttons = new List<DebugMenu.Button>();
			_Checkboxes = new List<DebugMenu.Checkbox>();

			_DebugConfig = DebugManager.Get().DebugConfig;
			_GuiStyle = _DebugConfig.GetConfiguredGuiStyle();
		}

		protected string TAG()
		{
			return "DebugMenu." + _Name;
		}

		public void Draw(float posX)
		{
			// posY starts at the configured top and grows by one row plus a 1-pixel gap before
			// each item, so the first item sits one row below MenuPosition.y.
			int _LinesUsed = 0;
			int _ItemsDrawn = 0;
			float menuWidth = Screen.width * _DebugConfig.MenuDimensions.x;
			float menuItemHeight = _GuiStyle.lineHeight * _DebugConfig.MenuDimensions.y;
			float posY = Screen.height * _DebugConfig.MenuPosition.y;

			CheckStyles();

			foreach (DebugMenuGroup group in _Groups)
			{
				//Don't draw or count disabled items
				if (!group.enabled)
				{
					continue;
				}

				_ItemsDrawn++;

				// When the count passes MenuMaxItemsPerColumn, drawing moves one column right and
				// back to the top. With a limit of 3, the fourth item goes to a new column.
				if (++_LinesUsed > _DebugConfig.MenuMaxItemsPerColumn)
				{
					_LinesUsed = 0;
					posX += menuWidth + 1f;
					posY = Screen.height * _DebugConfig.MenuPosition.y;
				}

				posY += menuItemHeight + 1f;

				//Normal draw
				_GroupStyle.normal.textColor = (!group._Active) ? _DebugConfig.MenuGroupColor : _DebugConfig.MenuActiveGroupColor;
				_GroupStyle.hover.textColor = (!group._Active) ? _DebugConfig.MenuGroupColor : _DebugConfig.MenuActiveGroupColor;

				if (GUI.Button(new Rect(posX, posY, menuWidth, menuItemHeight), group._Name, _GroupStyle))
				{
					DebugMenu.Get().ToggleGroup(group);
				}
			}

			foreach (DebugMenu.Slider slider in _Sliders)
			{
				//Don't draw or count disabled items
				if (!slider.enabled)
				{
					continue;
				}

				_ItemsDrawn++;

				if (++_LinesUsed > _DebugConfig.MenuMaxItemsPerColumn)
				{
					_LinesUsed = 0;
					posX += menuWidth + 1f;
					posY = Screen.height * _DebugConfig.MenuPosition.y;
				}

				posY += menuItemHeight + 1f;

				//Get left aligned style
				var style = new GUIStyle(_ButtonStyle);
				// A copy is made so the left alignment does not leak into the shared button style
				// used by buttons and the Dev switch.
				style.alignment = TextAnchor.UpperLeft;
				//Draw the label
				GUI.Label(new Rect(posX + 1f, posY, menuWidth, menuItemHeight), (slider._Name + ": " + slider._GetValueDelegate().ToString("F2")), style);

				//Draw slider
				float currentValue = slider._GetValueDelegate();
				// The slider sits under its label, one line height down, and takes a third of the
				// row height; the setter runs only when the user actually moved it.
				float newValue = GUI.HorizontalSlider(new Rect(posX, posY + _GuiStyle.lineHeight + 1f, menuWidth, menuItemHeight/3), currentValue, slider._Min, slider._Max);
				if (newValue != currentValue)
				{
					slider._SetValueDelegate(newValue);
				}
			}

			foreach (DebugMenu.Button button in _Buttons)
			{
				//Don't draw or count disabled items
				if (!button.enabled)
				{
					continue;
				}

				_ItemsDrawn++;

				if (++_LinesUsed > _DebugConfig.MenuMaxItemsPerColumn)
				{
					_LinesUsed = 0;
					posX += menuWidth + 1f;
					posY = Screen.height * _DebugConfig.MenuPosition.y;
				}
				posY += menuItemHeight + 1f;

				if (GUI.Button(new Rect(posX, posY, menuWidth, menuItemHeight), button._Name, _ButtonStyle))
				{
					button._Delegate();
				}
			}

			foreach (DebugMenu.Checkbox checkbox in _Checkboxes)
			{
				//Don't draw or count disabled items
				if (!checkbox.enabled)
				{
					continue;
				}

				_ItemsDrawn++;

				if (++_LinesUsed > _DebugConfig.MenuMaxItemsPerColumn)
				{
					_LinesUsed = 0;
					posX += menuWidth + 1f;
					posY = Screen.height * _DebugConfig.MenuPosition.y;
				}
				posY += menuItemHeight + 1f;

				//Draw dummy button for better look
				GUI.Label(new Rect(posX + 1f, posY, menuWidth, menuItemHeight), (string.Empty), _ButtonStyle);

				// The toggle is inset 5% horizontally and 15% vertically inside the blank
				// button-styled label drawn just before it. The getter is read again after
				// drawing, so the setter fires only on a real change.
				bool newValue = GUI.Toggle(new Rect(posX + (menuWidth * 0.05f), posY + menuItemHeight * 0.15f, menuWidth * 0.95f, menuItemHeight * 0.85f), checkbox._GetValueDelegate(checkbox._Name), ("  " + checkbox._Name), _CheckboxGuiStyle);
				if (checkbox._GetValueDelegate(checkbox._Name) != newValue)
				{
					checkbox._SetValueDelegate(checkbox._Name, newValue);
				}
			}

			// Counts every child group here, enabled or not, so a group with any children is never
			// removed by the check below.
			for (int i = 0; i < _Groups.Count; ++i)
			{
				_ItemsDrawn++;
				if (_Groups[i]._Active)
				{
					// Each active child is drawn starting one column to the right of the current
					// posX, which already includes any column wraps made above.
					posX += menuWidth + 1f;
					_Groups[i].Draw(posX);
				}
			}

			// A non-root group with no children and no enabled items removes itself from its
			// parent during drawing.
			if (_ItemsDrawn == 0 && _Parent != null)
			{
				_Parent.RemoveGroup(this);
			}
		}

		/// <summary>
		/// Each style is built once, on first use, from the current GUI skin. Both callers run it
		/// inside OnGUI, the only place GUI.skin is available; the fonts and colours come from the
		/// configured style.
		/// </summary>
		public static void CheckStyles()
		{
			if (_GroupStyle == null)
			{
				_GroupStyle = new GUIStyle(GUI.skin.button);
				_GroupStyle.font = _GuiStyle.font;
				_GroupStyle.fontSize = _GuiStyle.fontSize;
				_GroupStyle.normal.textColor = _GuiStyle.normal.textColor;
				_GroupStyle.hover.textColor = _GuiStyle.hover.textColor;
			}

			if (_ButtonStyle == null)
			{
				_ButtonStyle = new GUIStyle(GUI.skin.button);
				_ButtonStyle.font = _GuiStyle.font;
				_ButtonStyle.fontSize = _GuiStyle.fontSize;
				_ButtonStyle.normal.textColor = _GuiStyle.normal.textColor;
				_ButtonStyle.hover.textColor = _GuiStyle.hover.textColor;
			}

			if (_CheckboxGuiStyle == null)
			{
				_CheckboxGuiStyle = new GUIStyle(GUI.skin.toggle);
				_CheckboxGuiStyle.font = _GuiStyle.font;
				_CheckboxGuiStyle.fontSize = _GuiStyle.fontSize;
				_CheckboxGuiStyle.normal.textColor = _GuiStyle.normal.textColor;
				_CheckboxGuiStyle.hover.textColor = _GuiStyle.hover.textColor;
			}
		}

		// Returns Debug.Slider that has min-max float limits and updated with delegates.
		public DebugMenu.Slider AddSlider(string name, float min, float max, DebugMenu.GetSliderValueDelegate getValueDelegate, DebugMenu.SetSliderValueDelegate setValueDelegate)
		{
			// Names must be unique among sliders in this group: a duplicate logs a warning and
			// returns null, so callers that use the returned item must handle null.
			var existingSlider = GetItem<DebugMenu.Slider>(name);
			if (existingSlider != null)
			{
				Debug.LogWarning(TAG() + "Already contains a DebugMenu.Slider " + name);
				return null;
			}

			DebugMenu.Slider slider = new DebugMenu.Slider(name, min, max, getValueDelegate, setValueDelegate);
			slider.enabled = true;
			_Sliders.Add(slider);

			return slider;
		}

		//Returns created button in debug menu.
		public DebugMenu.Button AddButton(string name, DebugMenu.OnButtonDelegate onButtonDelegate)
		{
			var existingButton = GetItem<DebugMenu.Button>(name);
			if (existingButton != null)
			{
				Debug.LogWarning(TAG() + "Already contains a DebugMenu.Button " + name);
				return null;
			}

			DebugMenu.Button button = new DebugMenu.Button(name, onButtonDelegate);
			button.enabled = true;
			_Buttons.Add(button);

			return button;
		}

		public DebugMenu.Checkbox AddCheckbox(string name, DebugMenu.GetCheckboxValueDelegate getValueDelegate, DebugMenu.SetCheckboxValueDelegate setValueDelegate)
		{
			var existingCheckbox = GetItem<DebugMenu.Checkbox>(name);
			if (existingCheckbox != null)
			{
				Debug.LogWarning(TAG() + "Already contains a DebugMenu.Checkbox " + name);
				return null;
			}

			DebugMenu.Checkbox checkbox = new DebugMenu.Checkbox(name, getValueDelegate, setValueDelegate);
			checkbox.enabled = true;
			_Checkboxes.Add(checkbox);

			return checkbox;
		}

		/// <summary>
		/// Returns null for a null or empty name. The exact type T selects one of the three lists,
		/// then a linear search returns the first item whose name matches.
		/// </summary>
		public T GetItem<T>(string name) where T : DebugMenu.Item
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			System.Type itemType = typeof(T);
			List<T> items;
			if (itemType == typeof(DebugMenu.Button))
			{
				items = _Buttons as List<T>;
			}
			else if (itemType == typeof(DebugMenu.Slider))
			{
				items = _Sliders as List<T>;
			}
			else if (itemType == typeof(DebugMenu.Checkbox))
			{
				items = _Checkboxes as List<T>;
			}
			else
			{
				Debug.LogWarning(TAG() + "Unknown item type in GetItem.");
				return null;
			}

			foreach (T item in items)
			{
				if (item._Name == name)
				{
					return item;
				}
			}

			return null;
		}

		// Don't use inside of a foreach loop!
		public void RemoveItem<T>(string name) where T : DebugMenu.Item
		{
			RemoveItem<T>(GetItem<T>(name));
		}

		/// <summary>
		/// The list is chosen by the exact type T, as in GetItem. When removal from this group's
		/// own list returns false, the same item is passed on to every child group.
		/// </summary>
		public void RemoveItem<T>(T item) where T : DebugMenu.Item
		{
			if (item == null)
			{
				return;
			}

			System.Type itemType = typeof(T);
			bool foundItem = false;
			if (itemType == typeof(DebugMenu.Button))
			{
				if (!(_Buttons as List<T>).Remove(item))
				{
					foundItem = true;
				}
			}
			else if (itemType == typeof(DebugMenu.Slider))
			{
				if (!(_Sliders as List<T>).Remove(item))
				{
					foundItem = true;
				}
			}
			else if (itemType == typeof(DebugMenu.Checkbox))
			{
				if (!(_Checkboxes as List<T>).Remove(item))
				{
					foundItem = true;
				}
			}
			else
			{
				Debug.LogWarning(TAG() + "Unknown item type in RemoveItem.");
				return;
			}

			if (foundItem)
			{
				foreach (DebugMenuGroup group in _Groups)
				{
					group.RemoveItem<T>(item);
				}
			}
		}

		// Returns group in the group list. Doesn't goes into child groups.
		// Should mostly used in DebugMenu itself.
		public DebugMenuGroup GetGroupUnsafe(string name)
		{
			// Checks direct children only, compares names exactly, and returns the first match or
			// null, without logging.
			for (int i = 0; i < _Groups.Count; ++i)
			{
				if (_Groups[i]._Name == name)
				{
					return _Groups[i];
				}
			}

			return null;
		}

		// Get the group with the specified name (error if doesn't contain the group).
		// Doesn't goes into child groups.
		public DebugMenuGroup GetGroup(string name)
		{
			var group = GetGroupUnsafe(name);
			if (group == null)
			{
				// Logs the error but still returns null, so callers must check the result.
				Debug.LogError(TAG() + "Group \"" + name + "\" does not exist!");
			}

			return group;
		}

		// Find some existing group or child groups with specified name.
		public DebugMenuGroup FindGroup(string name)
		{
			// If group doesn't exist, search in child groups...
			var group = GetGroupUnsafe(name);
			if (group == null)
			{
				// Depth-first: all direct children are checked by name before descending, then
				// each child subtree is searched in order, returning the first hit.
				for (int i = 0; i < _Groups.Count; ++i)
				{
					group = _Groups[i].FindGroup(name);
					if (group != null)
					{
						return group;
					}
				}
			}

			return group;
		}

		// Return or create a group with the specified name.
		public DebugMenuGroup AddGroup(string name)
		{
			var existingGroup = GetGroupUnsafe(name);
			if (existingGroup == null)
			{
				// The new group gets this group as parent, which lets ToggleGroup close its
				// siblings and lets Draw remove it when it ends up empty.
				existingGroup = new DebugMenuGroup(this, name);
				_Groups.Add(existingGroup);
			}

			return existingGroup;
		}

		public void RemoveGroup(DebugMenuGroup group)
		{
			_Groups.Remove(group);
		}

		public void DeactivateAllChildren()
		{
			for (int i = 0; i < _Groups.Count; ++i)
			{
				// Clears the flag on every descendant, not only direct children, so reopening a
				// parent later shows none of its old subgroups open.
				_Groups[i]._Active = false;
				_Groups[i].DeactivateAllChildren();
			}
		}
	}
}
