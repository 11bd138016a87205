/*
 * Sets a UI Text from an XML element's inner markup, and can pass that markup through the
 * localisation lookup as a key. The lookup runs only in play mode, so in the editor the raw key is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.ExtensionMethods;
using System.Xml;

namespace Our
{
    [RequireComponent(typeof(Text))]
    public class CreditsText : MonoBehaviour
    {
        private const string TAG = "CreditsText: ";      

        public string Name
        {
            get
            {
                return _Name;
            }
        }

        [SerializeField]
        private bool _DefaultIsLocalised = false;

        [SerializeField]
        private string _Name = string.Empty;

        public void Initialize(XmlElement xmlElement)
        {
            bool isLocalised = _DefaultIsLocalised;
            // The "localised" attribute overrides the serialized default only when it parses as a
            // boolean, such as "true" or "False". A missing or malformed attribute keeps the
            // default.
            string localisedAttribute = xmlElement.GetAttribute("localised");
            bool isLocalisedTemp;
            if(bool.TryParse(localisedAttribute, out isLocalisedTemp))
            {
                isLocalised = isLocalisedTemp;
            }

            string innerText = xmlElement.InnerXml;
            if(isLocalised && Application.isPlaying)
            {
                innerText = Localisation.Get().GetString(innerText);
            }

            _Text.text = innerText;
        }

        private Text _Text;

        protected void Awake()
		{
             UpdateReferences();
		}    

        protected void UpdateReferences()
        {
            _Text = GetComponent<Text>();
        }
    }
}
