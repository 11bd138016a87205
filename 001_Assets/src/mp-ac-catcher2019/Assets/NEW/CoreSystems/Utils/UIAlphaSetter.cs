/*
 * Forces a chosen alpha onto one UI Graphic and reapplies it on Awake, Start, OnEnable and after
 * animation properties are applied, in edit mode too, so an animated _AlphaValue reaches the
 * graphic.
 */
namespace Our
{
	using UnityEngine;
	using UnityEngine.UI;

	[ExecuteInEditMode]
	public class UIAlphaSetter : MonoBehaviour
	{
		private const string TAG = "UIAlphaSetter: ";

		[SerializeField, Tooltip("Graphic to change alpha value.")]
		private Graphic
			_Graphic;

		[SerializeField, Range(0.0f, 1.0f), Tooltip("Alpha value to be set to graphics.")]
		private float
			_AlphaValue = 1.0f;

		protected void Awake()
		{
			this.UpdateAlpha();
		}

		protected void Start()
		{
			this.UpdateAlpha();
		}

		protected void OnEnable()
		{
			this.UpdateAlpha();
		}

		protected void OnDidApplyAnimationProperties()
		{
			this.UpdateAlpha();
		}

		private void UpdateAlpha()
		{
			if (this._Graphic != null)
			{
				var color = this._Graphic.color;

				// Skips the write when the alpha already matches, so the color is not reassigned
				// every call.
				if (!Mathf.Approximately(color.a, this._AlphaValue))
				{
					color.a = this._AlphaValue;
					this._Graphic.color = color;
				}
			}
		}
	}
}
