/*
 * Keeps one LanguageButton per configured language entry under a parent transform. It reuses
 * existing buttons, creates missing ones from a prefab and destroys any surplus. Start builds the
 * buttons, marks the widget prepared and checks the button for the current language. Clicking a
 * button loads that language through Localisation and refreshes which button is checked. The
 * rebuild can also run from the inspector context menu in edit mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Our.ExtensionMethods;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class LanguageSettingsWidget : MonoBehaviour
    {
        private const string TAG = "LanguageSettingsWidget: ";

        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        private string  _LanguageButtonsParentComponentID = "language_buttons_parent";
                
        [SerializeField]
        private LanguageButton _LanguageButtonPrefab;

        [System.Serializable]
        private struct LanguageButtonData
        {
            [SerializeField]
            public Sprite _Icon;

            [SerializeField]
            public SystemLanguage _Language;
        }

        [SerializeField]
        private List<LanguageButtonData> _LanguageButtonData = new List<LanguageButtonData>();       

        /// <summary>
        /// Serialized but hidden, so buttons created in edit mode stay tracked across saves and
        /// later rebuilds can reuse or remove them.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private List<LanguageButton> _LanguageButtons = new List<LanguageButton>();
        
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
        private NewRequiredComponentsWithID _NewComponentsWithID;


        private Transform    _LanguageButtonsParent;

        private void UpdateComponentsWithID()
        {
            _LanguageButtonsParent          = NewComponentsWithID.GetRegisteredComponent<Transform>(_LanguageButtonsParentComponentID);
        }

        [ContextMenu("Update Language Buttons")]
        public void UpdateLanguageButtons()
        {
            if(!Application.isPlaying)
            {
                UpdateComponentsWithID();
            }
                                    
            // Deleted buttons compare equal to null under Unity's object equality. They are
            // dropped first so that list indices line up with the data entries again.
            _LanguageButtons.RemoveAll(b => b == null);

            for(int i = 0; i < _LanguageButtonData.Count; ++i)
            {
                // With 3 data entries and 1 surviving button, indices 1 and 2 get new instances.
                // With 5 buttons, indices 0 to 2 are reused and the loop below removes the last
                // two.
                if(_LanguageButtons.Count <= i)
                {
                    var languageButtonObject = OurPrefabUtils.Instatiate(_LanguageButtonPrefab.gameObject) as GameObject;           
                    var languageButton = languageButtonObject.GetComponent<LanguageButton>();
                    _LanguageButtons.Insert(i, languageButton);  
                }
                               
                var button = _LanguageButtons[i];
                // Passing false keeps the prefab's local layout, and the sibling index keeps the
                // on-screen order equal to the data order.
                button.transform.SetParent(_LanguageButtonsParent, false);
                button.transform.SetSiblingIndex(i);

                button.Initialize(_LanguageButtonData[i]._Icon, _LanguageButtonData[i]._Language);

                // Removing the handler before adding it leaves one subscription, however many
                // times a reused button is updated.
                button._OnLanguageButtonClicked -= OnLanguageButtonClicked;
                button._OnLanguageButtonClicked += OnLanguageButtonClicked;
            }

            while(_LanguageButtons.Count > _LanguageButtonData.Count)
            {
                // Unity rejects Destroy in edit mode, so DestroyImmediate is used there.
                if(Application.isPlaying)
                {
                    Destroy(_LanguageButtons.Last().gameObject);
                }
                else
                {
                    DestroyImmediate(_LanguageButtons.Last().gameObject);
                }

                _LanguageButtons.RemoveLast();
            }
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
        }

        private bool _Prepared = false;
		protected void Start()
		{
            UpdateLanguageButtons();
            _Prepared = true;                        
            UpdateCheckedStateOfLanguageButtons();
		}

        private void OnEnable()
        {
            // Before Start the buttons may not exist yet, so the first check-state update waits
            // for Start.
            if(_Prepared)
            {
				UpdateCheckedStateOfLanguageButtons();
            }
        }

        private void OnLanguageButtonClicked(LanguageButton languageButton)
        {
            Localisation.Get().LoadLanguage(languageButton.Language);
            UpdateCheckedStateOfLanguageButtons();
        }

        private void UpdateCheckedStateOfLanguageButtons()
        {
            SystemLanguage currentLanguage = Localisation.Get().CurrentLanguage;
            _LanguageButtons.ForEach( b => b.SetChecked( b.Language == currentLanguage ) );
        }
    }
}
