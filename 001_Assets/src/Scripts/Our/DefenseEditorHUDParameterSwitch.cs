/*
 * Switches this HUD's CanvasGroup flags and HUDScreen config flags between two profiles as the
 * military base mode changes. The inspector profile is applied when the mode becomes BaseDefense,
 * and a snapshot of the component values is restored on any other mode. OnEnable takes that
 * snapshot, but only when the base is not already in BaseDefense, and then subscribes to mode
 * changes. OnDisable unsubscribes. The components are written only when the mode changes, not when
 * the object is enabled.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
	[RequireComponent(typeof(HUDScreen))]
	[RequireComponent(typeof(CanvasGroup))]
	public class DefenseEditorHUDParameterSwitch : MonoBehaviour {
		private const string TAG = "DefenseEditorHUDParameterSwitch: ";
		
		/// <summary>
		/// Six flags. The first three mirror CanvasGroup and the last three mirror
		/// HUDScreen.ScreenConfig, in the order the copy methods use.
		/// </summary>
		[System.Serializable]
		public class Parameters {
			public bool _Interactable;
			public bool _BlocksRaycasts;
			public bool _IgnoreParentGroups;
			public bool _BlocksScreensBellow;
			public bool _AllowCameraDrag;
			public bool _AllowScreenTransition;
		};

		/// <summary>
		/// Profile set in the inspector and applied when the mode switches to BaseDefense.
		/// </summary>
		[SerializeField] protected Parameters _DefenseEditorHUDSettings;
		/// <summary>
		/// Snapshot restored on every non-BaseDefense mode. Its flags are all false until OnEnable
		/// first captures while outside BaseDefense.
		/// </summary>
		protected Parameters _OldDefenseEditorHUDSettings = new Parameters();


		void OnEnable() {
			// In BaseDefense the components may already carry the defense profile, so capturing
			// here would overwrite the snapshot with it.
			if (MilitaryBaseController.Get().BaseMode != MilitaryBaseController.MilitaryBaseMode.BaseDefense) {
				CopyParametersFromComponents();
			}
			// Subscribes after the capture, so the first mode change restores the values just
			// read.
			MilitaryBaseController.Get().OnBaseModeChanged += OnBaseModeChanged;
		}

		void OnDisable() {
			MilitaryBaseController.Get().OnBaseModeChanged -= OnBaseModeChanged;
		}

		/// <summary>
		/// Every mode other than BaseDefense falls to the else branch and restores the snapshot.
		/// </summary>
		void OnBaseModeChanged(MilitaryBaseController.MilitaryBaseMode newMode) {
			if (newMode == MilitaryBaseController.MilitaryBaseMode.BaseDefense)
			{
				CopyParametersToComponents(_DefenseEditorHUDSettings);
			}
			else
			{
				CopyParametersToComponents(_OldDefenseEditorHUDSettings);
			}
		}

		#region DATA SWITCH
		/// <summary>
		/// Writes straight into HUDScreen.ScreenConfig fields. This is the exact inverse of
		/// CopyParametersFromComponents, so the two must list the same six flags.
		/// </summary>
		private void CopyParametersToComponents(Parameters source) {
			CanvasGroup component_interactivity = GetComponent<CanvasGroup>();
			component_interactivity.interactable = source._Interactable;
			component_interactivity.blocksRaycasts = source._BlocksRaycasts;
			component_interactivity.ignoreParentGroups = source._IgnoreParentGroups;

			HUDScreen hudScreen = GetComponent<HUDScreen>();
			hudScreen.ScreenConfig._BlocksScreensBellow = source._BlocksScreensBellow;
			hudScreen.ScreenConfig._AllowCameraDrag = source._AllowCameraDrag;
			hudScreen.ScreenConfig._AllowScreenTransition = source._AllowScreenTransition;
		}

		private void CopyParametersFromComponents() {
			CanvasGroup component_interactivity = GetComponent<CanvasGroup>();
			_OldDefenseEditorHUDSettings._Interactable = component_interactivity.interactable;
			_OldDefenseEditorHUDSettings._BlocksRaycasts = component_interactivity.blocksRaycasts;
			_OldDefenseEditorHUDSettings._IgnoreParentGroups = component_interactivity.ignoreParentGroups;

			HUDScreen hudScreen = GetComponent<HUDScreen>();
			_OldDefenseEditorHUDSettings._BlocksScreensBellow = hudScreen.ScreenConfig._BlocksScreensBellow;
			_OldDefenseEditorHUDSettings._AllowCameraDrag = hudScreen.ScreenConfig._AllowCameraDrag;
			_OldDefenseEditorHUDSettings._AllowScreenTransition = hudScreen.ScreenConfig._AllowScreenTransition;
		}
		#endregion
	}
}
