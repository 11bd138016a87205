/*
 * Keeps a growing pool of drag indicators, using an inactive GameObject as the mark of a free one.
 * Awake collects every indicator registered under one ID. GetFreeDragIndicator returns the first
 * inactive indicator. When all are active it clones the first one beside it and adds the clone to
 * the pool. It returns null only when nothing was registered, and the pool never shrinks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
    public class UnitCreationStartByDragIndicatorParent : MonoBehaviour
    {
        private const string TAG = "UnitCreationStartByDragIndicatorParent: ";

        [RequiredComponentID(typeof(UnitCreationStartByDragIndicator), true)]
        [SerializeField]
        private string _DragIndicatorComponentID = "unit_info_drag_indicator";

        private NewRequiredComponentsWithID _NewComponentsWithID;
        /// <summary>
        /// Fetches NewRequiredComponentsWithID on first access, adding it when missing, and caches
        /// it.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID { get { return _NewComponentsWithID == null ? _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>() : _NewComponentsWithID; } }
        List<UnitCreationStartByDragIndicator> _DragIndicators = new List<UnitCreationStartByDragIndicator>();

        protected void UpdateComponentsWithID()
        {
            _DragIndicators = NewComponentsWithID.GetRegisteredComponents<UnitCreationStartByDragIndicator>(_DragIndicatorComponentID);
        }

        public UnitCreationStartByDragIndicator GetFreeDragIndicator()
        {
            // activeSelf is the busy flag, so indicators hidden at the end of their animation
            // become reusable.
            UnitCreationStartByDragIndicator dragIndicator = _DragIndicators.Find(i => !i.gameObject.activeSelf);
            if (dragIndicator == null && _DragIndicators.Count > 0)
            {
                //Cloning existing GameObject
                GameObject dragIndicatorObject = Instantiate(_DragIndicators[0].gameObject) as GameObject;
                dragIndicator = dragIndicatorObject.GetOrAddComponent<UnitCreationStartByDragIndicator>();
                // Passing false keeps the clone's local layout values instead of its world
                // position under the shared parent.
                dragIndicator.transform.SetParent(_DragIndicators[0].transform.parent, false);
                _DragIndicators.Add(dragIndicator);
            }
            return dragIndicator;
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
        }
    }
}
