/*
 * Keeps one instance alive across scene loads and destroys later duplicates in Awake. In Start it
 * parents a temporary holder under itself, gives each listed sprite its own SpriteRenderer object
 * there, and marks the textures of packed sprites and every listed texture with DontDestroyOnLoad.
 * A second after Start, RemoveSprites destroys the holder and its sprite objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class PersistentDataLoader : MonoBehaviour
    {
        private const string TAG = "PersistentDataLoader: ";
        /// <summary>
        /// Set by the first Awake and returned by Get; it stays null until that Awake has run.
        /// </summary>
        private static PersistentDataLoader _Instance;

        //--------------------------------------------------
        // Serialized fields
        //--------------------------------------------------

        [SerializeField] protected List<Sprite> _PersistentSprites = null;
        [SerializeField] protected List<Texture2D> _PersistentTextures = null;

        private GameObject _SpritesHolder;

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------

        public static PersistentDataLoader Get()
        {
            return _Instance;
        }

        //--------------------------------------------------
        // Unity methods
        //--------------------------------------------------

        private void Awake()
        {
            if(_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
                // Destroyed immediately inside Awake, so this copy's Start does not run and its
                // lists are not processed.
                DestroyImmediate(gameObject);
                return;
            }
        }

        // Use this for initialization
        void Start()
        {
            _SpritesHolder = new GameObject("sprites_holder");
            _SpritesHolder.transform.parent = transform;

            foreach(var s in _PersistentSprites)
            {
                DrawSprite(s, _SpritesHolder.transform);

                // Only packed sprites with a texture have that texture kept across scenes.
                if(s.packed && (s.texture != null))
                {
                    DontDestroyOnLoad(s.texture);
                }
            }

            // Invoke finds the method by name, so renaming RemoveSprites stops the holder being
            // removed without any compile error.
            Invoke("RemoveSprites", 1.0f);

            foreach(var s in _PersistentTextures)
            {
                DontDestroyOnLoad(s);
            }
        }

        private void DrawSprite(Sprite s, Transform parent)
        {
            GameObject test = new GameObject("sprite");
            test.transform.parent = parent;
            test.transform.Reset();

            SpriteRenderer rend = test.AddComponent<SpriteRenderer>();
            rend.sprite = s;
        }

        private void RemoveSprites()
        {
            if(_SpritesHolder != null)
            {
                // Destroying the holder also destroys every sprite object under it.
                Destroy(_SpritesHolder);
            }
        }
    }
}
