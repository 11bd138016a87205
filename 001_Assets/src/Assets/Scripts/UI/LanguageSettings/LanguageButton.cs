/*
 * Represents one language choice as a button with an icon. Components are looked up by string IDs
 * through NewRequiredComponentsWithID. Awake resolves them and subscribes to the button's click,
 * which is passed on, with this button as the argument, to whatever delegate was assigned to
 * _OnLanguageButtonClicked. Initialize stores the language and the icon, and SetChecked marks the
 * current choice by making its button non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.ExtensionMethods;

namespace Our
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class LanguageButton : MonoBehaviour
    {
        private const string TAG = "LanguageButton: ";

        
        [SerializeField]
        [RequiredComponentID(typeof(Button), true)]
        private string _LanguageButtonComponentID = "language_button";
    
        [SerializeField]
        [RequiredComponentID(typeof(Image), true)]
        private string _LanguageImageComponentID = "language_image";

        /// <summary>
        /// Fetched lazily and added if absent, so lookups also work in edit mode before Awake has
        /// run.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if(_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }
        private NewRequiredComponentsWithID _NewComponentsWithID;

        private Button _LanguageButton;
        private Image _LanguageImage;
        
        private void UpdateComponentsWithID()
        {
            _LanguageButton = NewComponentsWithID.GetRegisteredComponent<Button>(_LanguageButtonComponentID);
            _LanguageImage = NewComponentsWithID.GetRegisteredComponent<Image>(_LanguageImageComponentID);
        }

        public SystemLanguage Language { get; private set; }

        public delegate void OnLanguageButtonClickedDelegate(LanguageButton languageButton);
        public OnLanguageButtonClickedDelegate _OnLanguageButtonClicked;
   
        /// <summary>
        /// In edit mode Awake may not have run, so the references are resolved here first. In play
        /// mode they come from Awake.
        /// </summary>
        public void Initialize(Sprite languageIcon, SystemLanguage language)
        {
            if(!Application.isPlaying)
            {
                UpdateComponentsWithID();
            }

            Language = language;
            _LanguageImage.sprite = languageIcon;
        }

        public void SetChecked(bool isChecked)
        {
            // A checked button cannot be clicked, so the language already active cannot be
            // selected again.
            _LanguageButton.interactable = !isChecked;
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
            _LanguageButton.onClick.AddListener(OnLanguageButtonClicked);
        }

        private void OnLanguageButtonClicked()
        {
            if(_OnLanguageButtonClicked != null)
            {
                _OnLanguageButtonClicked(this);
            }
        }
    }
}
