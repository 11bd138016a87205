/*
 * Draws a splash screen through OnGUI, with a status label and a progress bar, while scene index 1
 * loads asynchronously with activation held back and game data preloads alongside it. Loading
 * starts on the second OnGUI call, so the splash is drawn first. On Android, if the scene load
 * cannot be started, the loader waits for OBBDownloadController's data-ready event and then
 * retries every half second until it starts. The scene is allowed to activate only once the
 * preload is done and the scene load has reached 0.9.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Our
{
	public class GameLoader : MonoBehaviour
	{
		[SerializeField]
		protected Texture	_SplashBackground;
		
		[SerializeField]
		protected Texture	_ProgressTexture;
		
		[SerializeField]
		protected GUIStyle	_TextStyle;
		
        private AsyncOperation 		_FirstLevelLoadOperation = null;
        private ResourceRequest		_DataResources = null;
        private bool				_LoadingGameData = false;
        private bool				_DataReady = false;
        private long 				_GuiFrames = 0;
        private string              _ErrorStatusMessage = "DOWNLOADING GAME DATA";
        private const bool          _DebugLoading = false;

		void Awake()
		{
            UpdateGraphicsSettings();
		}

        private void UpdateGraphicsSettings()
        {
            //downgrade graphics level for tablets
            //this is bad hack, but its optimization
            //needed for tablets, nothing I can do
            if (Application.platform == RuntimePlatform.Android)
            {
                string gpuInfo = SystemInfo.graphicsDeviceVersion;
                // The check only looks for "ES" and "2." in the graphics version string. Passing
                // true to DecreaseLevel also applies expensive changes.
                if (gpuInfo.Contains("ES") && gpuInfo.Contains("2."))
                {
                    QualitySettings.DecreaseLevel(true);
                }
            }
        }

        private void LoadGameData()
		{
            // Guards against starting twice; the flag is never reset.
            if (this._LoadingGameData)
            {
                return;
            }
            this._LoadingGameData = true;
            this._DataReady = LoadFirstScene();

            if (this._DataReady == false && Application.platform == RuntimePlatform.Android)
            {
                // The Android download path is used only when the first scene load could not be
                // started.
                OBBDownloadController.Get()._OnDataReady += this.OnObbDataReady;
                OBBDownloadController.Get().FetchOBBs();
            }
		}

        /// <summary>
        /// Retries itself through Invoke by method name, so renaming the method breaks the retry.
        /// Each failed attempt triggers a new fetch and sets the failure status text.
        /// </summary>
        private void OnObbDataReady()
		{
            this._DataReady = true;
            if(LoadFirstScene() == false)
            {
                //failed to load first scene

                this._DataReady = false;

                //see what went wrong, might be that obb wasn't downloaded
                OBBDownloadController.Get().FetchOBBs();
                this._ErrorStatusMessage = "GAME DATA DOWNLOAD FAILED";

                //try again, maybe download worked out...
                Invoke("OnObbDataReady", 0.5f);
            }
            else
            {
                this._ErrorStatusMessage = "GAME DATA DOWNLOAD SUCCEEDED";
            }
		}

		/// <summary>
		/// Starts an async load of the game data asset with priority 10. It returns false only if
		/// Unity returns no request.
		/// </summary>
		private bool PreloadDataAsync()
		{
			//just to start async loading of data before loading level with "dataResources"
			this._DataResources = Resources.LoadAsync<GameDataBase>("GameData/game_data");
            if(this._DataResources == null)
            {
                return false;
            }

			this._DataResources.priority = 10;
            return true;
		}

		/// <summary>
		/// Idempotent: once an operation exists, it returns true without starting another one.
		/// Activation is disabled, so the scene does not switch until OnGUI allows it.
		/// </summary>
		private bool LoadFirstScene()
		{
            if (this._FirstLevelLoadOperation == null)
            {
                this._FirstLevelLoadOperation = SceneManager.LoadSceneAsync(1);

                if(this._FirstLevelLoadOperation == null)
                {
                    return false;
                }

                this._FirstLevelLoadOperation.allowSceneActivation = false;
	            
                //start async loading of the gamedata
                GameDataBase.PreloadData();
                return true;
            }

            return true;
		}
		
		/// <summary>
		/// The percentage runs from 0 to 100. A black full-size bar is drawn first, then a white
		/// bar inset by 10% of the height on each side. The white bar's width and texture
		/// coordinate width both scale by the fraction, so the texture is not stretched. At 50%,
		/// the fill is half the inner width with a texture coordinate width of 10.
		/// </summary>
		private void DrawProgressBar(Rect position, float percentage)
		{
			var propBarProgage = percentage * 0.01f;
		
			GUI.color = Color.black;
			GUI.DrawTextureWithTexCoords(position, this._ProgressTexture, new Rect(0.0f, 0.0f, 20.0f, 1.0f));
			var border = position.height * 0.1f;
			position.xMin += border;
			position.width -= border * 2.0f;
			position.yMin += border;
			position.height -= border * 2.0f;
			position.width *= propBarProgage;
			
			GUI.color = Color.white;
			GUI.DrawTextureWithTexCoords(position, this._ProgressTexture, new Rect(0.0f, 0.0f, 20.0f * propBarProgage, 1.0f));
		}
		
		private void OnGUI()
		{
			var labelRect = new Rect(Screen.width * 0.35f, Screen.height * 0.8f, Screen.width * 0.3f, Screen.height * 0.07f);
			// Font scales with screen height from 40 at a height of 1024; a 768-pixel-tall screen
			// gets a font size of 30.
			this._TextStyle.fontSize = (int)(40.0f * (Screen.height / 1024.0f));
			GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), this._SplashBackground, ScaleMode.ScaleAndCrop);
			if (this._DataReady == true)
			{
				if (this._FirstLevelLoadOperation != null)
				{
					var loadProgress = 0.0f;

					var preloadProgress = GameDataBase.GetPreloadProgress();
					
					//50% is load level operation, 50% is async preload of game data
					loadProgress = ((preloadProgress * 0.5f) + (this._FirstLevelLoadOperation.progress * 0.5f)) * 100.0f;
					
					//when normal loading progress reached 90% and preload is finished
					if (GameDataBase.IsPreloadDone() == true && this._FirstLevelLoadOperation.progress >= 0.9f)
					{
						this._FirstLevelLoadOperation.allowSceneActivation = true;
						loadProgress = 100.0f;
					}
					
					GUI.Label(labelRect, "LOADING GAME", this._TextStyle);
					
					// Moves the rectangle down by one label height and shrinks it to a tenth of
					// that height for the bar.
					var progressBarPos = labelRect.center;
					labelRect.center = new Vector2(progressBarPos.x, labelRect.center.y + labelRect.height);

					labelRect.height *= 0.1f;
					
					DrawProgressBar(labelRect, loadProgress);
				}
			}
			else
			{
                GUI.Label(labelRect, this._ErrorStatusMessage, this._TextStyle);
			}
			this._GuiFrames++;
            // The data load is triggered exactly once, on the second OnGUI call.
            if (this._GuiFrames == 2)
			{
                LoadGameData();
			}
		}
	}
}
