/*
 * Singleton info panel that shows level, health, damage, energy and name for a power generator,
 * turret or trap. Each OpenScreen overload fills the texts, takes its placement from the left or
 * right anchor, then opens. Opening binds the close button and subscribes to base mode changes.
 * Closing, by the button or by a mode change, undoes both.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorEmplacementInfoScreen : BaseUnityUIScreen
	{
		private const String TAG = "DefenseEditorEmplacementInfoScreen: ";

		/// <summary>
		/// Set by the first instance whose Awake runs; Get returns null before that.
		/// </summary>
		private static DefenseEditorEmplacementInfoScreen _Instance;

		//level
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _LevelID = "info_level";

		//health
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _HealthID = "info_health";

		// Damage

		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _DamageID = "info_damage";

		// Energy
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _EnergyID = "info_energy";

		//name
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _NameID = "info_name";

		// Content root
		[SerializeField]
		[RequiredComponentID(typeof(RectTransform))]
		protected string _ContentRoot = "content_root";

		// Left anchors

		[SerializeField]
		[RequiredComponentID(typeof(RectTransform))]
		protected string _LeftAnchor = "left_anchor";

		// Right anchor

		[SerializeField]
		[RequiredComponentID(typeof(RectTransform))]
		protected string _RightAnchor = "right_anchor";

		// Close Screen button

		[SerializeField]
		[RequiredComponentID(typeof(Button))]
		protected string _CloseScreenButton = "close_screen_button";

		public static DefenseEditorEmplacementInfoScreen Get()
		{
			return _Instance;
		}

		protected override void Awake()
		{
			// A later instance logs an error and returns without calling base.Awake, and the first
			// one stays registered.
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		protected override void OpenScreenInternal()
		{
			base.OpenScreenInternal();
			
			UnityGuiUtils.BindButton(this, _CloseScreenButton, OnCloseButtonClicked);

			// Subscribed on each open; OnCloseButtonClicked removes it, so each open pairs with
			// one close.
			MilitaryBaseController.Get().OnBaseModeChanged += OnBaseModeChanged;
		}
		
		public void OpenScreen(PowerGeneratorDataHandlerBase generatorData, Boolean rightSidePosition)
		{
			UpdateTextComponent(_LevelID, generatorData.PlayersPowerGeneratorProperties._Level.ToString());
			UpdateTextComponent(_HealthID, generatorData.PlayersPowerGeneratorProperties._Health.ToString());
			// Generators have no damage, and their energy line is the power they add, such as "+
			// 5".
			UpdateTextComponent(_DamageID, "--");
			UpdateTextComponent(_EnergyID, "+ " + generatorData.PlayersPowerGeneratorProperties._Power);
			UpdateTextComponent(_NameID, generatorData.PowerGeneratorName);

			UpdateTransformToMatchAnchor(rightSidePosition);
			OpenScreen();
		}

		public void OpenScreen(TurretDataHandlerBase turretData, int availableEnergy, Boolean rightSidePosition)
		{
			UpdateTextComponent(_LevelID, turretData.PlayersTurretProperties._Level.ToString());
			UpdateTextComponent(_HealthID, turretData.PlayersTurretProperties._Health.ToString());
			UpdateTextComponent(_DamageID, turretData.PlayersTurretProperties._Damage.ToString());
			// Shows available over required energy; 12 available with a requirement of 8 gives "12
			// / 8".
			UpdateTextComponent(_EnergyID, String.Empty+availableEnergy+" / "+turretData.PlayersTurretProperties._RequiredPowerLevel);
			UpdateTextComponent(_NameID, turretData.TurretName);

			UpdateTransformToMatchAnchor(rightSidePosition);
			OpenScreen();
		}

		public void OpenScreen(TrapDataHandlerBase trapData, Boolean rightSidePosition)
		{
			UpdateTextComponent(_LevelID, trapData.PlayersTrapProperties._Level.ToString());
			UpdateTextComponent(_HealthID, trapData.PlayersTrapProperties._Health.ToString());
			UpdateTextComponent(_DamageID, trapData.PlayersTrapProperties._Damage.ToString());
			// Traps show no energy figure.
			UpdateTextComponent(_EnergyID, "--");
			UpdateTextComponent(_NameID, trapData.TrapName);

			UpdateTransformToMatchAnchor(rightSidePosition);
			OpenScreen();
		}

		private void OnBaseModeChanged(MilitaryBaseController.MilitaryBaseMode newMode)
		{
			// Any mode change closes the panel, whatever the new mode is.
			OnCloseButtonClicked();
		}

		/// <summary>
		/// Update the screen position to be on the left or right of the screen.
		/// </summary>
		private void UpdateTransformToMatchAnchor(Boolean rightSide)
		{
			RectTransform anchorTransform = null;
			if (rightSide)
			{
				anchorTransform = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _RightAnchor);
			}
			else
			{
				anchorTransform = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _LeftAnchor);
			}

			// The panel's placement comes from the chosen anchor rect.
			transform.CopyTransformFrom(anchorTransform);
		}

		private void OnCloseButtonClicked()
		{
			// Unsubscribes first so that a later mode change does not close the panel again.
			MilitaryBaseController.Get().OnBaseModeChanged -= OnBaseModeChanged;
			UnityGuiUtils.UnBindButton(this, _CloseScreenButton);
			CloseScreen();
		}

		private void UpdateTextComponent(string ID, string text)
		{
			// Looks the Text up by ID on each call instead of caching it.
			Text textComponent = NewRequiredComponentsWithID.GetRegisteredComponent<Text>(this, ID);
			textComponent.text = text;
		}

	}
}
