/*
 * Shows how much hospital healing capacity is left, as text, a fill bar and an animator int
 * parameter. The UI parts are looked up by string IDs set in the inspector, and the animator
 * wrapper is bound to the found Animator in Awake. While the screen is visible it listens to the
 * hospital's level, healing-start, healing-finish and premium-slot events and redraws on each. It
 * subscribes when shown and removes the same four handlers when hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
public class BuildingScreenHospitalCapacityIndicator : ScreenComponentBase
{
	private const string TAG = "BuildingScreenHospitalCapacityIndicator: ";

	private Animator _Animator;
	private Text _CapacityText;
	private Text _MaxCapacityText;
	private Image _CapacityIndicatorProgressImage;
	
	#region - Components IDs (Set from inspector)
	
	[RequiredComponentID(typeof(Animator), true)]
	[SerializeField]
	private string _AnimatorComponentID = "capacity_animator";

	[SerializeField]
	[RequiredComponentID(typeof(Text), true)]
	private string _CapacityTextComponentID = "capacity_text";
	
	[RequiredComponentID(typeof(Text), true)]
	[SerializeField]
	private string _MaxCapacityTextComponentID = "max_capacity_text";
	
	[RequiredComponentID(typeof(Image), true)]
	[SerializeField]
	private string _CapacityIndicatorProgressImageComponentID = "capacity_indicator_progress_image";


	[SerializeField]
	private AnimatorController _AnimatorController = new AnimatorController();
	
	#endregion
	
	#region - Private Methods
	
	private void UpdateComponentsWithID()
	{
		_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
		_CapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_CapacityTextComponentID);
		_MaxCapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_MaxCapacityTextComponentID);
		_CapacityIndicatorProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CapacityIndicatorProgressImageComponentID);
	}

	#endregion
	
	#region - Properties
	
	protected HospitalBuildingDataHandler HospitalBuildingData { get { return GameData.Get().HospitalDataHandler; } }
	
	#endregion
	
	protected void Awake()
	{
		// Components are resolved before base.Awake and before the animator wrapper is
		// initialized, which receives _Animator from this lookup.
		UpdateComponentsWithID();
		
		base.Awake();

        _AnimatorController.Initialize(_Animator);
	}
	
	protected override void OnScreenBecameVisible()
	{
		base.OnScreenBecameVisible();
		
		HospitalBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
        HospitalBuildingData._OnSoldierStartHealing += OnSoldierStartHealing;
        HospitalBuildingData._OnSoldierFinishedHealing += OnSoldierFinishedHealing;

		HospitalBuildingData.HealingSlotsDataHandler._OnUnlockedPremiumSlotsChanged += OnUnlockedPremiumSlotsChanged;

		// Redrawn immediately because changes made while the screen was hidden were not listened
		// to.
		UpdateCapacityGUI();
	}
	
	protected override void OnScreenBecameInvisible()
	{
		base.OnScreenBecameInvisible();
		
		HospitalBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
        HospitalBuildingData._OnSoldierStartHealing -= OnSoldierStartHealing;
        HospitalBuildingData._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;

        HospitalBuildingData.HealingSlotsDataHandler._OnUnlockedPremiumSlotsChanged -= OnUnlockedPremiumSlotsChanged;
    }
	
	private void UpdateCapacityGUI()
	{
        int maxCapacity = HospitalBuildingData.CurrentHealCapacity;
		// Free capacity is the heal capacity minus the count from CalcHealedSoldiersCount:
		// capacity 10 with 3 counted gives 7.
		int actualCapacity = maxCapacity - HospitalBuildingData.CalcHealedSoldiersCount();
		
		_CapacityText.text = actualCapacity.ToString();
		_MaxCapacityText.text = maxCapacity.ToString();
		
		// Both operands are cast to float; with integer division 7 / 10 would be 0, while here the
		// bar fills to 0.7.
		_CapacityIndicatorProgressImage.fillAmount = (float)actualCapacity / (float)maxCapacity;
		
		_AnimatorController._Capacity.SetValue(actualCapacity);
	}
	
	private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
	{
		UpdateCapacityGUI();
	}
	
	private void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
	{
		UpdateCapacityGUI();
	}
	
	private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
	{
		UpdateCapacityGUI();
	}
	
	private void OnUnlockedPremiumSlotsChanged()
	{
		UpdateCapacityGUI();
	}
	
	/// <summary>
	/// Serialized with the component; RegisterProperties adds its only property, the int animator
	/// parameter named capacity, which UpdateCapacityGUI sets to the free capacity.
	/// </summary>
	[System.Serializable]
	private class AnimatorController : GUIAnimatorControllerBase
	{
        public GUIAnimatorIntProperty _Capacity = new GUIAnimatorIntProperty("capacity");

		protected override void RegisterProperties()
		{
			AddProperty(_Capacity);
		}
	}
}

}
