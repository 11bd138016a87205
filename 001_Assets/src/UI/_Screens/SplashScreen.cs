/*
 * Runs a splash sequence. A foreground overlay clears to reveal each splash sprite, the sprite is
 * held, then the overlay covers it again before the next one; after the last one, the intro
 * mission is either started or left. Update drives a countdown over Phase, FindNextTextureIndex
 * picks the next entry that has a sprite and whose mode mask matches the static _Mode, and
 * ApplySprite sizes and colours the images. Only the first instance registers as the singleton.
 * Pause holds the sequence at the end of a display or of the last cover fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Our.UI
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SplashScreen : BaseUnityUIScreen, IPointerDownHandler
	{
		protected NewRequiredComponentsWithID NewComponentsWithID { get { if (_NewComponentsWithID == null) { _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>(); } return _NewComponentsWithID; } }
		private NewRequiredComponentsWithID _NewComponentsWithID;
		private void UpdateComponentsWithID()
		{
			_BackgroundImage = NewComponentsWithID.GetRegisteredComponent<Image>(_BackgroundImageComponentID);
			_SplashImage = NewComponentsWithID.GetRegisteredComponent<Image>(_SplashImageComponentID);
			_ForegroundImage = NewComponentsWithID.GetRegisteredComponent<Image>(_ForegroundImageComponentID);
		}
		
		const string TAG = "SplashScreen: ";
		private static SplashScreen _Instance;
		/// <summary>
		/// Static, so it is shared by every instance; each entry's _DisplayMode is tested against
		/// it with ContainsBit.
		/// </summary>
		public static Mode _Mode = Mode.FirstEnter;
		
		[SerializeField]
		[RequiredComponentID(typeof(Image), true)]
		string _BackgroundImageComponentID = "background_image";

		[SerializeField]
		[RequiredComponentID(typeof(Image), true)]
		string _SplashImageComponentID = "splash_image";

		[SerializeField]
		[RequiredComponentID(typeof(Image), true)]
		string _ForegroundImageComponentID = "foreground_image";
		
		[SerializeField]
		[Tooltip("Time to show single splash image. [s]")]
		float _TimeToShow = 1;

		[SerializeField]
		[Tooltip("Time to fade in or out of current splash image. [s]")]
		float _TimeToFade = 0.5f;
		
		[SerializeField]
		SplashData[] _SplashList;
		
		[SerializeField]
		[Tooltip("Scene to be loaded after all splash images for the FIRST time only. ID can be found in mission configuration data. Base scene loaded otherwise.")]
		string _IntroSceneID;
		
		[SerializeField]
		[Tooltip("If checked, splash screen will start with first splash image fully displayed. If unchecked, splash screen with start with faded out foreground.")]
		bool _StartWithFirstSplash;
		
		[SerializeField]
		[Tooltip("If checked, splash screen will fade out to next scene while last splash image is fully displayed. If unchecked, splash screen will fade out to next scene after last splash image has faded out.")]
		bool _LeaveScreenFromLastSplash;

		/// <summary>
		/// While above zero, Update decrements it instead of advancing the countdown.
		/// </summary>
		[SerializeField]
		[Tooltip("How many frames should splash screen wait until it starts animating.")]
		int _FrameDelay = 4;
		
		[System.Serializable]
		class SplashData
		{
			[SerializeField]
			public Sprite _Sprite;
			
			[SerializeField]
			public float _RelativeSize = 1;
			
			[SerializeField]
			public Color _BackgroundColor = new Color( 1, 1, 1, 0 );
			
			[SerializeField]
			[EnumMask( typeof(Mode) )]
			public int _DisplayMode = 0x0fffffff;
		} 
		
		public enum Mode : int
		{
			FirstEnter = 0,
			OnlyLogo
		}
		
		private enum Phase : int
		{
			FadeIn = 0,
			FadeOut,
			Display,
			Done
		}
		
		private Image _BackgroundImage;
		private Image _SplashImage;
		private Image _ForegroundImage;

		public int NumSplashImages { get { return _SplashList != null ? _SplashList.Length : 0; } }
		
		/// <summary>
		/// Pause and Unpause nest, so two Pause calls need two Unpause calls before the sequence
		/// moves on.
		/// </summary>
		private int _PauseCount;
		private bool IsPaused { get { return _PauseCount > 0; } }
		
		private Phase _CurrentPhase = Phase.FadeOut;
		/// <summary>
		/// Starts at -1 so the first search begins at entry 0.
		/// </summary>
		private int _CurrentTextureIndex = -1;
		private float _CurrentCountdown = 0;
		
		public static SplashScreen Get()
		{
			return _Instance;
		}

		public void Pause()
		{
			++_PauseCount;
		}
		
		public void Unpause()
		{
			--_PauseCount;
		}
		
		public void OnPointerDown( PointerEventData eventData )
		{
			SkipCurrentImage();
		}

		/// <summary>
		/// Only shortens a Display hold; zeroing the countdown lets the next unpaused Update move
		/// on. Taps during fades are ignored.
		/// </summary>
		public void SkipCurrentImage()
		{
			if( _CurrentPhase == Phase.Display )
			{
				_CurrentCountdown = 0;
			}
		}
		
		/// <summary>
		/// Starting one before splashIndex shows that entry if it qualifies, otherwise the next one
		/// that does; phase and countdown are left unchanged.
		/// </summary>
		public void SetupSplashImage( int splashIndex )
		{
			_CurrentTextureIndex = splashIndex - 1;
			
			if( NextTexture() )
			{
				ApplySprite();
			}
		}
		
		/// <summary>
		/// A duplicate returns before base.Awake and the component lookup, so it never sets up its
		/// images.
		/// </summary>
		protected void Awake()
		{
			if( _Instance == null )
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError( TAG + "Instance already exists on GameObject: " + gameObject.name );
				return;
			}
		
			base.Awake();

			UpdateComponentsWithID();
		
			OpenScreen();
			
			// With _StartWithFirstSplash, the first qualifying sprite is shown at once for
			// _TimeToShow. Otherwise the sequence starts in FadeOut with a zero countdown: the
			// screen stays covered and moves straight to the first sprite's FadeIn once the frame
			// delay ends.
			if( _StartWithFirstSplash && NextTexture() )
			{
				ApplySprite();
				_CurrentPhase = Phase.Display;
				_CurrentCountdown = _TimeToShow;
			}
			else
			{
				_CurrentPhase = Phase.FadeOut;
				_CurrentCountdown = 0;
			}
		}
		
		private void LoadNextScene()
		{
			// If the intro mission has already been completed, leave it and go back to the menu; otherwise start the intro
			MissionConfiguration introMissionData = GameData.Get().MissionDatabaseHandler.FindMissionData(_IntroSceneID);
			// A missing mission entry also leads to StartMission with the same ID.
			if (introMissionData != null && introMissionData.GetPlayerStarResult() > 0)
			{
				MissionController.Get().LeaveMission();
			}
			else
			{
				MissionController.Get().StartMission(_IntroSceneID);
			}
		}
		
		protected void Update()
		{
			// During frame-delay frames the switch still runs, with reachedDestination false, so
			// fades set alpha but no phase changes.
			bool reachedDestination = false;
			if( _FrameDelay > 0 )
			{
				--_FrameDelay;
			}
			else
			{
				_CurrentCountdown -= Time.unscaledDeltaTime;
				reachedDestination = _CurrentCountdown <= 0;
			}
			
			switch( _CurrentPhase )
			{
				case( Phase.Display ):
					// When paused, the countdown keeps going negative and the step happens on the
					// first unpaused frame.
					if( reachedDestination && !IsPaused )
					{
						if( _LeaveScreenFromLastSplash && !IsNextTextureAvailable() )
						{
							_CurrentPhase = Phase.Done;
							
							LoadNextScene();
						}
						else
						{
							_CurrentPhase = Phase.FadeOut;
							_CurrentCountdown = _TimeToFade;
						}
					}
					break;
					
				case( Phase.FadeIn ):
					// The countdown runs from _TimeToFade to 0, so alpha falls from 1 to 0 and
					// uncovers the sprite; for example, fade 0.5 with 0.2 s left gives alpha 0.4.
					SetForegroundAlpha( _CurrentCountdown / _TimeToFade );
					
					if( reachedDestination )
					{
						_CurrentPhase = Phase.Display;
						_CurrentCountdown = _TimeToShow;
					}
					break;
					
				case( Phase.FadeOut ):
					// The mirror of FadeIn: alpha rises from 0 to 1, covering the current sprite
					// before the next is applied behind it.
					SetForegroundAlpha( 1f - _CurrentCountdown / _TimeToFade );
					
					if( reachedDestination )
					{
						// Pause blocks only leaving the screen, not moving on to another sprite.
						if( NextTexture() )
						{
							_CurrentPhase = Phase.FadeIn;
							_CurrentCountdown = _TimeToFade;
							ApplySprite();
						}
						else if( !IsPaused )
						{
							_CurrentPhase = Phase.Done;
							
							// .. load next scene
							LoadNextScene();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Moves the index even when nothing qualifies, leaving it at the list length, which is
		/// reported as invalid.
		/// </summary>
		private bool NextTexture()
		{
			_CurrentTextureIndex = FindNextTextureIndex();
			return _SplashList.IsValidIndex( _CurrentTextureIndex );
		}
		
		/// <summary>
		/// The same search without moving the index; Display uses it to detect the last splash.
		/// </summary>
		private bool IsNextTextureAvailable()
		{
			return _SplashList.IsValidIndex( FindNextTextureIndex() );
		}

		/// <summary>
		/// Scans forward from the entry after the current one for a non-null entry with a sprite
		/// that allows _Mode. For example, at index 0 with entry 1 lacking a sprite and entry 2
		/// qualifying, it returns 2. With no match, or no splash Image, it returns the list length.
		/// </summary>
		private int FindNextTextureIndex()
		{
			bool found = false;
			int nextTextureIndex = _CurrentTextureIndex;

			if( _SplashImage != null && _SplashList != null )
			{
				++nextTextureIndex;
				while( !found && nextTextureIndex < _SplashList.Length )
				{
					found = ( _SplashList[nextTextureIndex] != null && _SplashList[nextTextureIndex]._Sprite != null && _SplashList[nextTextureIndex]._DisplayMode.ContainsBit( (int)_Mode ));
					
					if( !found )
					{
						++nextTextureIndex;
					}
				}
			}
			
			return found ? nextTextureIndex : _SplashList.Length;
		}
		
		private void SetForegroundAlpha( float alpha )
		{
			Color foregroundColor = _ForegroundImage.color;
			foregroundColor.a = Mathf.Clamp01( alpha );
			_ForegroundImage.color = foregroundColor;
		}
		
		private void ApplySprite()
		{
			if( _SplashImage != null )
			{
				Sprite sprite = _SplashList[_CurrentTextureIndex]._Sprite;
				_SplashImage.sprite = sprite;
				
				RectTransform splashImageTransform = _SplashImage.rectTransform;
				if( splashImageTransform != null )
				{
					// Centres the image by anchors: _RelativeSize 0.8 gives an inset of 0.1 and
					// anchors from 0.1 to 0.9. Sizes above 1 give negative insets, so the image
					// extends past its parent.
					float halfOffsetFromParent = ( 1 - _SplashList[ _CurrentTextureIndex ]._RelativeSize ) * 0.5f;
					splashImageTransform.anchorMin = new Vector2( halfOffsetFromParent, halfOffsetFromParent );
					splashImageTransform.anchorMax = new Vector2( 1f - halfOffsetFromParent, 1f - halfOffsetFromParent );
				}
			}
			
			if( _BackgroundImage != null )
			{
				// The entry's default colour is white with zero alpha, so the background is
				// invisible unless the colour is set.
				_BackgroundImage.color = _SplashList[ _CurrentTextureIndex ]._BackgroundColor;
			}
		}
	}
}
