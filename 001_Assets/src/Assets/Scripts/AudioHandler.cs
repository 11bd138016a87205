/*
 * Component that plays named sounds for one unit through a SharedAudioSource, with each category
 * picking an ID from a configured array. Most categories pick a random ID on every call, while
 * shots and footsteps can instead use an index rolled once in Awake, so one handler keeps the same
 * sound for its whole life. An empty or null array makes the matching Play call do nothing.
 */
using UnityEngine;

namespace Our
{
    public class AudioHandler : MonoBehaviour
    {
        protected const string TAG = "AudioHandler: ";

        /// <summary>
        /// Chooses when a random sound ID is picked: PerInstance rolls once per handler in Awake,
        /// PerSound rolls on every play call.
        /// </summary>
        private enum RandomType
        {
            PerInstance,
            PerSound
        }

        /// <summary>
        /// Looked up on the same GameObject in Awake when it is not assigned in the inspector.
        /// </summary>
        [SerializeField] SharedAudioSource _AudioSource;

        /// <summary>
        /// Shot selection defaults to PerInstance, the first enum value, since no initializer is
        /// given.
        /// </summary>
        [SerializeField] RandomType _ShotRandom;
        [SerializeField] string[] _ShotSoundIDs;

        /// <summary>
        /// Index into _ShotSoundIDs rolled in Awake; it stays 0 when the array is empty or null.
        /// </summary>
        int _RandomShotIndex;

        [SerializeField] string _ReloadSoundID = string.Empty;
        [SerializeField] string _ReloadBSoundID = string.Empty;

        /// <summary>
        /// Footsteps default to a fresh random sound on every step.
        /// </summary>
        [SerializeField] RandomType _FootstepRandom = RandomType.PerSound;
        [SerializeField] string[] _FootstepSoundIDs;

        /// <summary>
        /// Index into _FootstepSoundIDs rolled in Awake, used only in PerInstance mode.
        /// </summary>
        int _RandomFootstepIndex;

        [SerializeField] string[] _DeathSoundIDs;
        [SerializeField] string[] _SpawnSoundIDs;
        [SerializeField] string[] _SpecialAbilitySoundIDs;
        [SerializeField] string[] _JumpOverCoverSoundIDs;
        [SerializeField] string[] _VictorySoundIDs;
        [SerializeField] string[] _MortarIncomingSoundIDs;

        [SerializeField] string[] _LegalMovementSoundIDs;
        [SerializeField] string[] _IllegalMovementSoundIDs;
        [SerializeField] string[] _IdleSoundIDs;


        private void Awake()
        {
            if (_AudioSource == null)
            {
                _AudioSource = GetComponent<SharedAudioSource>();
            }

            // So that at game startup each handler has a different random sound, but does not change once in battle
            if (_ShotSoundIDs != null && _ShotSoundIDs.Length > 0)
            {
                // Integer Random.Range excludes its max, so a length of 3 yields 0, 1 or 2, always
                // a valid index.
                _RandomShotIndex = UnityEngine.Random.Range(0, _ShotSoundIDs.Length);
            }

            if (_FootstepSoundIDs != null && _FootstepSoundIDs.Length > 0)
            {
                _RandomFootstepIndex = UnityEngine.Random.Range(0, _FootstepSoundIDs.Length);
            }
        }
        
        public void PlayClip(string id)
        {
            _AudioSource.PlayClip(id);
        }

        public void Stop()
        {
            _AudioSource.Stop();
        }

        public void PlayShot()
        {
            if (_ShotSoundIDs == null || _ShotSoundIDs.Length == 0)
            {
                return;
            }

            // PerSound rolls a new index for every shot, so consecutive shots may repeat or
            // differ.
            if(_ShotRandom == RandomType.PerSound)
            {
                int index = UnityEngine.Random.Range(0, _ShotSoundIDs.Length);
                _AudioSource.PlayClip(_ShotSoundIDs[index]);
            }
            else // per instance
            {
                // Uses the index fixed in Awake, so repeated shots from this handler all sound the
                // same.
                _AudioSource.PlayClip(_ShotSoundIDs[_RandomShotIndex]);
            }
        }

        public void PlayReload()
        {
            // Unlike PlayReloadB, this passes the ID on even when it is empty.
            _AudioSource.PlayClip(_ReloadSoundID);
        }

        public void PlayReloadB()
        {
            // The B reload sound is optional; an empty or null ID skips playback.
            if (!string.IsNullOrEmpty(_ReloadBSoundID))
            {
                _AudioSource.PlayClip(_ReloadBSoundID);
            }
        }

        public void PlayFootstep()
        {
            if (_FootstepSoundIDs == null || _FootstepSoundIDs.Length == 0)
            {
                return;
            }

            if(_FootstepRandom == RandomType.PerSound)
            {
                int index = UnityEngine.Random.Range(0, _FootstepSoundIDs.Length);
                _AudioSource.PlayClip(_FootstepSoundIDs[index]);
            }
            else // per instance
            {
                _AudioSource.PlayClip(_FootstepSoundIDs[_RandomFootstepIndex]);
            }
        }

        public void PlayDeath()
        {
            if (_DeathSoundIDs == null || _DeathSoundIDs.Length == 0)
            {
                return;
            }

            // Death and each later category always pick afresh per call, with no per-instance
            // option.
            int index = UnityEngine.Random.Range(0, _DeathSoundIDs.Length);
            _AudioSource.PlayClip(_DeathSoundIDs[index]);
        }

        public void PlaySpawn()
        {
            if (_SpawnSoundIDs == null || _SpawnSoundIDs.Length == 0)
            {
                return;
            }

            int index = UnityEngine.Random.Range(0, _SpawnSoundIDs.Length);
            _AudioSource.PlayClip(_SpawnSoundIDs[index]);
        }

        public void PlaySpecialAbility()
        {
            if (_SpecialAbilitySoundIDs == null || _SpecialAbilitySoundIDs.Length == 0)
            {
                return;
            }

            int index = UnityEngine.Random.Range(0, _SpecialAbilitySoundIDs.Length);
            _AudioSource.PlayClip(_SpecialAbilitySoundIDs[index]);
        }

        public void PlayJumpOverCover()
        {
            if (_JumpOverCoverSoundIDs == null || _JumpOverCoverSoundIDs.Length == 0)
            {
                return;
            }

            int index = UnityEngine.Random.Range(0, _JumpOverCoverSoundIDs.Length);
            _AudioSource.PlayClip(_JumpOverCoverSoundIDs[index]);
        }

        public void PlayVictory()
        {
            if (_VictorySoundIDs == null || _VictorySoundIDs.Length == 0)
            {
                return;
            }

            int index = UnityEngine.Random.Range(0, _VictorySoundIDs.Length);
            _AudioSource.PlayClip(_VictorySoundIDs[index]);
        }

        public void PlayMortarIncoming()
        {
            if (_MortarIncomingSoundIDs == null || _MortarIncomingSoundIDs.Length == 0)
            {
                return;
            }

            int index = UnityEngine.Random.Range(0, _MortarIncomingSoundIDs.Length);
            _AudioSource.PlayClip(_MortarIncomingSoundIDs[index]);
        }

        public void PlayLegalMovement()
        {
            if (_LegalMovementSoundIDs == null || _LegalMovementSoundIDs.Length == 0)
            {
                return;
            }

            int index = UnityEngine.Random.Range(0, _LegalMovementSoundIDs.Length);
            _AudioSource.PlayClip(_LegalMovementSoundIDs[index]);
        }

        public void PlayIllegalMovement()
        {
            if (_IllegalMovementSoundIDs == null || _IllegalMovementSoundIDs.Length == 0)
            {
                return;
            }

            int index = UnityEngine.Random.Range(0, _IllegalMovementSoundIDs.Length);
            _AudioSource.PlayClip(_IllegalMovementSoundIDs[index]);
        }

        public void PlayIdle()
        {
            if (_IdleSoundIDs == null || _IdleSoundIDs.Length == 0)
            {
                return;
            }

            int index = UnityEngine.Random.Range(0, _IdleSoundIDs.Length);
            _AudioSource.PlayClip(_IdleSoundIDs[index]);
        }
    }
}
