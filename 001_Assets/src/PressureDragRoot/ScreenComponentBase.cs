/*
 * Base for UI components that attach themselves to the nearest screen above them in the hierarchy.
 * On Awake it walks up from its own transform and stops at the first object holding either a
 * ScreenBase or a DynamicScreenComponentBase. It then subscribes the six virtual screen lifecycle
 * hooks to that object's events. The screen is recorded at once, or, for a dynamic component that
 * has no screen yet, when that component reports one. Subclasses override the empty hooks and
 * OnSetParentScreen, and OnDestroy removes the lifecycle subscriptions again.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public abstract class ScreenComponentBase : AdditionalRequiredComponentsWithIDSource
    {
        private const string TAG = "ScreenComponentBase: ";
        public ScreenBase ParentScreen { get; private set; }
        public DynamicScreenComponentBase ParentComponent { get; private set; }
        private NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary>
        /// Lazily fetched, adding the component if it is absent; the RequireComponent attribute
        /// normally means it already exists.
        /// </summary>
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

        protected override void OnRegisterComponentsWithID()
        {
            // Nothing so far
        }

        protected virtual void Awake()
        {
            // The base Awake runs before the parent search, so a subclass that overrides Awake
            // must call this one to get its parent wiring.
            base.Awake();

            FindParentComponent();
        }

        protected virtual void Start()
        {
            // By Start the screen should be known; it is still null if no ancestor had either
            // component, or if a dynamic parent has not yet reported its screen.
            if (ParentScreen == null)
            {
                Debug.LogError("Empty parent screen!", gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            ClearParentDelegates();
        }

        protected virtual void OnScreenOpened()
        {

        }

        protected virtual void OnScreenOpening()
        {

        }

        protected virtual void OnScreenClosed()
        {

        }

        protected virtual void OnScreenClosing()
        {

        }

        protected virtual void OnScreenBecameVisible()
        {

        }

        protected virtual void OnScreenBecameInvisible()
        {

        }

        /// <summary>
        /// Fired when we've found parent screen on component initialization
        /// </summary>
        /// <param name="parentScreen">Parent screen.</param>
        protected virtual void OnSetParentScreen(ScreenBase parentScreen)
        {

        }

        private void FindParentComponent()
        {
            Transform lookInTransform = transform;

            // The search includes this object itself and ends as soon as either kind of parent is
            // found, so a screen further up behind a dynamic component is reached only through
            // that component.
            while (ParentScreen == null && ParentComponent == null && lookInTransform != null)
            {
                // On a single object a ScreenBase wins over a DynamicScreenComponentBase, because
                // the dynamic lookup runs only when no screen is there.
                ParentScreen = lookInTransform.GetComponent<ScreenBase>();

                if (ParentScreen != null)
                {
                    ParentScreen._OnScreenOpened += OnScreenOpened;
                    ParentScreen._OnScreenOpening += OnScreenOpening;
                    ParentScreen._OnScreenClosed += OnScreenClosed;
                    ParentScreen._OnScreenClosing += OnScreenClosing;
                    ParentScreen._OnScreenBecameVisible += OnScreenBecameVisible;
                    ParentScreen._OnScreenBecameInvisible += OnScreenBecameInvisible;

                    // ParentScreen is already assigned by the lookup; this call exists to run the
                    // OnSetParentScreen hook.
                    SetParentScreen(ParentScreen);
                }
                else
                {
                    ParentComponent = lookInTransform.GetComponent<DynamicScreenComponentBase>();

                    if (ParentComponent != null)
                    {
                        ParentComponent._OnScreenOpened += OnScreenOpened;
                        ParentComponent._OnScreenOpening += OnScreenOpening;
                        ParentComponent._OnScreenClosed += OnScreenClosed;
                        ParentComponent._OnScreenClosing += OnScreenClosing;
                        ParentComponent._OnScreenBecameVisible += OnScreenBecameVisible;
                        ParentComponent._OnScreenBecameInvisible += OnScreenBecameInvisible;

                        // A dynamic parent may not have resolved its own screen yet; its delegate
                        // then delivers the screen later through SetParentScreen.
                        if (ParentComponent.ParentScreen == null)
                        {
                            ParentComponent._OnUpdatedParentScreenReference += SetParentScreen;
                        }
                        else
                        {
                            SetParentScreen(ParentComponent.ParentScreen);
                        }
                    }
                }

                // Moving to the parent ends the loop after the hierarchy root, whose parent is
                // null.
                lookInTransform = lookInTransform.parent;
            }
        }

        private void SetParentScreen(ScreenBase parentScreen)
        {
            ParentScreen = parentScreen;

            OnSetParentScreen(parentScreen);
        }

        /// <summary>
        /// When the parent was found through a dynamic component, ParentScreen is also set but was
        /// never subscribed to; removing a handler that was never added leaves a C# event
        /// unchanged.
        /// </summary>
        private void ClearParentDelegates()
        {
            if (ParentScreen != null)
            {
                ParentScreen._OnScreenOpened -= OnScreenOpened;
                ParentScreen._OnScreenOpening -= OnScreenOpening;
                ParentScreen._OnScreenClosed -= OnScreenClosed;
                ParentScreen._OnScreenClosing -= OnScreenClosing;
                ParentScreen._OnScreenBecameVisible -= OnScreenBecameVisible;
                ParentScreen._OnScreenBecameInvisible -= OnScreenBecameInvisible;
            }

            if (ParentComponent != null)
            {
                ParentComponent._OnScreenOpened -= OnScreenOpened;
                ParentComponent._OnScreenOpening -= OnScreenOpening;
                ParentComponent._OnScreenClosed -= OnScreenClosed;
                ParentComponent._OnScreenClosing -= OnScreenClosing;
                ParentComponent._OnScreenBecameVisible -= OnScreenBecameVisible;
                ParentComponent._OnScreenBecameInvisible -= OnScreenBecameInvisible;
            }
        }
    }
}
