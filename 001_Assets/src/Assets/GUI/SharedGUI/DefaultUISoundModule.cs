/*
 * Plays a click sound through TCSoundManager's GUI audio source for each new press reported by the
 * sibling TouchInputModule's _OnPointerEventProcessed event, which is subscribed only while
 * enabled. An object with DefaultUISoundOverride plays its own sound ID. Otherwise
 * _DefaultButtonPressSoundID plays, limited to Button objects when _AllowOnButtonsOnly is set.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Our.UI;

namespace Our
{
	[RequireComponent (typeof(TouchInputModule))]
	public class DefaultUISoundModule : MonoBehaviour {
		private const string TAG = "DefaultUISoundModule: ";

		private GameObject _LastPointerPressObject = null;
		private float _LastPointerPressTime = 0.0f;

		[SerializeField]
		protected string _DefaultButtonPressSoundID = "button_click";

		[SerializeField]
		protected bool _AllowOnButtonsOnly = true;

		private void OnEnable() {
			_LastPointerPressObject = null;
			GetOurInputModule()._OnPointerEventProcessed += OnPointerEventProcessed;
		}

		private void OnDisable() {
			GetOurInputModule ()._OnPointerEventProcessed -= OnPointerEventProcessed;
			_LastPointerPressObject = null;
		}

		private void OnPointerEventProcessed(PointerEventData pointerEvent) {
			if (pointerEvent.pointerPress != null) {
				// A report with the same object and clickTime as the last sounded press is the
				// same press again, so it stays silent.
				if (pointerEvent.pointerPress == _LastPointerPressObject && pointerEvent.clickTime == _LastPointerPressTime) {
					return;
				}
				_LastPointerPressObject = pointerEvent.pointerPress;
				_LastPointerPressTime = pointerEvent.clickTime;

				DefaultUISoundOverride soundComponent = 
					pointerEvent.pointerPress.GetComponent<DefaultUISoundOverride>();

				if (soundComponent != null) {
					TCSoundManager.Get().GuiAudioSource.PlayClip(soundComponent.GetSoundID());
				}
				else {
					Button button = pointerEvent.pointerPress.GetComponent<Button> ();
					// With _AllowOnButtonsOnly off, any pressed object gets the default sound.
					if (!_AllowOnButtonsOnly || (button != null)) {
						TCSoundManager.Get().GuiAudioSource.PlayClip(_DefaultButtonPressSoundID);
					}
				}
			}
		}

		private TouchInputModule GetOurInputModule() {
			TouchInputModule component = GetComponent<TouchInputModule> ();
			if (component == null) {
				Debug.LogError (TAG + "TouchInputModule not found!");
			}
			return component;
		}
	}
}
