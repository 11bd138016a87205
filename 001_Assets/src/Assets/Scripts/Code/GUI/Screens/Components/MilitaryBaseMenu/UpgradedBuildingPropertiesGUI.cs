/*
 * Shows what a building's next level brings. RebuildGUI hides every pooled property row. If the
 * building is not at its maximum level, it fills rows for soldier, cover and building properties
 * of level + 1, then shows arsenal ability and workshop emplacement sections when that level
 * unlocks one. Rows come from a pool reused by active state, and each fetched row is appended to
 * the upgraded-properties parent, so call order sets display order. Awake resolves the
 * ID-registered components that RebuildGUI uses. CheckDataValidity accepts only
 * BuildingDataHandlerBase data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class UpgradedBuildingPropertiesGUI : GuiDataComponentBase
    {
        private const string TAG = "UpgradedBuildingPropertiesGUI: ";

        private const bool CheckForErrors = true;

        [RequiredComponentID(typeof(RectTransform), true)]
        [SerializeField]
        private string _UpgradedPropertiesParentComponentID = "upgraded_properties_parent";

        [RequiredComponentID(typeof(Transform), true)]
        [SerializeField]
        private string _SoldierPropertyParentComponentID = "soldier_property_parent";

        [RequiredComponentID(typeof(RectTransform), true)]
        [SerializeField]
        private string _SoldierPropertyIndicatorParentComponentID = "soldier_property_indicator_parent";

        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _SoldierPropertyIconImageComponentID = "soldier_property_icon_image";

        [RequiredComponentID(typeof(Transform), true)]
        [SerializeField]
        private string _ArsenalAbilityParentComponentID = "arsenal_ability_parent";

        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _ArsenalAbilityIconImageComponentID = "arsenal_ability_icon_image";

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _ArsenalAbilityNameTextComponentID = "arsenal_ability_name_text";

        [RequiredComponentID(typeof(Transform), true)]
        [SerializeField]
        private string _WorkshopEmplacementParentComponentID = "workshop_emplacement_parent";

        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _WorkshopEmplacementIconImageComponentID = "workshop_emplacement_icon_image";

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _WorkshopEmplacementNameTextComponentID = "workshop_emplacement_name_text";

        [SerializeField]
        private MilitaryBaseBuildingUpgradePropertyGUI _UpgradedPropertyIndicatorPrefab;

        /// <summary>
        /// Serialized but hidden, so rows made in the editor by the placeholder command are saved
        /// and later reused as pool entries.
        /// </summary>
        [SerializeField, HideInInspector]
        private List<MilitaryBaseBuildingUpgradePropertyGUI> _UpgradePropertyIndicators = new List<MilitaryBaseBuildingUpgradePropertyGUI>();

        private RectTransform _UpgradedPropertiesParent;
        private Transform _SoldierPropertyParent;
        private RectTransform _SoldierPropertyIndicatorParent;
        private Image _SoldierPropertyIconImage;
        private Transform _ArsenalAbilityParent;
        private Image _ArsenalAbilityIconImage;
        private Text _ArsenalAbilityNameText;
        private Transform _WorkshopEmplacementParent;
        private Image _WorkshopEmplacementIconImage;
        private Text _WorkshopEmplacementNameText;

        protected void UpdateComponentsWithID()
        {
            _UpgradedPropertiesParent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_UpgradedPropertiesParentComponentID);
            _SoldierPropertyParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_SoldierPropertyParentComponentID);
            _SoldierPropertyIndicatorParent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_SoldierPropertyIndicatorParentComponentID);
            _SoldierPropertyIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_SoldierPropertyIconImageComponentID);
            _ArsenalAbilityParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_ArsenalAbilityParentComponentID);
            _ArsenalAbilityIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_ArsenalAbilityIconImageComponentID);
            _ArsenalAbilityNameText = NewComponentsWithID.GetRegisteredComponent<Text>(_ArsenalAbilityNameTextComponentID);
            _WorkshopEmplacementParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_WorkshopEmplacementParentComponentID);
            _WorkshopEmplacementIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_WorkshopEmplacementIconImageComponentID);
            _WorkshopEmplacementNameText = NewComponentsWithID.GetRegisteredComponent<Text>(_WorkshopEmplacementNameTextComponentID);
        }

        /// <summary>
        /// A direct cast; the two properties below use as and are null when the building is not
        /// that kind.
        /// </summary>
        public BuildingDataHandlerBase BuildingDataHandler { get { return (BuildingDataHandlerBase)Data; } }
        public ISoldierBuildingDataHandler SoldierBuildingDataHandler { get { return BuildingDataHandler as ISoldierBuildingDataHandler; } }
        public ICoverBuildingDataHandler CoverBuildingDataHandler { get { return BuildingDataHandler as ICoverBuildingDataHandler; } }

        /// <summary>
        /// Editor command for a layout preview. It hides all rows, fetches three (reusing inactive
        /// ones and creating only as needed), then shows every row, so at least three end up
        /// visible.
        /// </summary>
        [ContextMenu("Create Placeholder Upgrade Property Indicators")]
        public void CreatePlaceholderUpgradePropertyIndicators()
        {
            const int propertyCount = 3;

            // Drops entries whose objects have been destroyed, which compare equal to null in
            // Unity.
            _UpgradePropertyIndicators.RemoveAll(i => i == null);
            _UpgradePropertyIndicators.ForEach(i => i.gameObject.SetActive(false));
            for (int i = 0; i < propertyCount; ++i)
            {
                GetUpgradeProperyIndicator();
            }
            _UpgradePropertyIndicators.ForEach(i => i.gameObject.SetActive(true));
        }

        public override bool CheckDataValidity(object data)
        {
            return (data as BuildingDataHandlerBase) != null;
        }

        protected void Awake()
        {
            base.Awake();

            UpdateComponentsWithID();
        }

        protected override void RebuildGUI()
        {
            if (BuildingDataHandler != null)
            {
                // Every row is hidden first, so rows from an earlier rebuild do not linger when
                // the new data has fewer properties.
                _UpgradePropertyIndicators.RemoveAll(i => i == null);
                _UpgradePropertyIndicators.ForEach(i => i.gameObject.SetActive(false));
                // At maximum level only the section roots are hidden; the rows are already hidden
                // above, and cover has no section of its own.
                if (!BuildingDataHandler.IsBuildingLevelMaximized)
                {
                    // Example: a building at level 2 shows the properties of level 3.
                    int upgradeLevel = BuildingDataHandler.BuildingLevel + 1;

                    //Soldier properties
                    UpdateSoldierPropertiesGUI();
                    UpdateCoverPropertiesGUI();

                    // Rows appear in this order: soldier, cover, building. The arsenal and
                    // workshop sections then move themselves after all rows.
                    UpdatePropertyIndicators(BuildingDataHandler.GetUpgradeGUIProperties(upgradeLevel));
                    UpdateArsenalPropertiesGUI();
                    UpdateWorkshopPropertiesGUI();
                }
                else
                {
                    _SoldierPropertyParent.gameObject.SetActive(false);
                    _ArsenalAbilityParent.gameObject.SetActive(false);
                    _WorkshopEmplacementParent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Soldier stat rows go into the shared parent. The special-ability row is fetched the same
        /// way and then moved into the soldier indicator parent. SetParent without false keeps the
        /// row's world position.
        /// </summary>
        private void UpdateSoldierPropertiesGUI()
        {
            bool soldierProperies = SoldierBuildingDataHandler != null;
            _SoldierPropertyParent.gameObject.SetActive(soldierProperies);
            if (soldierProperies)
            {
                int upgradeLevel = BuildingDataHandler.BuildingLevel + 1;
                UpdatePropertyIndicators(SoldierBuildingDataHandler.SoldierDataHandler.GetUpgradeGUIProperties(upgradeLevel));
                _SoldierPropertyIconImage.sprite = SoldierBuildingDataHandler.SoldierDataHandler._SpecialAbilityGuiData._HeaderIcon;
                MilitaryBaseBuildingUpgradePropertyGUI indicator = GetUpgradeProperyIndicator();
                indicator.Initialize(SoldierBuildingDataHandler.SoldierDataHandler.GetSpecialAbilityUpgradeGUIProperty(upgradeLevel));
                indicator.transform.SetParent(_SoldierPropertyIndicatorParent);
            }
            else
            {
                // Clears a stale icon left over from an earlier soldier building.
                _SoldierPropertyIconImage.sprite = null;
            }
        }

        private void UpdateCoverPropertiesGUI()
        {
            if (CoverBuildingDataHandler != null)
            {
                int upgradeLevel = BuildingDataHandler.BuildingLevel + 1;
                UpdatePropertyIndicators(CoverBuildingDataHandler.CoverDataHandler.GetUpgradeGUIProperties(upgradeLevel));
            }
        }

        private void UpdateArsenalPropertiesGUI()
        {
            // Hidden and cleared first, so a section from an earlier rebuild does not remain when
            // nothing unlocks at the next level.
            _ArsenalAbilityParent.gameObject.SetActive(false);
            _ArsenalAbilityIconImage.sprite = null;
            ArsenalBuildingDataHandler arsenalDataHandler = BuildingDataHandler as ArsenalBuildingDataHandler;
            if (arsenalDataHandler != null)
            {
                CommanderAbilityDataHandler commanderData = arsenalDataHandler.FindCommanderAbilityHandlerUnlockedOnLevel(BuildingDataHandler.BuildingLevel + 1);
                if (commanderData != null)
                {
                    _ArsenalAbilityParent.gameObject.SetActive(true);
                    // Moves the section after the rows appended earlier in this rebuild.
                    _ArsenalAbilityParent.SetAsLastSibling();
                    _ArsenalAbilityIconImage.sprite = commanderData.AbilityIcon;
                    _ArsenalAbilityNameText.text = commanderData.AbilityName;
                }
            }
        }

        private void UpdateWorkshopPropertiesGUI()
        {
            // Same reset-then-fill pattern as the arsenal section, for an emplacement that unlocks
            // at the next level.
            _WorkshopEmplacementParent.gameObject.SetActive(false);
            _WorkshopEmplacementIconImage.sprite = null;
            WorkshopBuildingDataHandler workshopDataHandler = BuildingDataHandler as WorkshopBuildingDataHandler;
            if (workshopDataHandler != null)
            {
                EmplacementDataHandlerBase emplacementData = workshopDataHandler.FindEmplacementUnlockedOnLevel(BuildingDataHandler.BuildingLevel + 1);
                if (emplacementData != null)
                {
                    _WorkshopEmplacementParent.gameObject.SetActive(true);
                    _WorkshopEmplacementParent.SetAsLastSibling();
                    _WorkshopEmplacementIconImage.sprite = emplacementData.Icon;
                    _WorkshopEmplacementNameText.text = emplacementData.EmplacementName;
                }
            }
        }

        /// <summary>
        /// Adds one row per property in enumeration order; an empty sequence adds none.
        /// </summary>
        private void UpdatePropertyIndicators(IEnumerable<BuildingUpgradeGUIProperty> properties)
        {
            foreach (BuildingUpgradeGUIProperty property in properties)
            {
                MilitaryBaseBuildingUpgradePropertyGUI indicator = GetUpgradeProperyIndicator();
                indicator.Initialize(property);
            }
        }

        private MilitaryBaseBuildingUpgradePropertyGUI GetUpgradeProperyIndicator()
        {
            // Reuses the first inactive row and instantiates the prefab only when none is free.
            MilitaryBaseBuildingUpgradePropertyGUI upgradeProperyGUI = _UpgradePropertyIndicators.Find(i => !i.gameObject.activeSelf);
            if (upgradeProperyGUI == null)
            {
                GameObject upgradePropertyObject = OurPrefabUtils.Instatiate(_UpgradedPropertyIndicatorPrefab.gameObject) as GameObject;
                upgradeProperyGUI = upgradePropertyObject.GetOrAddComponent<MilitaryBaseBuildingUpgradePropertyGUI>();
                _UpgradePropertyIndicators.Add(upgradeProperyGUI);
            }
            // Appended last and activated; activation marks the row as taken, so the next lookup
            // skips it.
            upgradeProperyGUI.transform.SetParent(_UpgradedPropertiesParent, false);
            upgradeProperyGUI.transform.SetAsLastSibling();
            upgradeProperyGUI.gameObject.SetActive(true);
            return upgradeProperyGUI;
        }
    }
}
