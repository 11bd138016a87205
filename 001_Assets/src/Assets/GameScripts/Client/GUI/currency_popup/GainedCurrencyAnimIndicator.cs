/*
 * Animates one gained-currency icon in two phases: a burst to a random offset around a start
 * point, then a flight to an end target. Initialize sets up the position and scale transitions and
 * picks a delay. AnimateExplode then sets the explode flag, and sets the main flag once that delay
 * has passed in unscaled time. Awake must run before Initialize, because it resolves the Animator
 * and the transitions that Initialize writes to. Animator_FinishAnimation hands the icon back to
 * the caller's callback.
 */
namespace Our.UI
{
    using System.Collections;
    using UnityEngine;

    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class GainedCurrencyAnimIndicator : MonoBehaviour
    {
        private const string TAG = "GainedCurrencyAnimIndicator: ";

        [RequiredComponentID(typeof(Animator), true)]
        [SerializeField]
        string _AnimatorComponentID = "animator";

        [RequiredComponentID(typeof(ScaleTransition), true)]
        [SerializeField]
        string _ScaleTransitionComponentID = "scale_transition";

        [RequiredComponentID(typeof(CombinedRectScreenTransition), true)]
        [SerializeField]
        string _PositionTransitionComponentID = "position_transition";

        /// <summary>
        /// Wraps the Animator's bool parameters and is bound to _Animator in Awake.
        /// </summary>
        [SerializeField]
        AnimatorController _AnimatorController = new AnimatorController();
        /// <summary>
        /// Distance range for the burst; each Initialize draws one radius from it.
        /// </summary>
        [SerializeField]
        FloatRange _ExplodeRadiusRange = new FloatRange();
        /// <summary>
        /// Range for the wait between Initialize and the main phase, measured in unscaled seconds.
        /// </summary>
        [SerializeField]
        FloatRange _DelayRange = new FloatRange();
        /// <summary>
        /// Range for the uniform end scale, applied equally on all three axes.
        /// </summary>
        [SerializeField]
        FloatRange _ScaleRange = new FloatRange(1.0f, 1.0f);

        Animator _Animator;
        ScaleTransition _ScaleTransition;
        CombinedRectScreenTransition _PositionTransition;
        NewRequiredComponentsWithID _NewComponentsWithID;

        OnAnimationFinishedDelegate _OnAnimationFinished;



        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();

                return _NewComponentsWithID;
            }
        }



        void UpdateComponentsWithID()
        {
            // Resolves the components by their IDs; this must run before anything reads _Animator
            // or the transitions.
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _ScaleTransition = NewComponentsWithID.GetRegisteredComponent<ScaleTransition>(_ScaleTransitionComponentID);
            _PositionTransition = NewComponentsWithID.GetRegisteredComponent<CombinedRectScreenTransition>(_PositionTransitionComponentID);
        }



        /// <summary>
        /// Unscaled time after which DelayCoroutine switches on the main phase; Initialize sets it.
        /// </summary>
        public float TimeToApproachEndTarget
        {
            get;
            private set;
        }



        public void Initialize(Transform startPoint, Transform endPoint, OnAnimationFinishedDelegate onAnimationFinished)
        {
            _OnAnimationFinished = onAnimationFinished;

            // A random unit direction in the XY plane scaled by one radius draw; for example,
            // radius 80 gives an offset 80 units long with z = 0.
            Vector3 explodeOffset = (Vector3)UnityEngine.Random.insideUnitCircle.normalized * _ExplodeRadiusRange.Random();

            // Holds the start point's position, expressed in the position transition's parent
            // space so both phases share one coordinate frame.
            Vector3 endPointPos = UnityGuiUtils.TransformWorldPosToParentRelativePos(startPoint, _PositionTransition.transform.parent);

            // Clearing the targets makes the burst run between fixed values, from the start
            // position to the start position plus the offset.
            _PositionTransition.FirstTransition.BeginValueTarget = null;
            _PositionTransition.FirstTransition.BeginValue = endPointPos;
            _PositionTransition.FirstTransition.EndValue = endPointPos + explodeOffset;
            _PositionTransition.FirstTransition.EndValueTarget = null;

            _ScaleTransition.EndValue = Vector3.one * _ScaleRange.Random();

            // The second phase also begins at the start position, not at the burst end, and uses
            // the endPoint transform as its end target.
            _PositionTransition.SecondTransition.BeginValueTarget = null;
            _PositionTransition.SecondTransition.BeginValue = endPointPos;
            _PositionTransition.SecondTransition.EndValueTarget = endPoint;

            // Reset animation.
            if (Application.isPlaying)
            {
                _AnimatorController._AnimateExplode.SetValue(false);
                _AnimatorController._AnimateMain.SetValue(false);
                _Animator.Update(1.0f);
            }

            // Example: unscaledTime 10 and a drawn delay of 0.3 make the main phase start no
            // earlier than 10.3.
            TimeToApproachEndTarget = Time.unscaledTime + _DelayRange.Random();
        }

        public void AnimateExplode()
        {
            _AnimatorController._AnimateExplode.SetValue(true);

            // If the deadline has already passed, the coroutine sets the main flag within this
            // call, before its first yield.
            StartCoroutine(DelayCoroutine());
        }

        /// <summary>
        /// Invokes the stored callback with this icon, and does nothing when no callback was passed
        /// to Initialize.
        /// </summary>
        public void Animator_FinishAnimation()
        {
            if (_OnAnimationFinished != null)
                _OnAnimationFinished(this);
        }



        IEnumerator DelayCoroutine()
        {
            // Polls once per frame; unscaled time keeps the wait independent of Time.timeScale.
            while (TimeToApproachEndTarget > Time.unscaledTime)
                yield return null;


            _AnimatorController._AnimateMain.SetValue(true);
        }



        protected void Awake()
        {
            UpdateComponentsWithID();


            // Needs _Animator, so it has to follow the component lookup.
            _AnimatorController.Initialize(_Animator);
        }



        [System.Serializable]
        class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _AnimateExplode = new GUIAnimatorBoolProperty("animate_explode");
            public GUIAnimatorBoolProperty _AnimateMain = new GUIAnimatorBoolProperty("animate_main");



            protected override void RegisterProperties()
            {
                AddProperty(_AnimateExplode);
                AddProperty(_AnimateMain);
            }
        }



        public delegate void OnAnimationFinishedDelegate(GainedCurrencyAnimIndicator icon);
    }
}
