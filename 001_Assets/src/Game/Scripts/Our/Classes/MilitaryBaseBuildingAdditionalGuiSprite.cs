using UnityEngine;

namespace Our
{
#if UNITY_EDITOR
    [ExecuteInEditMode]
#endif // UNITY_EDITOR
    [RequireComponent(typeof(SpriteRenderer))]
    public class MilitaryBaseBuildingAdditionalGuiSprite : MonoBehaviour
    {
        private const string TAG = "MilitaryBaseBuildingAdditionalGuiSprite: ";

        private SpriteRenderer _SpriteRenderer;
        public SpriteRenderer SpriteRenderer
        {
            get
            {
                if (_SpriteRenderer == null) { _SpriteRenderer = GetComponent<SpriteRenderer>(); }

                return _SpriteRenderer;
            }
        }

#if UNITY_EDITOR
        // ******************** MONO BEHAVIOUR ********************

        private void Update()
        {
            if (!Application.isPlaying)
            {
                if (_SpriteRenderer == null) { _SpriteRenderer = GetComponent<SpriteRenderer>(); }
            }
        }
#endif // UNITY_EDITOR
    }
}
