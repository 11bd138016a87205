/*
 * Runs in edit mode as well. In the editor, Awake counts a pending initialization while
 * _InitializedInEditor is false, and IsInitialized and SetInitialized read and reset that counter.
 * In play mode, Awake instantiates each stored attachment under its parent at its recorded sibling
 * index, then clears the list and the counter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    [ExecuteInEditMode]
    public class PrefabRootSpawnContainer : MonoBehaviour
    {
        private const string TAG = "PrefabSpawnContainer: ";

        /// <summary>
        /// Not serialized, so it starts at 0 whenever the object is loaded. Any value of 0 or less
        /// counts as initialized.
        /// </summary>
        private int _RequireInit = 0;

        [HideInInspector]
        [SerializeField]
        public bool _InitializedInEditor;

        /// <summary>
        /// Each entry pairs a parent in the hierarchy with the prefabs to clone beneath it.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public List<LinkedPrefabsData> _LinkedPrefabs = new List<LinkedPrefabsData>();

        //--------------------------------------------------
        // Types
        //--------------------------------------------------

        [System.Serializable]
        public struct LinkedPrefabsData
        {
            /// <summary>
            /// Receives the clones of every attachment in this entry.
            /// </summary>
            [SerializeField]
            public GameObject Parent;

            [SerializeField]
            public List<AttachementData> Attachements;
        }

        [System.Serializable]
        public struct AttachementData
        {
            [SerializeField]
            public GameObject Attachement;

            /// <summary>
            /// Sibling position applied to the clone after it is parented.
            /// </summary>
            [SerializeField]
            public int SiblingIndex;
        }

        //--------------------------------------------------
        // Unity methods
        //--------------------------------------------------

        void Awake()
        {
            if(Application.isPlaying)
            {
                Debug.Log(TAG + " " + gameObject.name + " GAME " + _InitializedInEditor);
                AttachPrefabs();             
                _RequireInit = 0;
                // Clearing after attaching means the clones are created only once per Awake.
                _LinkedPrefabs.Clear();
            }
            else
            {
                Debug.Log(TAG + " " + gameObject.name + " EDITOR " + _InitializedInEditor);
                if(!_InitializedInEditor)
                {
                    _RequireInit++;
                }
            }
        }

        void OnDestroy()
        {

        }

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------

        public void SetInitialized(bool initialized)
        {
            // Sets the counter directly, dropping any count Awake built up.
            if(initialized)
            {
                _RequireInit = 0;
            }
            else
            {
                _RequireInit = 1;
            }
        }

        public bool IsInitialized()
        {
            // The saved editor flag overrides the counter.
            if(_InitializedInEditor)
            {
                return true;
            }
            else
            {
                return (_RequireInit <= 0);
            }
        }

        private void AttachPrefabs()
        {
            foreach(var data in _LinkedPrefabs)
            {
                for(int q = 0; q < data.Attachements.Count; q++)
                {
                    var attachmentData = data.Attachements[q];
                    var attach = Instantiate(attachmentData.Attachement);
                    // With false, the clone keeps its prefab's local position, rotation and scale
                    // under the new parent.
                    attach.transform.SetParent(data.Parent.transform, false);
                    // Attachments are placed in list order, so a later one moved to a lower index
                    // shifts the earlier ones down.
                    attach.transform.SetSiblingIndex(attachmentData.SiblingIndex);
                }
            }
        }
    }
}
