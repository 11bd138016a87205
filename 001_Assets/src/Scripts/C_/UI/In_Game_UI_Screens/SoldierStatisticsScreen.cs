/*
 * Fills a unit card from the IPlayerSpawnableUnit held as its Data, setting an icon sprite and
 * labels for remaining units, command point cost, health and strength, and drives an animator
 * "is_selected" bool through ISelectableUI. Awake resolves child components by ID, then
 * initialises the animator controller only if an animator was found. A blank ID skips that lookup
 * and a null component is skipped in RebuildGUI, so a prefab can leave out any of these parts.
 * Outside play mode the lookup is redone on each rebuild instead of relying on fields cached in
 * Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Class, which defines a <see cref="BaseUnityUIScreen"/> GUI responsible for showing <see cref="IPlayerSpawnableUnit"/>
	/// attached to its <see cref="GuiDataComponentBase.Data"/> property.
	/// </summary>
	/// <remarks>
	/// Class should be placed on a prefab root GameObject, which child hierarchy is a valid GUI.
	/// </remarks>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SpawnableUnitGuiData : GuiDataComponentBase, ISelectableUI
	{
		#region Constants

		///<summary>
		/// Tag used to identify class' logs.
		///</summary>
		private const string TAG = "SpawnableUnitGuiData: ";
        
        #endregion
        
        #region Component ID fields
        
		/// <summary>
		/// Each ID names a registered child component; setting it empty or null leaves that part
		/// unresolved and unused.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Animator), canBeNull: true)]
		protected string _AnimatorComponentID = "animator";
		
		[SerializeField]
		[RequiredComponentID(typeof(Image), canBeNull: true)]
		protected string _UnitIconComponentID = "unit_icon";

		[SerializeField]
		[RequiredComponentID(typeof(Text), canBeNull: true)]
		protected string _RemainingUnitsLabelComponentID = "remaining_units";

		[SerializeField]
		[RequiredComponentID(typeof(Text), canBeNull: true)]
		protected string _CommandPointsLabelComponentID = "command_points_label";

		[SerializeField]
		[RequiredComponentID(typeof(Text), canBeNull: true)]
		protected string _HealthLabelComponentID = "health_label";

		[SerializeField]
		[RequiredComponentID(typeof(Text), canBeNull: true)]
		protected string _StrengthLabelComponentID = "strength_label";
		
		#endregion
        
        #region Animator
        
        [Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
        {
            /// <summary>
            /// Bool parameter named "is_selected" on the animator; it must be registered below so
            /// Initialize can bind it.
            /// </summary>
            public GUIAnimatorBoolProperty _IsSelected = new GUIAnimatorBoolProperty("is_selected");
            
            protected override void RegisterProperties()
            {
                AddProperty(_IsSelected);
            }
        }
        
		/// <summary>
		/// Serialized so the controller's settings are stored with the prefab.
		/// </summary>
		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();
        
        #endregion

        #region Fields

		private Animator _Animator;
        
		private Image _UnitIcon;

		/// <summary>
		/// <see cref="Text"/> label for currently displayed remaining units.
		/// </summary>
		private Text _RemainingUnitsLabel;

		/// <summary>
		/// <see cref="Text"/> label for unit spawn cost.
		/// </summary>
		private Text _CommandPointsLabel;

		/// <summary>
		/// <see cref="Text"/> label for unit maximum health.
		/// </summary>
		private Text _HealthLabel;

		/// <summary>
		/// <see cref="Text"/> label for unit damage.
		/// </summary>
		private Text _StrengthLabel;
        
        #endregion

        #region Properties

        OnSetSelectedUIDelegate ISelectableUI.OnSetSelectedUI { get; set; }

        void ISelectableUI.SetSelected(bool selected)
        {
			// Without a resolved animator the controller was never initialised in Awake, so
			// selection changes are ignored here.
			if (_Animator != null)
			{
				_AnimatorController._IsSelected.SetValue(selected);
			}
        }
        
		private void UpdateComponentsWithID()
		{
			// An empty or null ID skips the lookup and leaves the field as it was.
			if (!_AnimatorComponentID.IsEmptyOrNull())
			{
				_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			}
			
			if (!_UnitIconComponentID.IsEmptyOrNull())
			{
				_UnitIcon = NewComponentsWithID.GetRegisteredComponent<Image>(_UnitIconComponentID);
			}
            
			if (!_RemainingUnitsLabelComponentID.IsEmptyOrNull())
			{
				_RemainingUnitsLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_RemainingUnitsLabelComponentID);
			}

			if (!_CommandPointsLabelComponentID.IsEmptyOrNull())
			{
				_CommandPointsLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CommandPointsLabelComponentID);
			}

			if (!_HealthLabelComponentID.IsEmptyOrNull())
			{
				_HealthLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealthLabelComponentID);
			}

			if (!_StrengthLabelComponentID.IsEmptyOrNull())
			{
				_StrengthLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StrengthLabelComponentID);
			}
		}

		/// <summary>
		/// Gattle unit data (scriptableObject) for which the GUI is configured.
		/// </summary>
		public IPlayerSpawnableUnit SpawnableUnit { get { return Data as IPlayerSpawnableUnit; } }

		/// <inheritdoc />
		public override bool CheckDataValidity(object data)
		{
			// Data that is not an IPlayerSpawnableUnit fails the cast and is rejected, so null
			// data is rejected as well.
			return base.CheckDataValidity(data) && data as IPlayerSpawnableUnit != null;
		}

		/// <inheritdoc />
		protected override void RebuildGUI()
		{
			if (!Application.isPlaying)
			{
				UpdateComponentsWithID();
			}
			// Nothing is changed when no valid unit is attached; labels keep their previous text.
			if (SpawnableUnit != null)
			{
				if (_UnitIcon != null)
				{
					_UnitIcon.sprite = SpawnableUnit.SpawnableUnitIcon;
				}

				if (_RemainingUnitsLabel != null)
				{
					// A negative count shows an empty label, e.g. -1 gives "" while 3 gives "3".
					_RemainingUnitsLabel.text = SpawnableUnit.RemainingUnits >= 0 ? SpawnableUnit.RemainingUnits.ToString() : string.Empty;
				}

				if (_CommandPointsLabel != null)
				{
					_CommandPointsLabel.text = SpawnableUnit.SpawnableUnitCommandsPointCost.ToString();
				}

				if (_HealthLabel != null)
				{
					_HealthLabel.text = SpawnableUnit.SpawnableUnitMaxHealthGuiValue.ToString();
				}

				if (_StrengthLabel != null)
				{
					_StrengthLabel.text = SpawnableUnit.SpawnableUnitStrengthGuiValue.ToString();
				}
			}
		}

		/// <inheritdoc />
		protected void Awake()
		{
			// Components are looked up before base.Awake runs, so the cached fields are already
			// set for anything base.Awake does.
			UpdateComponentsWithID();
			base.Awake();
            
			// The controller is only initialised when the animator ID resolved to a component.
			if (_Animator != null)
			{
				_AnimatorController.Initialize(_Animator);
			}
		}
		#endregion
	}
}
