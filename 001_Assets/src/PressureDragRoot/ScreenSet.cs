using UnityEngine;

namespace Our.UI
{
    /// <summary>
    /// Screen set is a set of screens located in prefab.
    /// It should be placed in root, otherwise it will not work for now.
    /// </summary>
    public class ScreenSet : MonoBehaviour
    {
        private const string TAG = "ScreenSet: ";

        [SerializeField]
        [Tooltip("If true, child screens will be moved to UI Root at start of a scene (and this game object will be destroyed!), if false, hierarchy will remain untouched.")]
        private bool _MoveScreensToRoot;

        [SerializeField]
        [Tooltip("Only if Move Screens To Root is true: true to keep transformation of children same in world coorinates, false to keep the transformation same in local coordinates (recommended for GUI).")]
        private bool _WorldPositionStays;

        private UIRoot _Root;

        public UIRoot Root
        {
            get
            {
                if (_Root == null)
                {
                    _Root = gameObject.GetComponentInParent<UIRoot>();
                }

                return _Root;
            }
            private set { _Root = value; }
        }

        /// <summary>
        /// Expands the screen set in scene hierarchy.
        /// </summary>
        /// <returns><c>true</c>, if set set expanded, <c>false</c> otherwise.</returns>
        public bool ExpandSet(UIRoot parentRoot)
        {
            // True only when the children were moved out and this object was destroyed. Outside
            // play mode, or when the hierarchy is kept, it stays false.
            bool replacedOnScene = false;

            if (!Application.isPlaying)
            {
                Debug.LogError(TAG + "Set cannot be expanded while game is not playing!");
            }
            else
            {
                if (_MoveScreensToRoot)
                {
                    Transform set = transform;
                    // Children are inserted from the set's own index, so they take its place in
                    // order. For example, a set at index 2 holding Screen1 and Screen2 puts
                    // Screen1 at 2 and Screen2 at 3, and the set moves to 4.
                    int screenIndex = set.GetSiblingIndex();

                    while (set.childCount > 0)
                    {
                        // This is always child 0, because reparenting removes it from the set and
                        // the rest shift down.
                        Transform screen = set.GetChild(0);
                        screen.SetParent(set.parent, _WorldPositionStays);
                        /// Sibling index needs to be enhanced independently to achieve such hierarhcy:
                        /// 
                        /// Parent
                        /// |_Child1
                        /// |_Child2
                        /// |
                        /// |_Set
                        ///   |_Screen1
                        ///   |_Screen2
                        /// 
                        /// SetParent(parent) in foreach loop (even with increment on screens) would place the screens as:
                        /// 
                        /// Parent
                        /// |_Screen2
                        /// |_Screen1
                        /// |_Child1
                        /// |_Child2
                        screen.SetSiblingIndex(screenIndex++);
                    }

                    // Destroy only takes effect at the end of the frame. Detaching first drops the
                    // set from the parent's children immediately.
                    set.SetParent(null, false);

                    Destroy(gameObject);
                    replacedOnScene = true;
                }
                else
                {
                    // When the hierarchy is kept, the root comes from the caller instead of the
                    // lazy lookup.
                    gameObject.SetActive(true);
                    Root = parentRoot;
                }
            }

            return replacedOnScene;
        }
    }
}
