/*
 * Displays one row of a soldier specialization popup: an icon, a name and a value. Each of the
 * three is found by ID through a NewRequiredComponentsWithID component on the same object. The
 * parent popup clones this row from a prefab and calls Initialize with a SpecializationProperty.
 * Initialize resolves the three components and then copies the sprite and the two localised
 * strings into them.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]

    /// <summary>
	/// GUI data component (info popup, soldier specialization property).
	/// </summary>
    public class InfoPopupGuiDataSoldierSpecializationProperty : MonoBehaviour
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupGuiDataSoldierSpecializationProperty: ";

        [SerializeField]
        [RequiredComponentID(typeof(Image), true)]
        private string _IconImageComponentID = "icon_image";
        private Image _IconImage;

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _NameLabelComponentID = "name_label";
        private Text _NameLabel;

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _ValueLabelComponentID = "value_label";
        private Text _ValueLabel;

        #endregion Member variables

        private NewRequiredComponentsWithID _NewComponentsWithID;

        #region Class methods

        /// <summary>
        /// Fetched on first use, added to the object if it is missing, and cached for later calls.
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

        #region Components with ID

        /// <summary>
        /// Updates the components with ID.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            // Mandatory components.
            _IconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_IconImageComponentID);
            _NameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_NameLabelComponentID);
            _ValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ValueLabelComponentID);
        }

        #endregion Components with ID

        /// <summary>
        /// There is no Awake in this class, so the components are looked up again on every call.
        /// This lets a freshly instantiated row be filled at once.
        /// </summary>
        public void Initialize(InfoPopupGuiDataSoldierSpecialization.SpecializationProperty specializationProperty)
        {
            UpdateComponentsWithID();

            _IconImage.sprite = specializationProperty._Icon;
            // Name and value are localised strings written into Text components, which relies on
            // their implicit conversion to string.
            _NameLabel.text = specializationProperty._Name;
            _ValueLabel.text = specializationProperty._Value;
        }

        #endregion Class methods
    }
}
