/*
 * Drives one property readout: a rounded value label, a floating change label showing next minus
 * current, and up to two fill-image bars for the current and next value. Each value is either a
 * single number or a pair of numbers, carried in the nested Value struct. The public
 * SetValue(Value...) checks that all four values have the same count and routes to the float path
 * or the pair path. Both paths format text through FormatValue and FormatValueChange and fill the
 * bars through SetProgress. Awake resolves the labels and images by component ID and then blanks
 * the display, so IDs must resolve before any SetValue call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class PropertyIndicatorWithProgressAndValueChange : MonoBehaviour
	{
		private const string TAG = "PropertyIndicatorWithProgressAndValueChange: ";

		/// <summary>
		/// One or two floats plus a count of how many are meaningful: 0 means unset, 1 means single
		/// (both fields hold the same number), 2 means a pair shown as "a x b".
		/// </summary>
		public struct Value
		{
			public float _Value1;
			public float _Value2;
			/// <summary>
			/// Every method here branches on this count, and any count other than 1 or 2 is treated
			/// as unset.
			/// </summary>
			public int _ValueCount;

			//-----------------------------------------------------------------------------
			public Value(float value) : this()
			{
				// The `: this()` initializer zeroes every field first, which lets the struct call
				// SetValue on itself inside its constructor.
				SetValue(value);
			}

			//-----------------------------------------------------------------------------
			public Value(float value1, float value2) : this()
			{
				SetValue(value1, value2);
			}

			/// <summary>
			/// A default struct with count 0: IsSet is false, CalcAvg returns NaN and IsZero
			/// returns true.
			/// </summary>
			public static Value _NoValue = new Value();

			//-----------------------------------------------------------------------------
			public bool IsSet
			{
				get { return _ValueCount > 0; }
			}

			//-----------------------------------------------------------------------------
			public void SetValue(float value)
			{
				_Value1 = value;
				_Value2 = value;
				_ValueCount = 1;
			}

			//-----------------------------------------------------------------------------
			public void SetValue(float value1, float value2)
			{
				_Value1 = value1;
				_Value2 = value2;
				_ValueCount = 2;
			}

			//-----------------------------------------------------------------------------
			public Value Min(Value rhs)
			{
				// Takes the minimum of each component and the larger of the two counts. A single 5
				// is stored as (5, 5), so Min with the pair (3, 8) gives (3, 5) with count 2.
				return new Value
				{
					_Value1 = Mathf.Min(_Value1, rhs._Value1),
					_Value2 = Mathf.Min(_Value2, rhs._Value2),
					_ValueCount = Mathf.Max(_ValueCount, rhs._ValueCount),
				};
			}

			//-----------------------------------------------------------------------------
			public Value Max(Value rhs)
			{
				return new Value
				{
					_Value1 = Mathf.Max(_Value1, rhs._Value1),
					_Value2 = Mathf.Max(_Value2, rhs._Value2),
					_ValueCount = Mathf.Max(_ValueCount, rhs._ValueCount),
				};
			}

			//-----------------------------------------------------------------------------
			public float CalcAvg()
			{
				// Reduces a value to one number for the progress bars, e.g. the pair (10, 30)
				// gives 20. An unset value gives NaN.
				switch (_ValueCount)
				{
				case 1:
					return _Value1;
				case 2:
					return (_Value1 + _Value2) * 0.5f;
				default:
					return float.NaN;
				}
			}

			//-----------------------------------------------------------------------------
			public bool IsZero()
			{
				switch (_ValueCount)
				{
				case 1:
					return Mathf.Approximately(_Value1, 0);
				case 2:
					return
						Mathf.Approximately(_Value1, 0) &&
						Mathf.Approximately(_Value2, 0);
				default:
					// An unset value counts as zero, so FormatValueChangePair shows nothing for
					// it.
					return true;
				}
			}

			//-----------------------------------------------------------------------------
			public static implicit operator Value(float value)
			{
				// Lets a plain float go wherever a Value is expected, with count 1. This is how
				// the float result at the FormatValue call in the float SetValue becomes a Value.
				return new Value(value);
			}

			//-----------------------------------------------------------------------------
			public static Value operator *(Value value, float multiplier)
			{
				// The struct arrives by value, so scaling this copy leaves the caller's value
				// untouched. The count is kept.
				value._Value1 *= multiplier;
				value._Value2 *= multiplier;
				return value;
			}

			//-----------------------------------------------------------------------------
			public static Value operator -(Value lhs, Value rhs)
			{
				// A count mismatch only logs a warning. The subtraction still runs component by
				// component and keeps the larger count, e.g. (10, 20) - (4, 5) gives (6, 15).
				if (lhs._ValueCount != rhs._ValueCount)
				{
					Debug.LogWarning(TAG + "Value counts doesn't match!");
				}

				Value result = lhs;
				result._Value1 -= rhs._Value1;
				result._Value2 -= rhs._Value2;
				result._ValueCount = Mathf.Max(lhs._ValueCount, rhs._ValueCount);

				return result;
			}
		} // struct Value

		// Value caption (may be empty, if none):
		private Text _ValueLabel;
		/// <summary>
		/// ID strings that NewComponentsWithID uses to find the actual Text and Image components in
		/// UpdateComponentsWithID.
		/// </summary>
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Text), true)]
		protected string _ValueLabelComponentID = "property_value_label";

		// Value floating caption:
		private Text _ValueChangeLabel;
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Text), true)]
		protected string _ValueChangeLabelComponentID = "property_value_change_label";
	
		// Progress indicator for the current value:
		private Image _ValueProgressImage;
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Image), true)]
		protected string _ValueProgressImageComponentID = "property_value_progress_image";

		// Progress indicator for the next value:
		private Image _NextValueProgressImage;
		/// <summary>
		/// Empty by default, so the next-value image is not looked up and stays null unless an ID
		/// is set in the inspector.
		/// </summary>
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Image), true)]
		protected string _NextValueProgressImageComponentID = string.Empty;

		// Find components by ID:
		private NewRequiredComponentsWithID _NewComponentsWithID;
		/// <summary>
		/// Resolved on first access and cached in _NewComponentsWithID after that.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}

				return _NewComponentsWithID;
			}
		}

		// Inverse direction of progress changes:
		[SerializeField]
		private bool _InverseProgress = false;

		// The displayed value multiplier to be displayed (it is not changed otherwise):
		[SerializeField]
		private float _ValueMultiplier = 1.0f;

		//-----------------------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			// Both labels are always looked up. Each image is looked up only for a non-empty ID,
			// and an image left null is skipped by the null checks in SetValue and SetProgress.
			_ValueLabel       = NewComponentsWithID.GetRegisteredComponent<Text>(_ValueLabelComponentID);
			_ValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ValueChangeLabelComponentID);

			if (!_ValueProgressImageComponentID.IsEmptyOrNull())
			{
				_ValueProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_ValueProgressImageComponentID);
			}

			if (!_NextValueProgressImageComponentID.IsEmptyOrNull())
			{
				_NextValueProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_NextValueProgressImageComponentID);
			}
		}

		//-----------------------------------------------------------------------------
		public bool InverseProgress
		{
			get { return _InverseProgress; }
		}

		//-----------------------------------------------------------------------------
		public void SetValue(float currentValue, float nextValue, float minValue, float maxValue, bool isNonZero)
		{
			// Set the value:
			if (isNonZero)
			{
				// Only the label text is scaled by _ValueMultiplier. The bars below use the raw
				// value.
				_ValueLabel.text = FormatValue(currentValue * _ValueMultiplier);

				if (_ValueProgressImage != null)
				{
					SetProgress(_ValueProgressImage, currentValue, minValue, maxValue);
				}
			}
			else
			{
				_ValueLabel.text = string.Empty;
				if (_ValueProgressImage != null)
				{
					_ValueProgressImage.fillAmount = 0;
				}

				if (_NextValueProgressImage != null)
				{
					_NextValueProgressImage.fillAmount = 0;
				}
			}

			// Always update the next value:
			SetProgress(_NextValueProgressImage, nextValue, minValue, maxValue);
			// Next minus current, scaled and rounded in FormatValueChange. Current 40 and next 55
			// give "+ 15". Equal values give an empty label because forceValue is false.
			_ValueChangeLabel.text = FormatValueChange(nextValue - currentValue, false);
		}

		//-----------------------------------------------------------------------------
		public void SetValuePair(Value currentValue, Value nextValue, Value minValue, Value maxValue, bool isNonZero)
		{
			// Set the value:
			if (isNonZero)
			{
				// Each component is scaled, then FormatValue rounds both, e.g. (12.6, 3.2) gives
				// "13 x 3".
				_ValueLabel.text = FormatValue(currentValue * _ValueMultiplier);

				if (_ValueProgressImage != null)
				{
					// Pairs are turned into their averages before the fill is computed.
					SetProgress(_ValueProgressImage, currentValue, minValue, maxValue);
				}
			}
			else
			{
				_ValueLabel.text = string.Empty;
				if (_ValueProgressImage != null)
				{
					_ValueProgressImage.fillAmount = 0;
				}

				if (_NextValueProgressImage != null)
				{
					_NextValueProgressImage.fillAmount = 0;
				}
			}

			// Always update the next value:
			SetProgress(_NextValueProgressImage, nextValue, minValue, maxValue);
			_ValueChangeLabel.text = FormatValueChangePair(nextValue - currentValue);
		}

		//-----------------------------------------------------------------------------
		public void SetValue(Value currentValue, Value nextValue, Value minValue, Value maxValue, bool isNonZero)
		{
			// All four values must share a count to be shown. Mixed counts, or all values unset,
			// fall to the error below and leave the display as it was.
			if (currentValue._ValueCount == 1 &&
				nextValue._ValueCount == 1 &&
				minValue._ValueCount == 1 &&
				maxValue._ValueCount == 1)
			{
				SetValue(
					currentValue._Value1,
					nextValue._Value1,
					minValue._Value1,
					maxValue._Value1,
					isNonZero);
			}
			else if (
				currentValue._ValueCount == 2 &&
				nextValue._ValueCount == 2 &&
				minValue._ValueCount == 2 &&
				maxValue._ValueCount == 2)
			{
				SetValuePair(
					currentValue,
					nextValue,
					minValue,
					maxValue,
					isNonZero);
			}
			else
			{
				Debug.LogError(TAG + "Inconsistent or zero value count!", gameObject);
			}
		}

		//-----------------------------------------------------------------------------
		public void SetValue(float value, float minValue, float maxValue, bool isNonZero)
		{
			// Current and next are the same here, so the next bar matches the current bar and the
			// change label is empty.
			SetValue(value, value, minValue, maxValue, isNonZero);
		}

		//-----------------------------------------------------------------------------
		protected void Awake()
		{
			// The labels are written by the SetValue call that follows, so components must be
			// resolved before it. Zero for everything clears the label and fills the next bar
			// completely, because min equals max.
			UpdateComponentsWithID();

			// Hide everything until the GUI is set up:
			SetValue(0, 0, 0, 0, false);
		}

		//-----------------------------------------------------------------------------
		private string FormatValue(Value value)
		{
			switch (value._ValueCount)
			{
			case 1:
				// Mathf.RoundToInt rounds halves to even, so 2.5 shows as 2 and 3.5 as 4.
				return Mathf.RoundToInt(value._Value1).ToString();
			case 2:
				return FormatPair(
					Mathf.RoundToInt(value._Value1).ToString(),
					Mathf.RoundToInt(value._Value2).ToString());
			default:
				return string.Empty;
			}
		}

		//-----------------------------------------------------------------------------
		private string FormatPair(string value1, string value2)
		{
			return "{0} x {1}".Format_(value1, value2);
		}

		//-----------------------------------------------------------------------------
		private string FormatValueChangePair(Value valueChange)
		{
			switch (valueChange._ValueCount)
			{
			case 1:
				return FormatValueChange(valueChange._Value1, false);
			case 2:
				{
					// The label is empty only when both raw components are about zero. Otherwise
					// forceValue makes a zero side still show, e.g. a change of (3, 0) gives "+ 3
					// x + 0".
					bool show = !valueChange.IsZero();
					return show
						? FormatPair(
							FormatValueChange(valueChange._Value1, true),
							FormatValueChange(valueChange._Value2, true))
						: string.Empty;
				}
			default:
				return string.Empty;
			}
		}

		//-----------------------------------------------------------------------------
		private string FormatValueChange(float valueChangeFloat, bool forceValue)
		{
			// The multiplier is applied before rounding. -2.4 becomes -2 and shows as "- 2" with
			// the sign split from the number. A zero result with forceValue false gives an empty
			// string.
			int valueChange = Mathf.RoundToInt(valueChangeFloat * _ValueMultiplier);
			if (valueChange < 0)
			{
				return "- {0}".Format_(-valueChange);
			}
			else if (valueChange > 0 || forceValue)
			{
				return "+ {0}".Format_(valueChange);
			}

			return string.Empty;
		}

		//-----------------------------------------------------------------------------
		private void SetProgress(Image progressIndicator, Value value, Value minValue, Value maxValue)
		{
			SetProgress(progressIndicator, value.CalcAvg(), minValue.CalcAvg(), maxValue.CalcAvg());
		}

		//-----------------------------------------------------------------------------
		private void SetProgress(Image progressIndicator, float value, float minValue, float maxValue)
		{
			if (progressIndicator != null)
			{
				float fillAmount;
				// When min and max are about equal the bar is full. Normal fill is value / max,
				// clamped to 0..1: 30 of max 120 gives 0.25. Inverse fill is (max - value + min) /
				// max: min 0, max 100, value 25 gives 0.75.
				if (Mathf.Approximately(minValue, maxValue))
				{
					// Constant function:
					fillAmount = 1.0f;
				}
				else if (_InverseProgress)
				{
					// Normal on decrease:
					fillAmount = Mathf.Clamp01((maxValue - value + minValue) / maxValue);
				}
				else
				{
					// Normal on increase:
					fillAmount = Mathf.Clamp01(value / maxValue);
				}

				progressIndicator.fillAmount = fillAmount;
			}
		}
	} // class PropertyIndicatorWithProgressAndValueChange
} // namespace Our
