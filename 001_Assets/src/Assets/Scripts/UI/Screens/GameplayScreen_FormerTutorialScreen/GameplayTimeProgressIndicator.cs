/*
 * Drives the in-mission timer widget: a fill bar, a time label and three star animators that show
 * how many stars the elapsed time still earns. Awake resolves the UI pieces by ID and binds the
 * serialized animator controller objects to their animators. Start shows all three stars, caches
 * the mission data and picks a single-player or multiplayer per-frame routine, which Update then
 * calls. Both routines compute a star count and the time to the next star loss, then feed
 * SetProgress, SetStarCount and IndicateStarCountdown, which share _CurrentStarCount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Quanolix.Utility;
using Our.UI;

namespace Our.UI
{
    using Action = System.Action;
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
    public class GameplayTimeProgressIndicator: MonoBehaviour
    {
        private const string TAG = "GameplayTimeProgressIndicator: ";

        #region GUI Component Names/References

        [RequiredComponentID( typeof( Animator ) ), SerializeField]
        protected string _IndicatorAnimatorComponentID = "indicator_animator";

        [RequiredComponentID( typeof( Image ) ), SerializeField]
        protected string _ProgressIndicatorImageComponentID = "progress_indicator_image";

        [RequiredComponentID( typeof( Text ) ), SerializeField]
        protected string _TimeTextComponentID = "time_text";

        [SerializeField, RequiredComponentID( typeof( Animator ) )]
        protected string _FirstStarAnimatorComponentID = "first_star_animator";

        [SerializeField, RequiredComponentID( typeof( Animator ) )]
        protected string _SecondStarAnimatorComponentID = "second_star_animator";

        [SerializeField, RequiredComponentID( typeof( Animator ) )]
        protected string _ThirdStarAnimatorComponentID = "third_star_animator";

        // GUI
        private Animator _IndicatorAnimator;
        private Image _ProgressIndicatorImage;
        private Text _TimeText;
        private Animator _FirstStarAnimator;
        private Animator _SecondStarAnimator;
        private Animator _ThirdStarAnimator;

        #region Animator controllers

        /// <summary>
        /// Wraps one star's Animator; each field names an animator parameter, and
        /// RegisterProperties hands all five to the base class so Initialize can bind them.
        /// </summary>
        [System.Serializable]
        private class StarAnimatorController: GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _DisplayStar = new GUIAnimatorBoolProperty( "display_star" );
            public GUIAnimatorBoolProperty _HideStar = new GUIAnimatorBoolProperty( "hide_star" );
            public GUIAnimatorTriggerProperty _GainStar = new GUIAnimatorTriggerProperty( "gain_star" );
            public GUIAnimatorTriggerProperty _LoseStar = new GUIAnimatorTriggerProperty( "lose_star" );
            public GUIAnimatorBoolProperty _StarCountdown = new GUIAnimatorBoolProperty( "star_countdown" );

            protected override void RegisterProperties()
            {
                AddProperty( _DisplayStar );
                AddProperty( _HideStar );
                AddProperty( _GainStar );
                AddProperty( _LoseStar );
                AddProperty( _StarCountdown );
            }
        }

        [System.Serializable]
        private class IndicatorAnimatorController: GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _IsMultiplayer = new GUIAnimatorBoolProperty( string.Empty );

            protected override void RegisterProperties()
            {
                AddProperty( _IsMultiplayer );
            }
        }

        /// <summary>
        /// These serialized controller instances are bound to animators in Awake; before that their
        /// properties are tied to no animator.
        /// </summary>
        [SerializeField]
        private IndicatorAnimatorController _IndicatorAnimatorController = new IndicatorAnimatorController();

        [SerializeField]
        private StarAnimatorController _FirstStarAnimatorController = new StarAnimatorController();

        [SerializeField]
        private StarAnimatorController _SecondStarAnimatorController = new StarAnimatorController();

        [SerializeField]
        private StarAnimatorController _ThirdStarAnimatorController = new StarAnimatorController();

        #endregion

        #endregion

        #region NewRequiredComponents

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if ( _NewComponentsWithID == null )
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }
        private NewRequiredComponentsWithID _NewComponentsWithID;

        private void UpdateComponentsWithID()
        {
            _IndicatorAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>( _IndicatorAnimatorComponentID );
            _ProgressIndicatorImage = NewComponentsWithID.GetRegisteredComponent<Image>( _ProgressIndicatorImageComponentID );
            _TimeText = NewComponentsWithID.GetRegisteredComponent<Text>( _TimeTextComponentID );
            _FirstStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>( _FirstStarAnimatorComponentID );
            _SecondStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>( _SecondStarAnimatorComponentID );
            _ThirdStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>( _ThirdStarAnimatorComponentID );
        }

        #endregion

        #region UnityEngine API

        protected void Awake()
        {
            UpdateComponentsWithID();

            // Ordered so star index i maps to the i-th controller; SetStarCount and
            // IndicateStarCountdown index it 0 to 2, so it must exist before Start or Update run.
            _StarAnimatorControllers = new StarAnimatorController[]
            {
                _FirstStarAnimatorController,
                _SecondStarAnimatorController,
                _ThirdStarAnimatorController
            };

            // bind animator control classes to their animators
            _IndicatorAnimatorController.Initialize( _IndicatorAnimator );
            _FirstStarAnimatorController.Initialize( _FirstStarAnimator );
            _SecondStarAnimatorController.Initialize( _SecondStarAnimator );
            _ThirdStarAnimatorController.Initialize( _ThirdStarAnimator );
        }

        protected void Start()
        {
            var combatSceneController = CombatSceneController.Get();
            var multiplayerSceneController = combatSceneController as MultiplayerCombatSceneController;

            // Starting at 3 matches the three stars shown below, so SetStarCount fires no gain or
            // lose trigger until the computed count differs from 3.
            _CurrentStarCount = 3;

            // All three stars are visible after level start
            for ( int i = 0; i < 3; i++ )
            {
                _StarAnimatorControllers[i]._DisplayStar.SetValue( true );
            }

            // Cached once; UpdateSingleplayer reads its star thresholds from it every frame.
            _CurrentMissionData = MissionController.Get().CurrentMissionData;

            // The scene controller's runtime type picks the mode: only a
            // MultiplayerCombatSceneController gets the multiplayer routine and the animator's
            // multiplayer flag set true.
            if ( multiplayerSceneController != null )
            {
                _IndicatorAnimatorController._IsMultiplayer.SetValue( true );
                _Update = UpdateMultiplayer;
            }
            else
            {
                _IndicatorAnimatorController._IsMultiplayer.SetValue( false );
                _Update = UpdateSingleplayer;
            }
        }

        /// <summary>
        /// _Update stays null until Start assigns it, so no per-frame work runs before then.
        /// </summary>
        protected void Update()
        {
            if ( _Update != null )
            {
                _Update();
            }
        }

        #endregion

        #region State handling

        private Action _Update;

        // Singleplayer
        protected void UpdateSingleplayer()
        {
            var combatSceneController = CombatSceneController.Get();

            // Calculate current times
            var missionTimeSeconds = combatSceneController.GetCurrentMissionTimeSeconds();
            var numCurrentStars = _CurrentMissionData.CalcStarCountForTime( missionTimeSeconds );
            var timeToNextStar = _CurrentMissionData.CalcTimeToLoseNextStar( missionTimeSeconds );

            // Update time text
            SetMissionTime( missionTimeSeconds );

            // Update indicator
            if ( _CurrentMissionData.AllwaysGainAllObjectives )
            {
                // With this flag set the bar is held full whatever the elapsed time.
                SetProgress( 1.0f );
            }
            else
            {
                // The bar empties linearly over TimeForFirstObjective seconds; e.g. 45 s into a 90
                // s limit gives 1 - 45/90 = 0.5, and any time past the limit clamps to 0.
                var progress = Mathf.Clamp01( 1.0f - ( missionTimeSeconds / _CurrentMissionData.TimeForFirstObjective ) );
                SetProgress( progress );
            }

            // Update stars if necessary
            SetStarCount( numCurrentStars );

            // Start star countdown when its time for it
            IndicateStarCountdown( _CurrentStarCount - 1, timeToNextStar );
        }

        /// <summary>
        /// Fraction of the defense battle time below which the remaining-time label turns yellow.
        /// </summary>
        const float _TimeFractionForMultiplayerObjective = 0.333f;

        // Multiplayer
        protected void UpdateMultiplayer()
        {
            var multiplayerSceneController = CombatSceneController.Get() as MultiplayerCombatSceneController;

            // Parameters for star calculation
            float defenseBattleTimeSeconds  = GameData.Get().PlayerDataHandler.DefenseBattleTimeSeconds;
            float missionTimeSeconds        = multiplayerSceneController.GetCurrentMissionTimeSeconds();
            // Star thresholds come from the player's defense battle length, not from mission data;
            // e.g. 180 s gives silver at floor(60.12) = 60 s and bronze at floor(120.06) = 120 s.
            int   timeForSilverObjective    = Mathf.FloorToInt( 0.334f * defenseBattleTimeSeconds ); // 33% of total mission time
            int   timeForBronzeObjective    = Mathf.FloorToInt( 0.667f * defenseBattleTimeSeconds ); // 66% of total mission time

            // Calculate current times
            var numCurrentStars     = Our.MissionConfiguration.CalcStarCountForTime( missionTimeSeconds, timeForBronzeObjective, timeForSilverObjective );
            var timeToNextStar      = Our.MissionConfiguration.CalcTimeToLoseNextStar( missionTimeSeconds, timeForBronzeObjective, timeForSilverObjective);

            // Update indicator
            SetProgress( Mathf.Clamp01( 1.0f - ( missionTimeSeconds / timeForBronzeObjective ) ) );

            // Update stars if necessary
            SetStarCount( numCurrentStars );

            // Start star countdown when its time for it
            IndicateStarCountdown( _CurrentStarCount - 1, timeToNextStar );

            Color timeColor = Color.white;

            // remaining seconds on the mission
            missionTimeSeconds = Mathf.Max( 0, defenseBattleTimeSeconds - missionTimeSeconds );
            // With 180 s in total the label is white above 59.94 s left, yellow below that, and
            // red below 27 s (15 percent).
            if ( missionTimeSeconds < defenseBattleTimeSeconds * _TimeFractionForMultiplayerObjective )
            {
                timeColor = Color.yellow;
                if ( missionTimeSeconds < defenseBattleTimeSeconds * 0.15f )
                {
                    timeColor = Color.red;
                }
            }
            SetMissionTime( missionTimeSeconds, timeColor );
            // The cast truncates, so 10.9 s left is passed as 10.
            ShowWarningMessages( (int)missionTimeSeconds );
        }

        int _LastMessageTime = 0;
        /// <summary>
        /// Shows a popup once as the whole-second remaining count reaches 60, 30 or 10. This runs
        /// every frame and the count keeps the same value for about a second, so _LastMessageTime,
        /// which stores the previous frame's value, blocks repeats after the first frame. The
        /// localisation key is the number followed by " SECONDS_REMAINING".
        /// </summary>
        private void ShowWarningMessages( int secondsRemaining )
        {
            // invoke time warnings
            if ( ( secondsRemaining == 10 && _LastMessageTime != secondsRemaining ) )
            {
                SimpleMessagePopup.Get().ShowWarning( Localisation.Get().GetString( secondsRemaining + " SECONDS_REMAINING" ) );
            }
            else if ( secondsRemaining == 30 && _LastMessageTime != secondsRemaining )
            {
                SimpleMessagePopup.Get().ShowWarning( Localisation.Get().GetString( secondsRemaining + " SECONDS_REMAINING" )  );
            }
            else if ( secondsRemaining == 60 && _LastMessageTime != secondsRemaining )
            {
                SimpleMessagePopup.Get().ShowWarning( Localisation.Get().GetString( secondsRemaining + " SECONDS_REMAINING" )  );
            }

            _LastMessageTime = secondsRemaining;
        }

        // Writes a human readable representation of the given seconds to the GUI p
        private void SetMissionTime( float seconds, Color color )
        {
            _TimeText.color = color;
            _TimeText.text = GenericTimeFormatter.FormatDynamic( seconds );
        }

        // Writes a human readable representation of the given seconds to the GUI p
        private void SetMissionTime( float seconds )
        {
            _TimeText.color = Color.white;
            _TimeText.text = GenericTimeFormatter.FormatDynamic( seconds );
        }

        // Sets progressIndicator
        private void SetProgress( float progress )
        {
            // The value is used as given; both callers clamp it to 0..1 first.
            _ProgressIndicatorImage.fillAmount = progress;
        }

        // Toggles stars on/of
        private int _CurrentStarCount;
        private StarAnimatorController[] _StarAnimatorControllers;
        /// <summary>
        /// Fires a trigger only on stars whose held state changes, where star i counts as held when
        /// the count is greater than i. E.g. going from 3 to 2 fires lose only on index 2, and
        /// going from 1 to 3 fires gain on indices 1 and 2. The new count is then stored for the
        /// next comparison.
        /// </summary>
        private void SetStarCount( int starCount )
        {
            if ( starCount != _CurrentStarCount )
            {
                for ( int i = 0; i < 3; i++ )
                {
                    var cur = ( _CurrentStarCount > i );
                    var ctr = ( starCount > i );

                    if ( cur != ctr )
                    {
                        if ( ctr )
                        {
                            _StarAnimatorControllers[i]._GainStar.SetTrigger();
                        }
                        else
                        {
                            _StarAnimatorControllers[i]._LoseStar.SetTrigger();
                        }
                    }
                }

                _CurrentStarCount = starCount;
            }
        }

        /// <summary>
        /// Writes the countdown flag on all three stars each call, so a star that stops qualifying
        /// is switched off. Only the star at starIndex can be true, and only when seconds is finite
        /// and below _RemainingTimeToStartCountdown; NaN or infinite values leave it false.
        /// </summary>
        private void IndicateStarCountdown( int starIndex, float seconds )
        {
            for ( int i = 0; i < 3; ++i )
            {
                var doCountdown = false;

                if ( i == starIndex )
                {
                    if ( float.IsNaN( seconds ) || float.IsInfinity( seconds ) )
                        doCountdown = false;
                    else
                        doCountdown = seconds < _RemainingTimeToStartCountdown;
                }

                _StarAnimatorControllers[i]._StarCountdown.SetValue( doCountdown );
            }
        }

        /// <summary>
        /// Seconds before a star's loss at which its countdown animation starts; default 15.
        /// </summary>
        [SerializeField, TimeAttribute( TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds )]
        private float _RemainingTimeToStartCountdown = 15.0f;
        private MissionConfiguration _CurrentMissionData;

        #endregion
    }
}
