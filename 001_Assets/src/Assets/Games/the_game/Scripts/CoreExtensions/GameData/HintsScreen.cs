/*
 * Shows a hint title and description while a scene is being loaded through the fade screen. When
 * the fade screen announces the next scene, the hint is shown only if a combat scene controller
 * exists and the target scene is "military_base". In that case a hint index is picked from the
 * database, stored in a static field and the screen opens with closing blocked. Because the index
 * is static, any instance that wakes while it is still valid blocks screen transitions, becomes
 * closable and reopens the same hint. Closing restores the transition setting, and on a closable
 * instance it resets the index to -1.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class		HintsScreen : BaseUnityUIScreen
	{
		private const string				TAG = "HintsScreen: ";

		private const bool					CheckForComponentsWithIDErrors	= true;
		private const bool					CheckForErrors					= true;

		private Text						_HintTitleText;
		private Text						_HintDescriptionText;
		private Button						_CloseButton;

		private NewRequiredComponentsWithID	_NewComponentsWithID;


		[SerializeField] [AssetReferenceWithCreateButton] private HintsDatabase	_Hints;

		[SerializeField] private bool				_CloseWhenFadeScreenCloses;

		/// <summary>
		/// Holds the screen config's transition flag as it was in Awake, before any override, so
		/// OnBeginClosing can put it back.
		/// </summary>
		bool					_DefaultAllowScreenTransition;
		/// <summary>
		/// False while the hint was opened during loading, so the close button and the fade-close
		/// path do nothing; true only for an instance that reopened a stored hint in Awake.
		/// </summary>
		bool					_CanClose;

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] protected string			_HintTitleTextComponentID			= "hint_title_text";
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] protected string			_HintDescriptionTextComponentID		= "hint_description_text";
		[RequiredComponentID(typeof(Button), true)]
		[SerializeField] protected string			_CloseButtonComponentID				= "close_button";

		/// <summary>
		/// Static so the chosen hint outlives this instance and reaches whichever instance wakes
		/// next; -1 marks that no hint is pending.
		/// </summary>
		static int			_CurrentHintIndex	= -1;


		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}


		private void		UpdateComponentsWithID()
		{
			_HintTitleText = NewComponentsWithID.GetRegisteredComponent<Text>(_HintTitleTextComponentID);
			_HintDescriptionText = NewComponentsWithID.GetRegisteredComponent<Text>(_HintDescriptionTextComponentID);
			_CloseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CloseButtonComponentID);
		}


		protected override void		Awake()
		{
			base.Awake();
			UpdateComponentsWithID();

			_CloseButton.onClick.AddListener(this.OnCloseButtonClicked);

			_DefaultAllowScreenTransition = ScreenConfig._AllowScreenTransition;
			// A still-valid index means a hint was chosen before this instance existed, so it is
			// shown again here, this time closable.
			if (_CurrentHintIndex.IsValidIndex() == true)
			{
				ScreenConfig._AllowScreenTransition = false;
				_CanClose = true;

				OpenScreen();
			}
		}

		protected void	Start()
		{
			// These subscriptions are removed in OnDestroy; both use FadeScreen.Get(), so a fade
			// screen must exist by Start.
			FadeScreen.Get()._OnScreenClosing += this.OnFadeScreenClosing;
			FadeScreen.OnPrepareSceneToLoad += this.OnFadeScreenPrepareSceneToLoad;

		}

		protected override void		OnDestroy()
		{
			base.OnDestroy();

			FadeScreen.Get()._OnScreenClosing -= this.OnFadeScreenClosing;
			FadeScreen.OnPrepareSceneToLoad -= this.OnFadeScreenPrepareSceneToLoad;
		}

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();
			RebuildGUI();
		}

		protected override void OnBeginClosing() {
			base.OnBeginClosing();

			// Runs on every close, closable or not, so the transition override never outlives the
			// open screen.
			ScreenConfig._AllowScreenTransition = _DefaultAllowScreenTransition;
			if (_CanClose == true)
			{
				// The index is cleared only by a closable instance, so the hint opened during
				// loading stays pending for the next instance.
				_CurrentHintIndex = -1;
				_CanClose = false;
			}
		}

		private void	OnFadeScreenClosing()
		{
			if (_CloseWhenFadeScreenCloses == true)
			{
				if (this.IsOpenedOrOpening == true && _CanClose == true)
				{
					this.CloseScreen();
				}
			}
		}

		private bool	ShouldDisplayHint(string nextSceneName)
		{
			return (CombatSceneController.Get() != null && nextSceneName == "military_base");
		}

		private void	OnFadeScreenPrepareSceneToLoad(string sceneName)
		{
			// A hint that is already open or opening is never replaced.
			if (IsOpenedOrOpening == false && ShouldDisplayHint(sceneName) == true)
			{
				_CurrentHintIndex = _Hints.SelectHintIndex();
				if (_CurrentHintIndex.IsValidIndex() == true)
				{
					// Opened during loading, so closing stays blocked until an instance reopens
					// this hint in Awake.
					_CanClose = false;
					OpenScreen();
				}
			}
		}

		private void	RebuildGUI()
		{
			// Runs from OnBeginOpening, so _CurrentHintIndex must be set before OpenScreen is
			// called.
			var hint = _Hints.GetHint(_CurrentHintIndex);
			_HintTitleText.text = hint._Title;
			_HintDescriptionText.text = hint._Description;
		}

		private void OnCloseButtonClicked()
		{
			if (_CanClose == true)
			{
				CloseScreen();
			}
		}
	}
}
