/*
 * Finds components by a string ID under a root, binds click actions to buttons registered on a
 * screen's NewRequiredComponentsWithID, and holds immediate-mode GUI helpers for drawing sprites
 * and a search bar. ID lookup first trusts explicit ComponentWithID markers and only falls back to
 * game object names when no marker matches. Drawing goes from a sprite, to its texture
 * coordinates, to a layout rect fixed to the texture's aspect ratio.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Our
{
	public static class UnityGuiUtils
	{
		private const string TAG = "UnityGuiUtils: ";


		//******************************************
		/// <summary>
		/// Finds the component with the given ID under the root (root included): the component a <see cref="ComponentWithID"/>
		/// names with this ID, else the component of type T on a game object named by the ID.
		/// </summary>
		public static T GetComponentWithID<T>(this GameObject root, string ID) where T : Component
		{
			List<Component> components = GetComponentsWithID(root, ID, typeof(T), false);
			// Takes the first match in the order of GetComponentsInChildren, which puts the root
			// before its descendants.
			return components.Count > 0 ? (T)components[0] : null;
		}
		//------------------------------------------
		public static List<Component> GetComponentsWithID(GameObject root, string ID, Type type, bool childrenOnly)
		{
			List<Component> components = new List<Component>();
			// A null root or an empty ID gives an empty list, never null.
			if (root == null || string.IsNullOrEmpty(ID))
				return components;

			// Inactive objects are searched too. With childrenOnly, a marker on the root itself is
			// skipped.
			foreach (ComponentWithID componentWithID in root.GetComponentsInChildren<ComponentWithID>(true))
			{
				if (componentWithID.ID != ID || (childrenOnly && componentWithID.gameObject == root))
					continue;

				// The marker's referenced component is used when it has the wanted type; otherwise
				// the first component of that type on the marker's own object is used.
				Component component = type.IsInstanceOfType(componentWithID.Component) ? componentWithID.Component : componentWithID.GetComponent(type);
				if (component != null)
					components.AddWithoutDuplicate(component);
			}

			// Name matching runs only when no marker matched, so one marked object hides every
			// object that merely carries the ID as its name.
			if (components.Count > 0)
				return components;

			foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
			{
				if (child.name != ID || (childrenOnly && child.gameObject == root))
					continue;

				Component component = child.GetComponent(type);
				if (component != null)
					components.Add(component);
			}

			return components;
		}


		//******************************************
		public static void BindButton(this Component screen, string buttonID, System.Action onClicked)
		{
			// The screen must carry a NewRequiredComponentsWithID, or this throws. Each call adds
			// one more listener, so binding twice makes one click run the action twice.
			Button button = screen.GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<Button>(buttonID);
			if (button != null)
			{
				button.onClick.AddListener(new UnityEngine.Events.UnityAction(onClicked));
				// Binding also shows the button.
				button.gameObject.SetActive(true);
			}
		}
		//------------------------------------------
		public static void UnBindButton(this Component screen, string buttonID)
		{
			Button button = screen.GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<Button>(buttonID);
			if (button != null)
			{
				// Removes every runtime listener on the button, including ones added elsewhere;
				// the button stays active.
				button.onClick.RemoveAllListeners();
			}
		}
		//------------------------------------------
		public static void BindButtons(Component screen, string buttonID, System.Action onClicked)
		{
			List<Button> buttons = screen.GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponents<Button>(buttonID);
			if (buttons != null)
			{
				foreach (Button button in buttons)
				{
					button.onClick.AddListener(new UnityEngine.Events.UnityAction(onClicked));
					button.gameObject.SetActive(true);
				}
			}
		}
		//------------------------------------------
		public static void UnBindButtons(Component screen, string buttonID)
		{
			List<Button> buttons = screen.GetComponent<NewRequiredComponentsWithID>().GetRegisteredComponents<Button>(buttonID);
			if (buttons != null)
			{
				foreach (Button button in buttons)
					button.onClick.RemoveAllListeners();
			}
		}


		//******************************************
		/// <summary>Screen position in pixels to position relative to the screen size (0..1).</summary>
		public static Vector2 AbsoluteToRelative(Vector2 screenPosition)
		{
			// For example, (540, 960) on a 1080×1920 screen gives (0.5, 0.5).
			return new Vector2(screenPosition.x / Screen.width, screenPosition.y / Screen.height);
		}
		//------------------------------------------
		/// <summary>World position seen by the camera to the pixel position on a screen space canvas.</summary>
		public static Vector2 TransformWorldPosToCanvas(Camera camera, Vector3 worldPosition)
		{
			// WorldToScreenPoint gives pixels from the bottom left; the depth in z is dropped by
			// the conversion to Vector2.
			return camera.WorldToScreenPoint(worldPosition);
		}
		//------------------------------------------
		/// <summary>Position of the transform expressed in the local space of the parent.</summary>
		public static Vector3 TransformWorldPosToParentRelativePos(this Transform transform, Transform parent)
		{
			return parent.InverseTransformPoint(transform.position);
		}
		//------------------------------------------
		public static void DrawSprite(Sprite sprite)
		{
			// Draws at the sprite's size in pixels.
			DrawSprite(sprite, sprite.rect.width, sprite.rect.height);
		}
		//------------------------------------------
		public static void DrawSprite(Sprite sprite, float width, float height)
		{
			DrawSubTexture(sprite.texture, width, height, sprite.CalcTexCoords(), true);
		}
		//------------------------------------------
		public static void DrawSubTexture(Texture2D texture, float width, float height, Rect texCoords, bool fixAspectRatio)
		{
			// GUILayoutUtility.GetRect reserves the space in the current GUILayout group, so this
			// call must come during OnGUI inside layout.
			DrawSubTexture(texture, GUILayoutUtility.GetRect(width, height), texCoords, fixAspectRatio);
		}
		//------------------------------------------
		public static void DrawSubTexture(Texture2D texture, Rect rect, Rect texCoords, bool fixAspectRatio)
		{
			if (fixAspectRatio)
				rect = rect.FixAspectRatio(texture.CalcRectFromTexCoords(texCoords), false);

			GUI.DrawTextureWithTexCoords(rect, texture, texCoords);
		}
		//------------------------------------------
		/// <summary>A search field with a clear button; returns the edited search string.</summary>
		public static string DrawSearchBar(string searchString)
		{
			GUILayout.BeginHorizontal();
			// A fixed 200×18 field; the "x" button next to it clears the text.
			searchString = GUI.TextField(GUILayoutUtility.GetRect(200.0f, 18.0f), searchString);
			if (GUILayout.Button("x", GUILayout.Width(20.0f)))
				searchString = string.Empty;
			GUILayout.EndHorizontal();
			return searchString;
		}
		//------------------------------------------
		public static string GetFormattedTimeString(int seconds)
		{
			// A countdown string; for example, 75 gives "1:15" and 3725 gives "1:02:05".
			return TimeUtils.FormatDynamicTime(seconds);
		}
	}
}
