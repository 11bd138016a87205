/*
 * Batch tool acting on this object's direct children: FixSpriteRotations copies the main camera's
 * rotation onto each child, and SnapSpritesToGround moves each child along the camera's forward
 * axis onto the first collider hit in a layer mask. Both find the camera by the MainCamera tag.
 */
using UnityEngine;

namespace Our
{
    public class BulkSpriteOptimizer : MonoBehaviour
    {
        private const string TAG = "BulkSpriteOptimizer: ";

        public void FixSpriteRotations()
        {
            Camera camera = GetCamera();

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                RotateSpriteToCamera(camera, child);
            }
        }

        public void SnapSpritesToGround(int layerMask)
        {
            Camera camera = GetCamera();

            Vector3 forward = camera.transform.forward;

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                RaycastHit hitInfo;

                if (Physics.Raycast(child.position, forward, out hitInfo, float.MaxValue, layerMask))
                {
                    // Places the child 0.1 units back toward the camera from the hit point, so it
                    // sits just in front of the surface; children with no hit stay where they are.
                    child.position = hitInfo.point - forward * 0.1f;
                }
            }
        }

        private void RotateSpriteToCamera(Camera cam, Transform t)
        {
            Vector3 camEuler = cam.transform.eulerAngles;

            t.eulerAngles = camEuler;
        }

        /// <summary>
        /// Returns null, after a warning, when no object carries the MainCamera tag.
        /// </summary>
        private Camera GetCamera()
        {
            Camera camera = null;
            GameObject camObj = GameObject.FindWithTag("MainCamera");
            if (camObj != null)
            {
                camera = camObj.GetComponent<Camera>();
            }
            else
            {
                Debug.LogWarning(TAG + "Camera not found on object with TAG 'MainCamera' !");
            }
            
            return camera;
        }
    }
}
