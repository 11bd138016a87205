/*
 * Sizes a UI Image from an XML element and loads its sprite. Optional width and height attributes
 * fix its layout size, and the element's text is a Resources path whose sprite a coroutine loads
 * asynchronously. Each Initialize stops any load still running, so only the latest request can
 * assign the sprite.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Our.ExtensionMethods;

namespace Our
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(LayoutElement))]
	public class CreditsImage : MonoBehaviour 
	{
		private const string TAG = "CreditsImage: ";

        public string Name
        {
        	get 
        	{
        		return _Name;
        	}
        }

        [SerializeField]
        private string  _Name   = string.Empty;

        public void Initialize(XmlElement xmlElement)
        {
            // Without this, a slower earlier load could finish after a newer one and overwrite its
            // sprite.
            StopAllCoroutines();

            string width = xmlElement.GetAttribute("width");
            string height = xmlElement.GetAttribute("height");
            
            int widthValue;
            // Only whole numbers parse. "120" sets both min and preferred width to 120, while
            // "120.5" or a missing attribute keeps the current layout width.
            if(int.TryParse(width, out widthValue))
            {
                _LayoutElement.minWidth = widthValue;
                _LayoutElement.preferredWidth = widthValue;
            }

            int heightValue;
            if(int.TryParse(height, out heightValue))
            {
                _LayoutElement.minHeight = heightValue;
                _LayoutElement.preferredHeight = heightValue;
            }

            string path = xmlElement.InnerText;
            // Cleared so the previous sprite is not shown while the new one loads. It stays empty
            // in edit mode, where no load starts.
            _Image.sprite = null;

            if (Application.isPlaying)
            {
                StartCoroutine(LoadImage(path));
            }
        }

        Image           _Image;
        LayoutElement   _LayoutElement;

        protected void Awake()
        {
            UpdateReferences();
        }

        protected void UpdateReferences()
        {
            _Image = GetComponent<Image>();
            _LayoutElement = gameObject.GetOrAddComponent<LayoutElement>();
        }

        protected IEnumerator LoadImage(string path)
        {
            ResourceRequest resourceRequest = Resources.LoadAsync<Sprite>(path);
            // Polls once per frame until the request completes.
            while(!resourceRequest.isDone)
            {
                yield return null;
            }

            Sprite texture = resourceRequest.asset as Sprite;
            // A path with no asset and an asset that is not a Sprite both give null here, and the
            // image then stays empty.
            if ( texture == null ) 
            {
                Debug.LogError(string.Format("CreditsImage: There is no sprite on path \"{0}\"!", path));
                yield break;
            }
            
            _Image.sprite = texture;
        }
    }    
}
