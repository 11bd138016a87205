using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Abstract unity gui screen which has input blocking mechanism.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public abstract class BaseUnityUIScreen : ScreenBase 
	{
		#region Consts

		private const string TAG = "BaseUnityUIScreen: ";

		#endregion

		#region Member variables

		private CanvasGroup _CanvasGroup;

		protected RequiredComponentsWithID _ComponentsWithID = null;

		#endregion

		public CanvasGroup CanvasGroup
		{
			get {
				
				return _CanvasGroup;
			}
		}
	
		public void RegisterComponentsWithID(RequiredComponentsWithID instigator)
		{
			_ComponentsWithID = instigator;

			// The hook runs after assignment, so overrides can use _ComponentsWithID.
			OnRegisterComponentsWithID();
		}

		protected virtual void OnRegisterComponentsWithID()
		{

		}

		protected T GetRegisteredComponentWithID<T>(string ID) where T : Component
		{
			return _ComponentsWithID.GetRegisteredComponent<T>(ID);
		}

		protected void RegisterComponentWithID<T>(string ID) where T : Component
		{
			_ComponentsWithID.RegisterComponent<T>(ID);
		}

		#region Input
		/// <summary>
		/// Indicates if this screen will receive input messages from Unity GUI system.
		/// </summary>
		public bool IsInputEnabled 
		{
			get {
				
				// CanvasGroup stays null until Awake has run.
				return CanvasGroup.interactable;
			}
		}
		
		
		/// <summary>
		/// If set to <c>true</c> enable input.
		/// </summary>
		public void SetInputEnabled( bool enableInput )
		{
			CanvasGroup.interactable = enableInput;
		}
		#endregion

		#region Protected methods

		protected override void Awake()
		{
			_CanvasGroup = GetComponent<CanvasGroup>();

			if (_CanvasGroup == null) {
				
				Debug.LogError (TAG + "Canvas group not found on: " + gameObject.name);
			}

			// May be null when the object has no ScreenRequiredComponentsWithID. The two ID
			// helpers above need a registry set here or by RegisterComponentsWithID. base.Awake
			// runs last, so both fields are set before it.
			_ComponentsWithID = GetComponent<ScreenRequiredComponentsWithID>();
			
			//Let the screen do its clean processing
			base.Awake ();
		}

		#endregion
	}
}
