using JetBrains.Annotations;
using UnityEngine;

namespace Our.UI
{
    /// <summary>
    /// Base class for components attached to screens. Will find the referenced screen when instantiated at runtime. Handles calling
    /// screen events on screen component. If parent screen is a DynamicScreenComponent, instead it will wait until it finds the referenced
    /// screen. If you intend the screen component or its children to change screens, then use a StrongTypeScreenComponent because
    /// DynamicScreenComponent will only get an event for the first screen it found and will not be updated. If you instantiate the screen
    /// component during runtime and programatically add it to a screen's hierarchy it will not consistency handle this case.
    /// </summary>
    public abstract class DynamicScreenComponentBase : MonoBehaviour
    {
        private const string TAG = "DynamicScreenComponentBase: ";		// Tag for logging in console.		

        /// <summary>
        /// This is null until found. It is set directly from a ScreenBase on this object or an
        /// ancestor, or passed down through ParentComponent.
        /// </summary>
        [CanBeNull]
        public ScreenBase ParentScreen { get; private set; }
        [CanBeNull]
        public DynamicScreenComponentBase ParentComponent { get; private set; }

        public delegate void OnUpdatedParentScreenReferenceDelegate(ScreenBase parentScreen);

        public OnUpdatedParentScreenReferenceDelegate _OnUpdatedParentScreenReference;

        public UiOpenedDelegate _OnScreenOpened;
        public UiOpeningDelegate _OnScreenOpening;
        public UiClosingDelegate _OnScreenClosing;
        public UiClosedDelegate _OnScreenClosed;
        public UiBecameVisible _OnScreenBecameVisible;
        public UiBecameInvisible _OnScreenBecameInvisible;

        private bool _ScreenOpenedBeforeStart;
        /***************** Begin Initialization and De-Initialization **********************/

        protected void Awake()
        {
            // No events are fired from Awake. Catching up is left to Start.
            UpdateParentScreenReference(false);
            // A screen already open sends no more events: Start calls them, unless a parent component passes its own on.
            _ScreenOpenedBeforeStart = ParentScreen != null && ParentComponent == null && ParentScreen.CurrentScreenState == ScreenState.Opened;
        }

        protected void Start()
        {
            // The state is checked again because the screen may have left Opened since Awake.
            // Otherwise the search runs again, but it returns without firing anything if a
            // reference already exists.
            if (_ScreenOpenedBeforeStart && ParentScreen.CurrentScreenState == ScreenState.Opened)
                CallScreenEventsByCurrentScreenState();
            else
                UpdateParentScreenReference(true);
        }

        protected void OnDestroy()
        {
            ClearParentScreen();
        }

        /// <summary>
        /// A new parent triggers a search only while nothing has been found. An existing reference
        /// is kept.
        /// </summary>
        protected void OnTransformParentChanged()
        {
            UpdateParentScreenReference(true);
        }

        /***************** End Initialization and De-Initialization **********************/

        /***************** Begin Virtual Methods Called from BaseScreen **********************/
        protected abstract void OnScreenOpened();
        protected abstract void OnScreenOpening();
        protected abstract void OnScreenClosed();
        protected abstract void OnScreenClosing();
        protected abstract void OnScreenBecameVisible();
        protected abstract void OnScreenBecameInvisible();

        /***************** End Virtual Methods Called from BaseScreen **********************/

        /***************** Begin Internal *********************************/
        private void UpdateParentScreenReference(bool callScreenEvents)
        {
            // Once either reference is set, this component never searches again.
            if (ParentScreen != null || ParentComponent != null)
                return;

            // The walk starts at this object itself and stops at the first ScreenBase or other
            // DynamicScreenComponentBase.
            for (Transform current = transform; ParentScreen == null && ParentComponent == null && current != null; current = current.parent)
            {
                ParentScreen = current.GetComponent<ScreenBase>();
                if (ParentScreen != null)
                {
                    ParentScreen._OnScreenOpened += OnScreenOpened;
                    ParentScreen._OnScreenOpening += OnScreenOpening;
                    ParentScreen._OnScreenClosed += OnScreenClosed;
                    ParentScreen._OnScreenClosing += OnScreenClosing;
                    ParentScreen._OnScreenBecameVisible += OnScreenBecameVisible;
                    ParentScreen._OnScreenBecameInvisible += OnScreenBecameInvisible;
                    SetParentScreen(ParentScreen);
                }
                else
                {
                    var dynamicScreenComponent = current.GetComponent<DynamicScreenComponentBase>();
                    // Skipping this is needed because GetComponent on this object's own transform
                    // can return this component.
                    if (dynamicScreenComponent != null && dynamicScreenComponent != this)
                    {
                        ParentComponent = dynamicScreenComponent;
                        ParentComponent._OnScreenOpened += OnScreenOpened;
                        ParentComponent._OnScreenOpening += OnScreenOpening;
                        ParentComponent._OnScreenClosed += OnScreenClosed;
                        ParentComponent._OnScreenClosing += OnScreenClosing;
                        ParentComponent._OnScreenBecameVisible += OnScreenBecameVisible;
                        ParentComponent._OnScreenBecameInvisible += OnScreenBecameInvisible;
                        // The parent component doesn't know its screen yet. Subscribing lets it
                        // arrive later, and SetParentScreen passes it on to this component's own
                        // listeners down the chain.
                        if (ParentComponent.ParentScreen == null)
                            ParentComponent._OnUpdatedParentScreenReference += SetParentScreen;
                        else
                            SetParentScreen(ParentComponent.ParentScreen);
                    }
                }

            }

            // When the screen is still unknown, no catch-up events fire here.
            if (callScreenEvents && ParentScreen != null)
                CallScreenEventsByCurrentScreenState();
        }

        void SetParentScreen(ScreenBase parentScreen)
        {
            ParentScreen = parentScreen;
            if (_OnUpdatedParentScreenReference != null)
                _OnUpdatedParentScreenReference(parentScreen);
        }

        private void CallScreenEventsByCurrentScreenState()
        {
            // The replay keeps the normal order, Opening before Opened. The Closing state replays
            // Opening and then Closing. Closed sends nothing. Visibility is sent independently of
            // all these.
            if (ParentScreen.IsOpenedOrOpening)
            {
                OnScreenOpening();
                if (ParentScreen.CurrentScreenState == ScreenState.Opened)
                    OnScreenOpened();
            }
            else if (ParentScreen.CurrentScreenState == ScreenState.Closing)
            {
                OnScreenOpening();
                OnScreenClosing();
            }

            if (ParentScreen.IsVisible)
                OnScreenBecameVisible();
        }

        private void ClearParentScreen()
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
        /***************** End Internal *********************************/
    }
}
