/*
 * Shows an integer in a Text label, can feed an Animator an int "value" and a bool "status", and
 * fills an icon slot with either a spawned prefab or a sprite. The animator, label and icon are
 * looked up by string ID through NewComponentsWithID. Awake does this lookup and binds the
 * animator controller, and both Initialize overloads repeat it outside play mode. SetValue(int,
 * bool) builds the text and hands off to SetValue(int, string, bool).
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Our.UI
{
	public class IntegerValueIndicatorWithStatusAndIconUI : ScreenComponentBase {
		#region Internal variables
		private const string TAG = "IntegerValueIndicatorUI: ";

		private Animator _Animator = null;

		private Text _ValueLabel = null;

		private RectTransform _Icon = null;

		/// <summary>
		/// Kept serialized so that an icon spawned while editing is still referenced later and can
		/// be destroyed by the next Initialize.
		/// </summary>
		[HideInInspector][SerializeField]
		private GameObject _IconInstance = null;
		#endregion


		#region Inspector parameters
		[SerializeField][RequiredComponentID(typeof(Animator), true)]
		protected string _AnimatorComponentID = "animator";

		[SerializeField][RequiredComponentID(typeof(Text), true)]
		protected string _ValueLabelComponentID = "value_label";

		[SerializeField][RequiredComponentID(typeof(RectTransform), true)][FormerlySerializedAs("_IconParentComponentID")]
		protected string _IconComponentID = "icon";

		[SerializeField] private bool _UseMetricFormat = false;
		#endregion

		
		#region Animators

		[System.Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
   		{
   			public GUIAnimatorIntProperty _Value = new GUIAnimatorIntProperty("value");
   			public GUIAnimatorBoolProperty _Status = new GUIAnimatorBoolProperty("status");

			protected override void RegisterProperties()
			{
				AddProperty(_Value);
				AddProperty(_Status);
			}
		}
		
		[SerializeField] private AnimatorController _AnimatorController = new AnimatorController();
		#endregion

		
		/// <summary>
		/// The animator lookup is skipped when its ID is empty, which leaves _Animator null so
		/// SetValue only writes the label; the label and icon are always looked up.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			if(! StringExtensions.IsEmptyOrNull(_AnimatorComponentID)) {
				_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			}

			_ValueLabel = (NewComponentsWithID.GetRegisteredComponent<Text>(_ValueLabelComponentID));
			_Icon = (NewComponentsWithID.GetRegisteredComponent<RectTransform>(_IconComponentID));
		}


		public Color ValueColor
		{
			get 
			{
				return _ValueLabel.color;
			}
			set 
			{
				_ValueLabel.color = value;
			}
		}


		public void Initialize(RectTransform iconPrefab)
		{
			// Update references if I'm not the part of view's prefab
			if(! Application.isPlaying) {
				UpdateComponentsWithID();
			}

			// Destroy previous instance of icon
			if(_IconInstance != null) {
				// Destroy is for play mode; in the editor the old icon is removed at once with
				// DestroyImmediate.
				if(Application.isPlaying) {
					Destroy(_IconInstance);
				} else {
					DestroyImmediate(_IconInstance);
				}
			}
			_IconInstance = null;
			
			// Spawn new icon
			if(iconPrefab != null)
			{
				_IconInstance = OurPrefabUtils.Instatiate(iconPrefab.gameObject) as GameObject;
				// Passing false keeps the prefab's local layout rather than its world position,
				// and the anchors then stretch it over the icon slot.
				_IconInstance.transform.SetParent(_Icon, false);
				_IconInstance.transform.GetRectTransform().SetAnchorsToFillParent();
			}
		}


		public void Initialize(Sprite icon)
		{
			// Update references if I'm not the part of view's prefab
			if(! Application.isPlaying) {
				UpdateComponentsWithID();
			}

			// Adds an Image to the icon slot if it has none, then sets its sprite.
			_Icon.gameObject.GetOrAddComponent<Image>().sprite = icon;
		}
		

		public void SetValue(int value, bool status)
		{
			string displayValue;
			if(_UseMetricFormat)
			{
				displayValue = BigNumberValueFormatter.Get().MetricPrefixFormat(value);
			}
			else
			{
				displayValue = value.ToString();
			}

			SetValue(value, displayValue, status);
		}

		/// <summary>
		/// The animator value and the shown text are separate, so a caller can animate on the raw
		/// number while showing any text.
		/// </summary>
		public void SetValue(int animatorValue, string displayValue, bool status)
		{
			if(_Animator != null)
			{
				_AnimatorController._Value.SetValue(animatorValue);
				_AnimatorController._Status.SetValue(status);
				_AnimatorController.FinishUpdate();
			}

			_ValueLabel.text = (displayValue);
		}

		
		protected void Awake()
		{
			UpdateComponentsWithID();

			if(_Animator != null) {
				_AnimatorController.Initialize(_Animator);
			}

			base.Awake();
		}
	}
}
