/*
 * Keeps a static list of every live instance, including in edit mode, exposed through
 * TutorialButtons. Instances join in Awake and leave in OnDestroy before the base clears its
 * callbacks. The list is static, so it spans every loaded scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [ExecuteInEditMode]
    public class TutorialImportantButtonUIComponent : SimpleEventTrigger
    {
        private const string TAG = "TutorialImportantButtonUIComponent: ";

        protected static List<TutorialImportantButtonUIComponent> _TutorialButtons = new List<TutorialImportantButtonUIComponent>();

        [SerializeField] protected string _ID;

        public static List<TutorialImportantButtonUIComponent> TutorialButtons
        {
            get { return _TutorialButtons; }
        }

        public string ID
        {
            get { return _ID; }
            set
            {
                // Removing and then adding again moves this instance to the end of the list.
                _TutorialButtons.Remove(this);
                _ID = value;
                _TutorialButtons.AddWithoutDuplicate(this);
            }
        }

        void Awake()
        {
            _TutorialButtons.AddWithoutDuplicate(this);
        }

        protected override void OnDestroy()
        {
            _TutorialButtons.Remove(this);
            base.OnDestroy();
        }
    }

}
