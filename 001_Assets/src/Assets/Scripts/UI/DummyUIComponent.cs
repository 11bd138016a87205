/*
 * Provides a Graphic whose mesh is emptied unless _AllowRendering is set, in which case the
 * default Graphic mesh is built.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class DummyUIComponent : Graphic
    {
        private const string TAG = "DummyUIComponent: ";

        public bool _AllowRendering;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            if (_AllowRendering)
            {
                base.OnPopulateMesh(vh);
            }
            else
            {
                vh.Clear();
            }
        }
    }
}
