/*
 * Holds two inspector-assigned prefabs, for healer and healed-target particles, and has no
 * behaviour itself.
 */
using UnityEngine;

namespace Our
{
    public class MedicVfxParticles : MonoBehaviour
    {
        private const string TAG = "MedicVfxParticles: ";

        [SerializeField]
        public GameObject _MedicHealingParticlesPrefab;

        [SerializeField]
        public GameObject _TargetHealingParticlesPrefab;
    }
}
