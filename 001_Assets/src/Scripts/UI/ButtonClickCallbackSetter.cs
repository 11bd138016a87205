using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace Our
{
    /// <summary>
    /// Easy way for artists to set up delegates for buttons and hook them up in the inspector.  
    /// No need for new prefabs that should only be used in inspector since we can set up more than one button to be called from a callback
    /// </summary>
    public class ButtonClickCallbackSetter : MonoBehaviour
    {
        [Serializable]
        public class DataPairButton
        {
            public string _ID;
            public List<Button> _Components;
        }

        public List<DataPairButton> _ClickDelegateSetters;

        public delegate void OnClickDelegate();

        /// <summary>
        /// Only the first group with a matching id is used. An unknown id does nothing.
        /// </summary>
        public void SetClickDelegate(string id, OnClickDelegate del)
        {
            for (int i = 0; i < _ClickDelegateSetters.Count; i++)
            {
                if (id == _ClickDelegateSetters[i]._ID)
                {
                    foreach (Button button in _ClickDelegateSetters[i]._Components)
                    {
                        // A new listener is added on every call, so registering the same delegate
                        // twice makes it run twice per click.
                        UnityAction unityEvent = new UnityAction(del);
                        button.onClick.AddListener(unityEvent);
                    }
                    break;
                }
            }
        }

        public void ClearButtonDelegates(string id)
        {
            for (int i = 0; i < _ClickDelegateSetters.Count; i++)
            {
                if (id == _ClickDelegateSetters[i]._ID)
                {
                    foreach (Button button in _ClickDelegateSetters[i]._Components)
                    {
                        // RemoveAllListeners drops only listeners added from code; ones set in the
                        // inspector remain.
                        button.onClick.RemoveAllListeners();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Clears every group regardless of its id.
        /// </summary>
        public void ClearAllDelegate()
        {
            for (int i = 0; i < _ClickDelegateSetters.Count; i++)
            {
                foreach (Button button in _ClickDelegateSetters[i]._Components)
                {
                    button.onClick.RemoveAllListeners();
                }
            }
        }
    }
}
