/*
 * Finds every SpriteRenderer in the scene whose position lies inside a box centred on this
 * transform and sized by its local scale. Each one is moved onto the first layer of a supplied
 * list of sorting layers. The layer's index in that list and the sprite's own order are folded
 * into one order value, so sprites keep their relative layering on the single layer.
 */
using UnityEngine;

namespace Our {
	public class SpriteSortOrderManipulator : MonoBehaviour {

		const string TAG = "SpriteSortOrderManipulator: ";
		/// <summary>
		/// Number of order slots reserved for each layer index.
		/// </summary>
		const int _MaxSortingLayers = 8;

		[SerializeField] protected bool _Debug;

		private int[] _SortLayers;
		private Bounds _Bounds = new Bounds();
		public Bounds SpriteBounds { get { UpdateBounds(); return _Bounds; }}


		void Awake() { 
		}

		public void MoveSpritesToDefaultSortOrder(int[] sortingLayers) { 
			_SortLayers = sortingLayers; 

			UpdateBounds();

			SpriteRenderer[] srs = GameObject.FindObjectsOfType<SpriteRenderer>();

			foreach (SpriteRenderer sr in srs) {
				if (_Bounds.Contains(sr.transform.position)) {
					MakeDefaultSortOrder(sr); 
				}
			}
		}
		
		private void MakeDefaultSortOrder(SpriteRenderer sr) { 

			// Sprites already on the target layer keep their order unchanged.
			if (sr.sortingLayerID == _SortLayers[0]) return; 

			int layerPos = FindLayerPosition(sr.sortingLayerID); 
			int orderForLayer = sr.sortingOrder; 

			// A sprite on the list's layer 2 with order 3 gets -100 + 2·8 + 3 = -81. A layer not
			// found in the list counts as index 0.
			int sortOrder = (-100) + ((layerPos * _MaxSortingLayers) + orderForLayer);
			
			sr.sortingLayerID = _SortLayers[0];
			sr.sortingOrder = sortOrder;
		}
		
		private int FindLayerPosition(int LayerID) { 
			for (int i = 0, numLayers = _SortLayers.GetLength(0); i < numLayers; i++) {
				if (LayerID == _SortLayers[i]) { 
					return i; 
				}
			}

			return 0; 
		}

		private void UpdateBounds() { 
			_Bounds.center = transform.position;
			_Bounds.size = transform.localScale;
		}

		private void OnDrawGizmosSelected() { 

			if (_Debug) {
				UpdateBounds(); 
				
				SpriteRenderer[] srs = GameObject.FindObjectsOfType<SpriteRenderer>();
				
				foreach (SpriteRenderer sr in srs) {
					if (_Bounds.Contains(sr.transform.position)) {

					}
				}
			}


			Gizmos.color = Color.blue;
			// Draws the same box that the containment test uses.
			Gizmos.DrawWireCube(transform.position, transform.localScale);
		}
	}
}
