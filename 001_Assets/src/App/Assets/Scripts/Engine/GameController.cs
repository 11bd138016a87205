using UnityEngine;

using Quanolix.Utility;

namespace Our
{
    // Intended usage: Places all scripts that would normally be called from the main GameObject in here
    public class GameController : MonoBehaviour
    {
	    /// <summary>
	    /// Starts as an empty lambda so it can be invoked without a null check.
	    /// </summary>
	    protected const string TAG = "GameController: ";
	    public delegate void OnUserInitializationFinished();
	    public OnUserInitializationFinished _OnUserInitializationFinished = () => { return; };

	    private float _DesiredGameSpeed = 1.0f;
	    /// <summary>
	    /// Used as a per-second Lerp factor, so each frame closes that fraction of the gap. At 60
	    /// fps and 3.0, that is about 5% per frame.
	    /// </summary>
	    private float _GameSpeedChange = 3.0f; //in 1/sec blend
	    private float _PreviousTimeScale = 1.0f;
	    protected static GameController _Instance = null;

	    public float _PauseSpeed = 10.0f; //in 1/sec blend				// used to lerp the pausing and "unpausing" of the game
	    protected int _PauseCount = 0;
	    private bool _ResumeGame = false;			        // changed when the time has been restored

		private bool _ClearUnusedAssetsRequested = false;

		private CloudMatchmakingPlayer _CurrentMatchmakingPlayer = null;

	    public CloudMatchmakingPlayer CurrentMatchmakingPlayer
	    {
		    get 
		    {
			    return _CurrentMatchmakingPlayer;
		    }

			set
			{
			    _CurrentMatchmakingPlayer = value;
			}
		}
	    
	    private bool _GamePaused = false;

	    public static bool GamePaused
	    {
		    get 
		    {
			    // Needs an instance, since Get() stays null until the first Awake has run.
			    return Get()._GamePaused;
		    }
	    }

	    public static GameController Get()
	    {
		    return _Instance;
	    }

	    void Awake()
	    {
		    // The first instance survives scene loads and any later copy is destroyed at once, so
		    // Get() keeps returning the first.
		    if( _Instance == null )
		    {
				DontDestroyOnLoad( gameObject );
			    _Instance = this;
		    }
		    else
		    {
				DestroyImmediate( gameObject );
			    return;
		    }
	    }

	    protected void Update()
	    {
		    UpdateGameSpeed();
	    }

		protected void LateUpdate()
	    {
			if( _ClearUnusedAssetsRequested )
			{
				// For some reason, unloading the assets in this thread sometimes leads to crash, while loading screen is running. 
				// Postponing the unloading to the later point in time fixes this issue.
				_ClearUnusedAssetsRequested = false;

				Resources.UnloadUnusedAssets();
			}
	    }

	    protected void UpdateGameSpeed()
	    {
		    //pausing game controlled by GameController to allow independent timing

		    if( _PauseCount > 0 )
		    {
			    // Lerp never reaches its target, so the scale only approaches 0. With a delta of
			    // 1/60 and _PauseSpeed 10, each frame removes about a sixth of what is left.
			    Time.timeScale = Mathf.Lerp( Time.timeScale, 0.0f, RealTime.PauseIndependentDeltaTime * _PauseSpeed );
		    }
		    else if( _ResumeGame ) 
		    {	
			    //blend back up to correct value after unpausing
			    Time.timeScale = Mathf.Lerp( Time.timeScale, _PreviousTimeScale, RealTime.PauseIndependentDeltaTime * _PauseSpeed );
				//enough time has passed for visual unpausing && time unpausing can blend faster
				if( Time.timeScale >= Mathf.Min( 0.5f, _PreviousTimeScale - 0.02f ) )
				{
					//don't have to watch for timeScale from cutscenes, just when game is being paused for menus.
					_GamePaused = false;
				}
				// The paused flag above clears earlier, at min(0.5, previous - 0.02): 0.5 for a
				// previous scale of 1.0, 0.28 for 0.3. Resume ends within 0.01 of the stored
				// scale, since the blend never lands on it exactly.
				if( Time.timeScale >= _PreviousTimeScale - 0.01f ) 
				{
					_ResumeGame = false;
				}
		    }
		    else
		    {	
			    // game is just being controlled by passed value, no paused involved
			    Time.timeScale = Mathf.Lerp( Time.timeScale, _DesiredGameSpeed, RealTime.DeltaTime * _GameSpeedChange );
		    }
	    }

		private void OnLevelWasLoaded( int level )
	    {
			// Every scene load drops all pause requests and blends back to the scale saved at the
			// last pause.
			ForceResumeGame();
	    }

		public void ClearUnusedAssets()
	    {
		    // Only flags the request, and the unload runs in the next LateUpdate. Several requests
		    // in one frame give one unload, and outside play mode nothing happens.
		    if( Application.isPlaying )
				_ClearUnusedAssetsRequested = true;
	    }

		public void ForceResumeGame()
	    {
		    _PauseCount = 0;
		    _ResumeGame = true;
	    }

		public void SetPauseGame( bool setPause )
	    {
		    if( setPause && _PauseCount == 0 )
		    {
			    // Only the first pause records the scale to restore, so nested pauses never store
			    // a partly blended value.
			    _PreviousTimeScale = Time.timeScale;
				// added this to stop the pausing from causing laggy movement.
				_GamePaused = true;
				_ResumeGame = false;
		    }

		    // Clamped at 0, so extra unpause calls never go negative. Any call that leaves the
		    // count at 0 starts the resume blend.
		    _PauseCount = Mathf.Max( _PauseCount + (setPause ? 1 : -1), 0 );

		    if( _PauseCount == 0 )
		    {
			    _ResumeGame = true;
		    }
	    }

	    public void SetGameSpeed( float gameSpeed )
	    {
		    SetGameSpeed( gameSpeed, 10.0f );
	    }

	    public void SetGameSpeed( float gameSpeed, float blendInSeconds )
	    {
		    _DesiredGameSpeed = gameSpeed;
		    // Stored as the rate UpdateGameSpeed multiplies by delta time, so a higher value
		    // blends faster.
		    _GameSpeedChange = blendInSeconds;
	    }

	    public float GetGameSpeed()
	    {
		    return _DesiredGameSpeed;
	    }
    }
}
