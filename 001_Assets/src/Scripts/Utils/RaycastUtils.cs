/*
 * Screen-to-world picking helpers; each overload casts a ray from a screen position through a
 * camera and reports the first collider hit on the given layers.
 */
using UnityEngine;

namespace Our { 
	public static class RaycastUtils { 

		const string TAG = "RaycastUtils: ";

		/// <summary>
		/// Gives a mask with only that layer's bit set, so layer 8 becomes 256.
		/// </summary>
		public static int StringToLayerMask(string layer) { 
			return 1 << LayerMask.NameToLayer(layer);
		}


		public static bool TranslateCursorPositionToWorld(Camera camera, int layerMask, Vector2 cursorScreenPos, out RaycastHit raycastResult) {  
			Ray ray = camera.ScreenPointToRay(cursorScreenPos); 
			
			// A distance of float.MaxValue makes the ray unlimited, and only colliders on layers
			// set in layerMask can be hit.
			if (Physics.Raycast(ray, out raycastResult, float.MaxValue, layerMask)) {
				return true; 
			}

			return false; 
		}


		/// <summary>
		/// Same as the overload above, using Camera.main as the camera.
		/// </summary>
		public static bool TranslateCursorPositionToWorld(int layerMask, Vector2 cursorScreenPos, out RaycastHit raycastResult) {  
			return TranslateCursorPositionToWorld(Camera.main, layerMask, cursorScreenPos, out raycastResult); 
		}


		public static bool TranslateCursorPositionToWorld(Camera camera, int layerMask, Vector2 cursorScreenPos, out Vector3 worldPosition, out Quaternion normal) {

			RaycastHit hit = new RaycastHit(); 

			if (TranslateCursorPositionToWorld(camera, layerMask, cursorScreenPos, out hit)) {
				worldPosition = hit.point; 
				// Builds a rotation whose up axis is the surface normal, with world forward as the
				// forward hint. On a miss the outputs are Vector3.zero and identity.
				normal = Quaternion.LookRotation(Vector3.forward, hit.normal);	 
				return true;
			}

			worldPosition = Vector3.zero;
			normal = Quaternion.identity;

			return false;
		}

	}
}
