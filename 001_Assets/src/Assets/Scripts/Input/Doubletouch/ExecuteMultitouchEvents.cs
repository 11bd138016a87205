/*
 * Provides cached ExecuteEvents.EventFunction delegates for the nine rotate, scroll and zoom
 * begin, update and end handler interfaces. The gesture detectors use them with
 * ExecuteEvents.ExecuteHierarchy. Each Execute overload casts the incoming BaseEventData to the
 * gesture's own event data type with ExecuteEvents.ValidateEventData and then calls the matching
 * interface method. The static constructor builds every delegate once, and the public properties
 * only return them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our {
    public static class ExecuteMultitouchEvents {
        private const string TAG = "ExecuteMultitouchEvents: ";

        /// <summary>
        /// Each assignment converts the method group Execute to the field's delegate type, which
        /// selects the overload whose first parameter is that field's interface. Building them once
        /// here avoids creating a new delegate on every dispatch.
        /// </summary>
        static ExecuteMultitouchEvents () {
            s_RotateBeginHandler = Execute;
            s_RotateUpdateHandler = Execute;
            s_RotateEndHandler = Execute;
            s_ScrollBeginHandler = Execute;
            s_ScrollUpdateHandler = Execute;
            s_ScrollEndHandler = Execute;
            s_ZoomBeginHandler = Execute;
            s_ZoomUpdateHandler = Execute;
            s_ZoomEndHandler = Execute;
        }

        /// <summary>
        /// ValidateEventData throws when the data is not a RotateEventData, so a rotate handler
        /// given scroll or zoom data fails here instead of reading the wrong fields.
        /// </summary>
        static void Execute (IRotateBeginEventHandler handler, BaseEventData eventData) {
            handler.OnRotateBegin (ExecuteEvents.ValidateEventData<RotateEventData> (eventData));
        }

        static void Execute (IRotateUpdateEventHandler handler, BaseEventData eventData) {
            handler.OnRotateUpdate (ExecuteEvents.ValidateEventData<RotateEventData> (eventData));
        }

        static void Execute (IRotateEndEventHandler handler, BaseEventData eventData) {
            handler.OnRotateEnd (ExecuteEvents.ValidateEventData<RotateEventData> (eventData));
        }

        /// <summary>
        /// Same pattern for scroll: the data must be a ScrollEventData, as ScrollGestureDetector
        /// supplies.
        /// </summary>
        static void Execute (IScrollBeginEventHandler handler, BaseEventData eventData) {
            handler.OnScrollBegin (ExecuteEvents.ValidateEventData<ScrollEventData> (eventData));
        }

        static void Execute (IScrollUpdateEventHandler handler, BaseEventData eventData) {
            handler.OnScrollUpdate (ExecuteEvents.ValidateEventData<ScrollEventData> (eventData));
        }

        static void Execute (IScrollEndEventHandler handler, BaseEventData eventData) {
            handler.OnScrollEnd (ExecuteEvents.ValidateEventData<ScrollEventData> (eventData));
        }

        /// <summary>
        /// Same pattern for zoom: the data must be a ZoomEventData, as ZoomGestureDetector
        /// supplies.
        /// </summary>
        static void Execute (IZoomBeginEventHandler handler, BaseEventData eventData) {
            handler.OnZoomBegin (ExecuteEvents.ValidateEventData<ZoomEventData> (eventData));
        }

        static void Execute (IZoomUpdateEventHandler handler, BaseEventData eventData) {
            handler.OnZoomUpdate (ExecuteEvents.ValidateEventData<ZoomEventData> (eventData));
        }

        static void Execute (IZoomEndEventHandler handler, BaseEventData eventData) {
            handler.OnZoomEnd (ExecuteEvents.ValidateEventData<ZoomEventData> (eventData));
        }

        /// <summary>
        /// Read-only access in the lower-case style of ExecuteEvents' own handler properties, so
        /// callers write ExecuteMultitouchEvents.rotateBeginHandler the way they write
        /// ExecuteEvents.pointerDownHandler.
        /// </summary>
        public static ExecuteEvents.EventFunction <IRotateBeginEventHandler> rotateBeginHandler { get { return s_RotateBeginHandler; } }
        public static ExecuteEvents.EventFunction <IRotateUpdateEventHandler> rotateUpdateHandler { get { return s_RotateUpdateHandler; } }
        public static ExecuteEvents.EventFunction <IRotateEndEventHandler> rotateEndHandler { get { return s_RotateEndHandler; } }

        public static ExecuteEvents.EventFunction <IScrollBeginEventHandler> scrollBeginHandler { get { return s_ScrollBeginHandler; } }
        public static ExecuteEvents.EventFunction <IScrollUpdateEventHandler> scrollUpdateHandler { get { return s_ScrollUpdateHandler; } }
        public static ExecuteEvents.EventFunction <IScrollEndEventHandler> scrollEndHandler { get { return s_ScrollEndHandler; } }

        public static ExecuteEvents.EventFunction <IZoomBeginEventHandler> zoomBeginHandler { get { return s_ZoomBeginHandler; } }
        public static ExecuteEvents.EventFunction <IZoomUpdateEventHandler> zoomUpdateHandler { get { return s_ZoomUpdateHandler; } }
        public static ExecuteEvents.EventFunction <IZoomEndEventHandler> zoomEndHandler { get { return s_ZoomEndHandler; } }

        /// <summary>
        /// Readonly statics assigned only in the static constructor, which runs before any member
        /// of the class is first used, so the properties never return null.
        /// </summary>
        private static readonly ExecuteEvents.EventFunction <IRotateBeginEventHandler> s_RotateBeginHandler;
        private static readonly ExecuteEvents.EventFunction <IRotateUpdateEventHandler> s_RotateUpdateHandler;
        private static readonly ExecuteEvents.EventFunction <IRotateEndEventHandler> s_RotateEndHandler;

        private static readonly ExecuteEvents.EventFunction <IScrollBeginEventHandler> s_ScrollBeginHandler;
        private static readonly ExecuteEvents.EventFunction <IScrollUpdateEventHandler> s_ScrollUpdateHandler;
        private static readonly ExecuteEvents.EventFunction <IScrollEndEventHandler> s_ScrollEndHandler;

        private static readonly ExecuteEvents.EventFunction <IZoomBeginEventHandler> s_ZoomBeginHandler;
        private static readonly ExecuteEvents.EventFunction <IZoomUpdateEventHandler> s_ZoomUpdateHandler;
        private static readonly ExecuteEvents.EventFunction <IZoomEndEventHandler> s_ZoomEndHandler;
    }
}
