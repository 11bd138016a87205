/*
 * Applies the RectTransform MirrorTransform extension to this object's RectTransform, with
 * _MirroredTransform as argument, in Awake and again in Start. With _UpdateEachFrame set it
 * repeats every Update; otherwise Start disables the component so Update never runs.
 */
using UnityEngine;

namespace Our
{
    [RequireComponent(typeof(RectTransform))]
    public class MirrorRectTransform : MonoBehaviour
    {
        private const string TAG = "MirrorRectTransform: ";

        //--------------------------------------------------
        // Serialized fields
        //--------------------------------------------------

        [SerializeField] private RectTransform _MirroredTransform = null;
        /// <summary>
        /// When false, the component stays active only for Awake and Start.
        /// </summary>
        [SerializeField] private bool _UpdateEachFrame = false;

        //--------------------------------------------------
        // Properties
        //--------------------------------------------------

        private RectTransform RectTransform { get { return transform as RectTransform; } }

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------

        [ContextMenu("Mirror Transform")]
        public void MirrorTransform()
        {
            // With no transform assigned, every call is skipped without error.
            if(_MirroredTransform != null)
            {
                RectTransform.MirrorTransform(_MirroredTransform);
            }
        }

        //--------------------------------------------------
        // Unity methods
        //--------------------------------------------------

        protected void Awake()
        {
            MirrorTransform();
        }

        protected void Start()
        {
            MirrorTransform();

            if(!_UpdateEachFrame)
            {
                enabled = false;
            }
        }

        protected void Update()
        {
            MirrorTransform();

            // If the flag is cleared while running, one last mirror happens before the component
            // turns itself off.
            if(!_UpdateEachFrame)
            {
                enabled = false;
            }
        }
    }
}
