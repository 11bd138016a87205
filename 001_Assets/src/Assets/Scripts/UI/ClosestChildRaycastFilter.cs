/*
 * Lets a UI raycast hit this object only when it is the sibling nearest to the pointer, so
 * overlapping siblings resolve to one target. Each sibling's world position is compared with the
 * pointer converted to world space, or with the raw screen point when there is no event camera.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Our.UI
{
    /// <summary>
    /// Only accepts raycasts for the child that is closest to the camera
    /// </summary>
    public class ClosestChildRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
    {
        private const string TAG = "ClosestChildRaycastFilter: ";

	    public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            Vector3 worldScreenPoint = eventCamera != null ? eventCamera.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            
            Transform closestTransform = null;
            // Without a parent closestTransform stays null and every raycast is rejected. Ties
            // keep the earlier sibling because the comparison is strict.
            if(transform.parent != null)
            {
                float closestDist = float.MaxValue;
                for (int i=0; i < transform.parent.childCount; i++)
                {
                    Transform child = transform.parent.GetChild(i);
                    Vector3 childPos = child.position;
                    float dist = (childPos - worldScreenPoint).magnitude;
                    if(dist < closestDist)
                    {
                        closestTransform = child;
                        closestDist = dist;
                    }
                }
            }
            
            // We only accept raycasts for the closest one
            return closestTransform == transform;
        }
    }
}
