namespace Our.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Indicator for real money cost. 
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ShopScreenMoneyCostIndicator : MonoBehaviour, ShopScreen.ICostIndicator
	{
		/// <summary>
		/// The tag used for Debug.Log()
		/// </summary>
		private const string TAG = "ShopScreenMoneyCostIndicator: ";
	
		/// <summary>
		/// The value text component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _ValueTextComponentID = "value_text";
	
		/// <summary>
		/// The value text component.
		/// </summary>
		private Text _ValueText = null;
		/// <summary>
		/// Get a reference to the new components with ID.
		/// </summary>
		private NewRequiredComponentsWithID _NewComponentsWithID = null;

		/// <summary>
		/// Get a reference to the new components with ID.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(this._NewComponentsWithID == null)
				{
					this._NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return this._NewComponentsWithID;
			}
		}

		/// <summary>
		/// Update new components with ID.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			this._ValueText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._ValueTextComponentID);
		}

		/// <summary>
		/// Make money indicator show a price.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetValue(string value)
		{
			this._ValueText.text = value;
		}

		/// <summary>
		/// Called on awake.
		/// </summary>
		protected void Awake()
		{
			this.UpdateComponentsWithID();
		}

		/// <summary>
		/// Get a reference to the gameobject of the indicator.
		/// </summary>
		GameObject ShopScreen.ICostIndicator.gameObject
		{
			get
			{
				return this.gameObject;
			}
		}
	}
}
