/*
 * Receives Animator animation events and matches each event's string parameter to a configured
 * entry, which can spawn an effect and play a sound at an offset from this object. Particle
 * prefabs go through the effects manager, other prefabs are instantiated and parented directly,
 * and the sound is played through the sound manager.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Our
{
    public class AnimationEventHandler : MonoBehaviour
    {
        [Serializable]
        public class Event
        {
            public string EventName;
            public GameObject EffectPrefab;
            public string SoundId;
            public Vector3 RelativePosition;
            public Rotation RelativeRotation;
            public bool IsParticleSystem = true;
        }
        [SerializeField] List<Event> _Events = new List<Event>();

        /// <summary>
        /// Runs as the animation event function named AnimEvent; the clip's event must set its
        /// string parameter to the entry's EventName.
        /// </summary>
        private void AnimEvent(AnimationEvent animEvent)
        {
            // Find returns the first matching entry, so later duplicates are ignored, and an
            // unmatched name does nothing.
            Event foundEvent = _Events.Find(o => o.EventName == animEvent.stringParameter);
            if (foundEvent != null)
            {
                // Particle spawn
                if (foundEvent.EffectPrefab != null)
                {
                    if (foundEvent.IsParticleSystem)
                    {
                        ParticleEffect effect = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(foundEvent.EffectPrefab, gameObject);
                        if (effect != null)
                        {
                            effect.transform.localPosition = foundEvent.RelativePosition;
                            effect.transform.localRotation = foundEvent.RelativeRotation.ToQuaternion();
                        }
                    }
                    else
                    {
                        GameObject effect = GameObject.Instantiate(foundEvent.EffectPrefab) as GameObject;
                        // Parenting before setting local position and rotation makes the offsets
                        // relative to this object.
                        effect.transform.parent = transform;
                        effect.transform.localPosition = foundEvent.RelativePosition;
                        effect.transform.localRotation = foundEvent.RelativeRotation.ToQuaternion();
                    }
                }

                // Sound play
                if (!string.IsNullOrEmpty(foundEvent.SoundId))
                {
                    TCSoundManager.Get().Play(foundEvent.SoundId, gameObject, foundEvent.RelativePosition);
                }
            }
        }
    }
}
