/*
 * Base for status-bar currency widgets. In Awake it resolves a value indicator and an icon parent
 * from the ID registry on the same GameObject, so subclasses can use CurrencyValueIndicator from
 * Start onward. The indicator ID must name a StatusBarIntegerValueIndicatorUI and the icon ID a
 * Transform, as the attributes on the serialized fields declare.
 */
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class PlayerStatusBarCurrencyIndicatorBase : MonoBehaviour
	{
		private const string TAG = "PlayerStatusBarCurrencyIndicatorBase: ";

		[RequiredComponentIDAttribute(typeof(StatusBarIntegerValueIndicatorUI), true)]
		[SerializeField]
		protected string _CurrencyValueIndicatorComponentID = "currency_value_indicator";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Transform), true)]
		protected string _CurrencyIconParentComponentID = "currency_icon_parent";

		public StatusBarIntegerValueIndicatorUI CurrencyValueIndicator { get; private set; }

		private Transform _CurrencyIconParent;
		private NewRequiredComponentsWithID _NewComponentsWithID;

		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID()
		{
			CurrencyValueIndicator = NewComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_CurrencyValueIndicatorComponentID);
			_CurrencyIconParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_CurrencyIconParentComponentID);
		}

		/// <summary>
		/// Returns the Transform resolved in Awake; it is null until Awake has run.
		/// </summary>
		public Transform GetCurrencyIconParent()
		{
			return _CurrencyIconParent;
		}

		protected void Awake()
		{
			UpdateComponentsWithID();
		}
	}
}
