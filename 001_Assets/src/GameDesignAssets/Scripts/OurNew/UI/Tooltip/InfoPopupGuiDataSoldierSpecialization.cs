/*
 * Fills an info popup that describes a soldier specialization: a type label plus one row per
 * property, each row a pooled instance of a property prefab. Awake resolves the label and the row
 * parent by ID. Each rebuild then runs the base header rebuild, sets the type label, sizes the row
 * pool to the property count with PreparePropertyInstances, and passes each row its property data
 * through Initialize. Rows live in a serialized list and are reused across rebuilds; rows beyond
 * the current count are hidden, not destroyed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
	/// GUI data component (info popup, soldier specialization).
	/// </summary>
    public class InfoPopupGuiDataSoldierSpecialization : InfoPopupGuiDataBase
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupGuiDataSoldierSpecialization: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _SpecializationTypeLabelComponentID = "specialization_type_label";
        private Text _SpecializationTypeLabel;

        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        private string _PropertiesParentComponentID = "properties_parent";
        private Transform _PropertiesParent;

        /// <summary>
        /// Template that is cloned whenever the pool holds fewer rows than the data needs.
        /// </summary>
        [SerializeField]
        private InfoPopupGuiDataSoldierSpecializationProperty _PropertyPrefab;

        /// <summary>
        /// Serialized, so rows created from the context menu in the editor are saved with the
        /// object and reused at runtime.
        /// </summary>
        [SerializeField]
        private List<InfoPopupGuiDataSoldierSpecializationProperty> _PropertyInstances = new List<InfoPopupGuiDataSoldierSpecializationProperty>();

        #endregion Member variables

        #region Data classes

        //  Base (data)
        [Serializable]
        public class SpecializationProperty
        {
            public Sprite _Icon;
            public LocalisedString _Name;
            public LocalisedString _Value;
        }

        /// <summary>
        /// Info popup data class.
        /// </summary>
        [Serializable]
        public class SoldierSpecialAbilityData : DataBase
        {
            public Sprite _HeaderIcon;
            public LocalisedString _SpecializationType = new LocalisedString();

            public SpecializationProperty[] _SpecializationProperties = new SpecializationProperty[0];
        }

        #endregion Data classes

        #region Class methods

        #region Components with ID

        /// <summary>
        /// Updates the components with ID.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            // Mandatory components.
            _SpecializationTypeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SpecializationTypeLabelComponentID);
            _PropertiesParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_PropertiesParentComponentID);
        }

        /// <summary>
        /// Editor helper that fills the pool with two rows so the layout can be previewed without
        /// data.
        /// </summary>
        [ContextMenu("Create Placeholder Propery Instances")]
        public void CreatePlaceholderProperyInstances()
        {
            PreparePropertyInstances(2);
        }

        /// <summary>
        /// Grows the pool to at least instancesCount rows, never shrinks it, and activates exactly
        /// the first instancesCount rows. Null entries are removed first; List.Remove drops one
        /// match per call, so the loop repeats until none are left. Example: with 3 rows and
        /// instancesCount 2, the loop runs i = 0..2 and hides row 2. With 3 rows and instancesCount
        /// 5, it creates rows 3 and 4 and shows all five.
        /// </summary>
        private void PreparePropertyInstances(int instancesCount)
        {
            // Remove inconsistent (null) references to instances.
            while (_PropertyInstances.Remove(null)) { };

            // Loop over all property instances in the list, preparing them as needed.
            for (int i = 0; i < Mathf.Max(instancesCount, _PropertyInstances.Count); i++)
            {
                // Require instance (add to list).
                if (_PropertyInstances.Count <= i)
                {
                    // A row is only created when i equals the current count, so the new row lands
                    // at index i and the list stays contiguous.
                    GameObject newPropertyGameObject = OurPrefabUtils.Instatiate(_PropertyPrefab.gameObject) as GameObject;
                    InfoPopupGuiDataSoldierSpecializationProperty newProperty = newPropertyGameObject.GetComponent<InfoPopupGuiDataSoldierSpecializationProperty>();
                    _PropertyInstances.Add(newProperty);
                }

                // Show or hide instance in hierarchy.
                _PropertyInstances[i].gameObject.SetActive(i < instancesCount);

                // Set parent and order within parent in hierarchy.
                _PropertyInstances[i].transform.SetParent(_PropertiesParent, false);
                // Re-parenting every row and setting its sibling index to i keeps the hierarchy
                // order the same as the list order, which is the order the properties appear in.
                _PropertyInstances[i].transform.SetSiblingIndex(i);
            }
        }

        #endregion Components with ID

        #region GUI controller

        /// <summary>
        /// Exact type comparison, so classes derived from SoldierSpecialAbilityData are rejected
        /// along with null.
        /// </summary>
        public override bool CheckDataValidity(object data)
        {
            return (data != null && data.GetType() == typeof(SoldierSpecialAbilityData));
        }

        /// <summary>
        /// Called by the RebuildGUI method before updating the GUI's components.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            SoldierSpecialAbilityData data = this.Data as SoldierSpecialAbilityData;
            // LocalisedString is assigned straight to Text.text, so it converts implicitly to
            // string.
            _SpecializationTypeLabel.text = data._SpecializationType;

            // Prepare property instances.
            PreparePropertyInstances(data._SpecializationProperties.Length);

            // Initialize all property instances.
            for (int i = 0; i < data._SpecializationProperties.Length; i++)
            {
                // PreparePropertyInstances has just guaranteed at least Length rows, so index i is
                // always in range here.
                _PropertyInstances[i].Initialize(data._SpecializationProperties[i]);
            }
        }

        #endregion GUI controller

        #region MonoBehaviour

        /// <summary>
        /// Hides the base Awake and calls it explicitly before resolving the label and parent.
        /// RebuildGUI and PreparePropertyInstances depend on those two references.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            UpdateComponentsWithID();
        }

        #endregion MonoBehaviour

        #endregion Class methods
    }
}
