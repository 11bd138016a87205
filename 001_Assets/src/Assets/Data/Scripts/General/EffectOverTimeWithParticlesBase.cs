/*
 * Base effect that spawns particles on its target when activated and stops them when finished. It
 * calls _OnFinished only on the call that first finishes it.
 */
using UnityEngine;

namespace Our
{
    // An effect over time that shows looping particles on its target while it lasts and tells listeners when it ends.
    public abstract class EffectOverTimeWithParticlesBase : EffectOverTimeBase
    {
        public System.Action _OnFinished;

        private GameObject _ParticlesPrefab;
        private ParticleEffect _Particles;

        protected EffectOverTimeWithParticlesBase(float duration, ISpecialAbilityTarget target, GameObject particlesPrefab) : base(duration, target)
        {
            _ParticlesPrefab = particlesPrefab;
        }

        public override void Activate(object activator)
        {
            base.Activate(activator);
            // Particles spawn only if the base activation left the effect active and the prefab,
            // target, transform and EffectsManager all exist.
            if (Active && _ParticlesPrefab != null && _Target != null && _Target.transform != null && EffectsManager.Get() != null)
            {
                _Particles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_ParticlesPrefab, _Target.transform.gameObject);
                _Particles.SetDontStopMode();
            }
        }

        public override void Finish(object finisher)
        {
            // Reading Finished before the base call lets a repeated Finish stop leftover particles
            // without invoking _OnFinished again.
            bool wasFinished = Finished;
            base.Finish(finisher);
            if (_Particles != null)
            {
                _Particles.ForceStop();
                _Particles = null;
            }
            if (!wasFinished && _OnFinished != null)
            {
                _OnFinished();
            }
        }
    }
}
