using UnityEngine;

namespace Our
{
	/// <summary>
	/// Displays the average frame rate during a defined time interval.
	/// </summary>
	public class AveragedFPSCounter : MonoBehaviour 
	{
		// Constants -----------------------------------------------------------
		private const string TAG = "AveragedFPSCounter: ";
		
		// Properties ----------------------------------------------------------
		/// <summary>
		/// How often the FPS indicator will be updated. [s]
		/// </summary>
		[SerializeField][Tooltip("How often the FPS indicator will be updated. [s]")]
		private float _UpdateTime = 1;

		/// <summary>
		/// Limit for fps to be displayed with single decimal precision. Values equal and above this limit will be rounded without any decimal part.
		/// </summary>
		[SerializeField][Tooltip("Limit for fps to be displayed with single decimal precision. Values equal and above this limit will be rounded without any decimal part.")]
		private float _TopLimitForFpsWithDecimals = 10;

		private float KeyFrameTime;
		private int FrameCount;
		private string _FpsStat = string.Empty;
		private GUIStyle _LabelStyle;

		//UPDATING
		protected void Awake() 
		{
			// 2x2 half-transparent white texture used as the label background.
			Texture2D bgTexture = new Texture2D(2, 2);
			Color bgColor = new Color(1f, 1f, 1f, 0.5f);
			Color[] pixels = new Color[bgTexture.width * bgTexture.height];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = bgColor;
			}
			bgTexture.SetPixels(pixels);

			_LabelStyle 			= new GUIStyle("Label");
			_LabelStyle.normal.background 	= bgTexture;
			_LabelStyle.fontStyle 			= FontStyle.Bold;
			_LabelStyle.alignment 			= TextAnchor.MiddleCenter;
		}

		protected void Update() 
		{
			FrameCount ++;
			
			//check if update time interval passed
			var frameTime = Time.unscaledTime - KeyFrameTime;
			// Unscaled time keeps the average correct while the game is slowed or paused.
			// KeyFrameTime starts at 0, so the first report covers the time since startup.
			if (frameTime >= _UpdateTime)
			{
				//update fps display
				var averageForFrame = frameTime / FrameCount;
				var fpsBase = 1 / averageForFrame;

				string fpsText;

				// Below the limit one decimal is kept, e.g. 7.46 shows as "7.5".
				if (fpsBase < _TopLimitForFpsWithDecimals)
				{
					fpsText = fpsBase.ToString("0.0");
				}
				else
				{
					int roundFpsBase = Mathf.RoundToInt(fpsBase);
					fpsText = roundFpsBase.ToString();
				}


				_FpsStat = string.Format("{0} FPS, {1} ms", fpsText, Mathf.RoundToInt(averageForFrame * 1000).ToString("0"));
		
				//restart counter
				KeyFrameTime = Time.unscaledTime;
				FrameCount = 0;
			}
		}
		
		protected void OnGUI() 
		{
		    GUI.Label(new Rect(Camera.main.pixelWidth - 300, 0, 175, 25), _FpsStat, _LabelStyle);
		}
	}
}
