/*
 * Pulses the object's scale with a sine wave and spins it around z while _Animate is set, and
 * restores the captured scale and rotation when stopped. In play mode, enabling starts the
 * animation and disabling stops it. Outside play mode the animation advances only after
 * StartAnimation is called, from Update and also from OnRenderObject when the Scene view camera
 * renders.
 */
using UnityEngine;


namespace Our
{
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class RectTransformTweening : MonoBehaviour
    {
        private const string TAG = "RectTransformTweening: ";

        [HideInInspector]
        public bool _Animate = false;

        public float _RotationSpeed;
        public Vector2 _ScaleAmmount;
        public float _ScaleSpeed;

        private float _ScaleAnimPos = 0.0f;
        private float _RotationAnimPos = 0.0f;
        private float _LastRotationAnimPos = 0.0f;

        private bool _Initialized = false;

        private Vector3 _OriginalScale = Vector3.zero, _OriginalRotation = Vector3.zero;

        void OnEnable()
        {
            if( Application.isPlaying )
                StartAnimation();
        }

        void OnDisable()
        {
            StopAnimation();
        }

        void Update()
        {
            UpdateAnimations();
        }

        void OnRenderObject()
        {
            // Outside play mode this extra tick is driven by Scene view rendering.
            if( !Application.isPlaying && Camera.current.name == "SceneCamera" )
                UpdateAnimations();
        }

        public void StartAnimation()
        {
			RectTransform rectTransform = transform.GetRectTransform();
            _Animate = true;
            _OriginalRotation = rectTransform.localEulerAngles;
            _OriginalScale = rectTransform.localScale;

            _ScaleAnimPos = 0;
            _RotationAnimPos = 0;
            _LastRotationAnimPos = 0;

            _Initialized = true;
        }

        public void StopAnimation()
        {
            // Keeps the zero vectors from being written as scale and rotation before
            // StartAnimation has captured the real values, as when OnDisable runs on an object
            // that was never started.
            if( !_Initialized )
                return;

			RectTransform rectTransform = transform.GetRectTransform();
            _Animate = false;
            rectTransform.localEulerAngles = _OriginalRotation;
            rectTransform.localScale = _OriginalScale;
        }

        private void UpdateAnimations()
        {
            if (_Animate)
            {
                //Animate scale
                _ScaleAnimPos += Time.deltaTime * _ScaleSpeed;
                _RotationAnimPos += Time.deltaTime;
                // _ScaleAnimPos counts cycles: with _ScaleSpeed 2 a full sine period takes 0.5 s,
                // and scale swings by ±_ScaleAmmount on x and y while z stays at its original
                // value.
                var value = Mathf.Sin(_ScaleAnimPos * Mathf.PI * 2);

                //Animate rotation ( use different count as the scale so the object doesnt rotate at the same rate
                //every time is scales )
                transform.localScale = _OriginalScale + new Vector3(_ScaleAmmount.x * value, _ScaleAmmount.y * value, 0); 
                // Rotation is incremental: each frame adds elapsed seconds times _RotationSpeed
                // degrees to the current angle.
                float rotationSpeed = (_RotationAnimPos-_LastRotationAnimPos) * _RotationSpeed;
                transform.localEulerAngles = transform.localEulerAngles + new Vector3(0, 0, rotationSpeed);

                _LastRotationAnimPos = _RotationAnimPos;
            }
        }

        void OnDestroy()
        {
        }
    }
}
