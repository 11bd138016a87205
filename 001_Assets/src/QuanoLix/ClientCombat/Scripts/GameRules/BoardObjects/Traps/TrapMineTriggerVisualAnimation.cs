/*
 * Sprite animation for mine reveal and trigger, driven by three public fields that callers set
 * after adding the component. Start makes the sprite fully transparent and records its scale.
 * Update advances a 0 to 1 position until it reaches _MaxAnimPos. The first half fades the sprite
 * in while it grows to its original size. The second half keeps growing it to double size and
 * tints it toward red.
 */
using UnityEngine;

namespace Our
{
    public class TrapMineTriggerVisualAnimation : MonoBehaviour
    {
        private const string TAG = "TrapMineTriggerVisualAnimation: ";

        public float _Duration = 1.0f;
        public float _MaxAnimPos = 1.0f;
        public float _AnimSpeed = 1.0f;

        private Vector3 _InitialScale;
        private float _RuntimeDuration;
        private float _AnimPos;
        private SpriteRenderer _Renderer;

        void Start()
        {
            _Renderer = GetComponent<SpriteRenderer>();

            // By default the mine trap has 0 alpha
            var col = _Renderer.color;
            col.a = 0.0f;
            _Renderer.color = col;

            _InitialScale = transform.localScale;
        }

        void Update()
        {
            // Once the position reaches _MaxAnimPos the animation freezes; raising the field later
            // resumes it from there.
            if (_MaxAnimPos <= _AnimPos)
                return;

            _RuntimeDuration += Time.deltaTime * _AnimSpeed;

            _AnimPos = Mathf.Min(_RuntimeDuration / _Duration, 1.0f);

            // alpha animates to 1-st 0.5of anim
            float alpha = Mathf.Min(_AnimPos * 2.0f, 1.0f);

            // Scale is 0 at position 0, the original size at 0.5 and double size at 1.0.
            transform.localScale = _InitialScale * (_AnimPos * 2.0f);

            // color animates from 1-st 0.5of anim

            var col = _Renderer.color;
            col.a = alpha;
            // The reduction is subtracted from the current green every frame, so the tint builds
            // up over the second half; blue copies green.
            col.g = col.g - Mathf.Max(_AnimPos - 0.5f, 0.0f) * 2.0f;
            col.b = col.g;
            _Renderer.color = col;
        }

        void OnDestroy()
        {

        }
    }
}
