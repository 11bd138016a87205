/*
 * Fills one credits block from an XML element. Each child element goes, by its tag name, to the
 * CreditsText and CreditsImage components under this object whose Name matches, and the block's
 * preferred width is set. Awake gathers those components, so Initialize has to run after Awake,
 * when the lists and the layout element are set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;
using Our.ExtensionMethods;

namespace Our
{
	[RequireComponent(typeof(LayoutElement))]
	[RequireComponent(typeof(RectTransform))]
	public class CreditsSection : MonoBehaviour 
	{
		private const string TAG = "CreditsSection: ";

        private List<CreditsText>    _Texts;
        private List<CreditsImage>   _Images;
        private LayoutElement        _LayoutElement;

        public RectTransform RectTransform
        { get {  return transform as RectTransform; } }

        public void Initialize(XmlElement xmlElement, float width)
        {
            _LayoutElement.preferredWidth = width;

            // Children with no matching component are ignored. A tag that matches both a text and
            // an image initialises both, and List.Find uses only the first match of each kind.
            foreach(XmlElement child in System.Linq.Enumerable.OfType<XmlElement>(xmlElement))
            {
                string childName = child.Name;
                
                CreditsText textObject = _Texts.Find(t => t.Name == childName);
                CreditsImage imageObject = _Images.Find(i => i.Name == childName);

                if(textObject != null)
                {
                    textObject.Initialize(child);
                }
                

                if(imageObject != null)
                {
                    imageObject.Initialize(child);
                }
            }
        }

        protected void Awake()
        {
            UpdateReferences();
        }
        
        protected void UpdateReferences()
        {
            // Passing true includes inactive children, so components hidden at load time still
            // receive their XML.
            _Texts = new List<CreditsText>(gameObject.GetComponentsInChildren<CreditsText>(true));
            _Images = new List<CreditsImage>(gameObject.GetComponentsInChildren<CreditsImage>(true));

            _LayoutElement = gameObject.GetOrAddComponent<LayoutElement>();
        }

    }    
}
