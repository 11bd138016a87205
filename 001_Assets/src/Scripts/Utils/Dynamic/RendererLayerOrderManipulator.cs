/*
 * Stores a sorting layer ID and a sorting order for the Renderer that RequireComponent keeps on
 * this GameObject. It applies both when SetRenderingOrder is called, logging the values and the
 * resulting layer name.
 */
using UnityEngine;

namespace Our { 
	[RequireComponent(typeof(Renderer))]
	public class RendererLayerOrderManipulator : MonoBehaviour { 

		const string TAG = "RendererLayerOrderManipulator: ";

		[SerializeField] protected int _RendererSortingOrder;
		public int RendererOrder { get { return _RendererSortingOrder; } }

		[HideInInspector]
		[SerializeField] protected int _RendererLayerID;
		public int RendererLayerID { 
			get { return _RendererLayerID; }
			set { _RendererLayerID = value; }
		}

		/// <summary>
		/// Nothing is applied automatically; callers must call this, and they get the renderer back
		/// for further changes.
		/// </summary>
		public Renderer SetRenderingOrder() { 
			Renderer r = GetComponent<Renderer>();
			
			r.sortingLayerID = RendererLayerID; 
			r.sortingOrder = RendererOrder;

			Debug.Log(TAG + "LayerIDSet: " + RendererLayerID + " OrderSet: " + RendererOrder); 
			Debug.Log(TAG + "LayerIDName: " + r.sortingLayerName); 

			return r;
		}
	}
}
