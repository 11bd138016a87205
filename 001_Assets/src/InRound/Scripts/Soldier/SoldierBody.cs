/*
 * Ties a soldier's Animator, ActionCentral and SoldierBrain together and receives animation events
 * and action callbacks. Awake caches these components and builds the AnimationActionController.
 * Start takes the AudioHandler from the Soldier, which resolves it in its own Awake, and then
 * starts the controller. Animation events forward shots to the active shoot action and play
 * footstep and idle sounds. The state queries read the brain's state flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Our
{
    public class SoldierBody : MonoBehaviour
    {
        private Animator _Animator;
        private AudioHandler _AudioHandler;
        protected bool _AnimTerminated;
        public float RotationSpeed = 360.0f;

        public Soldier Outer { get; private set; }
        public SoldierBrain Brain { get; private set; }
        public AnimationActionController AnimationActionController { get; private set; }
        public Animator Animator { get { return _Animator; } }
        public AnimBehaviourBase CurrentAnimBehaviour { get; set; }
        public AudioHandler AudioHandler { get { return _AudioHandler; } }
        protected ActionCentral _ActionCentral { get; private set; }
        public ActionCentral ActionCentral { get { return _ActionCentral; } }

        void Awake()
        {
            Outer = GetComponent<Soldier>();
            _Animator = GetComponent<Animator>();
            _ActionCentral = GetComponent<ActionCentral>();
            Brain = GetComponent<SoldierBrain>();
            AnimationActionController = new AnimationActionController(this);
        }

        void Start()
        {
            // Read in Start rather than Awake because Soldier picks its AudioHandler, including
            // the fallback lookup, during its own Awake.
            _AudioHandler = Outer.AudioHandler;
            AnimationActionController.OnStart();
        }

        /// <summary>
        /// Every action goes through the shared ActionCentral, which is where Soldier's OnAction
        /// listener sees it.
        /// </summary>
        public void ProcessAction(Action newAction)
        {
            _ActionCentral.DoAction(newAction);
        }

        public void OnSoldierSpawnAction(SoldierSpawnAction action)
        {
            // The spawn action is finished at once, and then the spawn sound plays.
            action.Finish(this);
            AudioHandler.PlaySpawn();
        }

        void OnSoldierIdleAction(SoldierIdleAction action)
        {
        }

        public bool IsIdling()
        {
            return Brain.IdleState.IsActive;
        }

        public bool IsMoving()
        {
            return Brain.MoveState.IsActive;
        }

        public bool IsDoingSpecialAbility()
        {
            return Brain.SpecialAbilityState.IsActive;
        }

        public void OnSoldierDeathAnimFinished(float waitTime)
        {
            // Started by name, so the string must match the coroutine below; after waitTime
            // seconds the whole soldier GameObject is destroyed.
            StartCoroutine("ExecuteDying", waitTime);
        }

        IEnumerator ExecuteDying(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            Destroy(gameObject);
        }

        void OnSoldierShootAction(SoldierShootAction action)
        {
            if (Outer.SoldierType == SoldierType.Machinegunner)
            {
                if (action.Target != null)
                {
                }
            }
        }

        /// <summary>
        /// A fire event only has an effect while a SoldierShootAction is active, and each event in
        /// the animation calls OnFire once.
        /// </summary>
        void AnimEventShoot(AnimationEvent animEvent)
        {
            SoldierShootAction action = _ActionCentral.GetActiveAction<SoldierShootAction>();
            if (action != null)
            {
                action.OnFire(animEvent);
            }
        }

        void AnimEventFootstep()
        {
            // Audio events are dropped when no AudioHandler was found.
            if (_AudioHandler != null)
            {
                _AudioHandler.PlayFootstep();
            }
        }

        void AnimEventPlayIdleSound()
        {
            if (_AudioHandler != null)
            {
                _AudioHandler.PlayIdle();
            }
        }
    }
}
