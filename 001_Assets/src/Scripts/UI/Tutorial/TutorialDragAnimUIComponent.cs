/*
 * Moves a RectTransform in a straight line between two points for a drag hint. Each point is
 * resolved every frame from a world object, else a soldier found by name, else fixed canvas
 * pixels. Timing uses real time since startup, so it is not affected by Time.timeScale. When
 * looping, the object rests at the end point for _LoopDelaySeconds before jumping back to the
 * start. ResetParameters swaps in new endpoints and timing and restarts the clock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TutorialDragAnimUIComponent : MonoBehaviour
    {
        private const string TAG = "TutorialDragAnimUIComponent: ";
        
        [System.Serializable]
        public class DragMovePosition
        {
            public GameObject _WorldSpaceObject;
            public string _SoldierName;
            public Vector2 _CanvasPositionPixels;
        }

        [SerializeField]
        protected DragMovePosition _StartPosition;
        [SerializeField]
        protected DragMovePosition _EndPosition;

        [SerializeField]
        protected float _MoveDuration;
        [SerializeField]
        protected bool _Looping;
        [SerializeField]
        protected float _LoopDelaySeconds;

        private Vector2 _AnchoredStartPosition;
        private Vector2 _AnchoredEndPosition;
        private float _AnimStartTime;

		// Use this for initialization
		void Start ()
        {
            // Start and ResetParameters both set the clock; endpoints are recomputed in every
            // Update, so a moving target is followed.
            _AnimStartTime = Time.realtimeSinceStartup;
        }
		
		// Update is called once per frame
		void Update ()
        {
            UpdateScreenAnchors();
            // Clamped to 0..1; with a 2 s move, 1.5 s after start the object is three quarters of
            // the way.
            float normalizedTime = Mathf.Clamp01((Time.realtimeSinceStartup-_AnimStartTime) / _MoveDuration);
            
            // The restart waits until both the move and the delay have passed; with a 2 s move and
            // a 1 s delay it restarts 3 s after the last start, resting at the end for 1 s.
            if(normalizedTime == 1.0f && 
                _Looping &&
                _AnimStartTime + _MoveDuration + _LoopDelaySeconds < Time.realtimeSinceStartup)
            {
                _AnimStartTime = Time.realtimeSinceStartup;
                normalizedTime = 0.0f;
            }

            // The Vector2 endpoints pass through Vector3.Lerp and back, so z is zero and dropped
            // on assignment to anchoredPosition.
            transform.GetRectTransform().anchoredPosition = Vector3.Lerp(_AnchoredStartPosition, _AnchoredEndPosition, normalizedTime);
        }

        public void ResetParameters(DragMovePosition startPos, DragMovePosition endPos, float moveDuration, bool looping, float loopDelay)
        {
            _AnimStartTime = Time.realtimeSinceStartup;
            _StartPosition = startPos;
            _EndPosition = endPos;
            _MoveDuration = moveDuration;
            _Looping = looping;
            _LoopDelaySeconds = loopDelay;
        }

        private Soldier FindSoldier(string gameObjectName)
        {
            // Linear search by GameObject name; the first match in the manager's list wins, and
            // null means no soldier has that name.
            List<Soldier> allSoldierList = Quanolix.Utility.GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers;
            foreach(Soldier soldier in allSoldierList)
            {
                if(soldier.name == gameObjectName)
                {
                    return soldier;
                }
            }
            return null;
        }

        private void UpdateScreenAnchors()
        {
            if(_StartPosition._WorldSpaceObject != null)
            {
                _AnchoredStartPosition = UnityGuiUtils.TransformWorldPosToCanvas(Camera.main, _StartPosition._WorldSpaceObject.transform.position);
            }
            else if(!_StartPosition._SoldierName.IsEmptyOrNull())
            {
                Soldier soldier = FindSoldier(_StartPosition._SoldierName);
                // If the named soldier is missing, the anchor keeps its previous value, which is
                // Vector2.zero before any successful lookup.
                if(soldier != null)
                    _AnchoredStartPosition = UnityGuiUtils.TransformWorldPosToCanvas(Camera.main, soldier.transform.position);
            }
            else
            {
                _AnchoredStartPosition = _StartPosition._CanvasPositionPixels;            
            }

            if (_EndPosition._WorldSpaceObject != null)
            {
                _AnchoredEndPosition = UnityGuiUtils.TransformWorldPosToCanvas(Camera.main, _EndPosition._WorldSpaceObject.transform.position);
            }
            else if (!_EndPosition._SoldierName.IsEmptyOrNull())
            {
                Soldier soldier = FindSoldier(_EndPosition._SoldierName);
                if(soldier != null)
                    _AnchoredEndPosition = UnityGuiUtils.TransformWorldPosToCanvas(Camera.main, soldier.transform.position);
            }
            else
            {
                _AnchoredEndPosition = _EndPosition._CanvasPositionPixels;
            }
        }

    }
}
