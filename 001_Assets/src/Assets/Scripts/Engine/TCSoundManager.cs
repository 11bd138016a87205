/*
 * Extends the shared sound manager with volume controls for the interface, ambience and effects
 * groups, and with a persistent GUI audio source. The volume controls write decibel values to the
 * master mixer. Awake reuses or creates the GUI sound object under the persistent audio root.
 * Start adds a debug slider for each volume and then restores the saved music and sound toggles
 * from player prefs. Each setter maps a linear 0–1 value to decibels and its getter maps it back,
 * so a slider reads back the level it set.
 */
using UnityEngine;
using Quanolix;
using Quanolix.Utility;

namespace Our
{
	public class TCSoundManager : SoundManager
	{
		protected const string TAG = "TCSoundManager: ";

		public const string _MusicEnabledID = "VolumeMusic";
		public const string _TCSoundsEnabledID = "VolumeTCSounds";	
		
		[SerializeField]
		private GameObject _GuiSoundSourcePrefab = null;
		
		private SharedAudioSource _GuiAudioSource = null;
		
		private bool _TCSoundsEnabled = true;

		public SharedAudioSource GuiAudioSource
		{
			get { return _GuiAudioSource; }
		}
		
		public static TCSoundManager Get()
		{
			return (TCSoundManager)_Instance;
		}
		
		protected override void Awake()
		{
			base.Awake();
			
			if( _GuiSoundSourcePrefab != null )
			{
				// The object is looked up by the prefab's name, and a new instance is renamed to
				// that name below, so a later manager finds and reuses this object instead of
				// creating a second one.
				GameObject a = PersistentAudio.FindGameObject(_GuiSoundSourcePrefab.name);
				if( a == null )
				{
					a = Instantiate( _GuiSoundSourcePrefab, Vector3.zero, Quaternion.identity ) as GameObject;
					a.transform.parent = PersistentAudio.transform;
					a.name = _GuiSoundSourcePrefab.name;
				}
				
				_GuiAudioSource = a.GetComponent<SharedAudioSource>();
			}
		}

		protected override void Start()
		{
			base.Start();

			DebugMenuGroup rootGroup = DebugMenu.Get().AddGroup("Game").AddGroup("SoundManager");
			DebugMenu.Get().AddSlider( rootGroup, "MusicVolume", 0.0f, 1.0f, GetMusicVolume, SetMusicVolume );
			DebugMenu.Get().AddSlider( rootGroup, "AmbienceVolume", 0.0f, 1.0f, GetAmbienceVolume, SetAmbienceVolume );
			DebugMenu.Get().AddSlider( rootGroup, "GuiVolume", 0.0f, 1.0f, GetGuiVolume, SetGuiVolume );
			DebugMenu.Get().AddSlider( rootGroup, "EffectsVolume", 0.0f, 1.0f, GetEffectsVolume, SetEffectsVolume );

			// Runs after the sliders are registered, and it overwrites whatever the mixer held
			// with the saved on/off state.
			ReadSavedValues();
		}

		public void SetGuiVolume( float volume )
		{
			// Maps linear 0..1 to decibels: 1 gives 0 dB, 0 gives the -80 dB floor, and 0.5 gives
			// 80 * log10(0.5) ≈ -24.1 dB.
			if( volume == 1.0f )
				volume = 0;
			else if( volume == 0.0f )
				volume = -80;
			else
				volume = 80 * Mathf.Log10(volume);

			_MasterMixer.SetFloat( "InterfaceVolume", volume );
		}

		public float GetGuiVolume()
		{
			float volume = 0.0f;
			_MasterMixer.GetFloat( "InterfaceVolume", out volume );
			
			if( volume == -80f )
				return 0.0f;
			else if( volume == 0f )
				return 1.0f;

			// Inverse of the setter's curve, 10^(dB/80), so -24.1 dB reads back as about 0.5; the
			// exact 0 and -80 checks above match the setter's two end points.
			return Mathf.Pow( 10, -volume / -80.0f );
		}

		public void SetAmbienceVolume( float volume )
		{
			// Uses the same linear-to-decibel mapping as SetGuiVolume, applied to the ambience
			// mixer parameter.
			if( volume == 1.0f )
				volume = 0;
			else if( volume == 0.0f )
				volume = -80;
			else
				volume = 80 * Mathf.Log10(volume);
			
			_MasterMixer.SetFloat( "AmbienceVolume", volume );
		}

		public float GetAmbienceVolume()
		{
			float volume = 0.0f;
			_MasterMixer.GetFloat( "AmbienceVolume", out volume );
			if( volume == -80f )
				return 0.0f;
			else if( volume == 0f )
				return 1.0f;
			
			return Mathf.Pow( 10, -volume / -80.0f );
		}

		public void SetEffectsVolume( float volume )
		{
			// Uses the same linear-to-decibel mapping as SetGuiVolume, applied to the effects
			// mixer parameter.
			if( volume == 1.0f )
				volume = 0;
			else if( volume == 0.0f )
				volume = -80;
			else
				volume = 80 * Mathf.Log10(volume);

			_MasterMixer.SetFloat( "EffectsVolume", volume );
		}

		public float GetEffectsVolume()
		{
			float volume = 0.0f;
			_MasterMixer.GetFloat( "EffectsVolume", out volume );
			if( volume == -80f )
				return 0.0f;
			else if( volume == 0f )
				return 1.0f;
			
			return Mathf.Pow( 10, -volume / -80.0f );
		}
		
		public override void SetMusicEnabled( bool enable )
		{
			base.SetMusicEnabled ( enable );
			
			SetMusicVolume( enable ? 1f : 0f );
		}
	
		public bool GetTCSoundsEnabled()
		{
			return _TCSoundsEnabled;
		}
		
		/// <summary>
		/// The flag only records the toggle. The groups are switched by setting all three mixer
		/// volumes to full or to the -80 dB floor, which replaces any slider level set earlier.
		/// </summary>
		public void SetTCSoundsEnabled( bool enable )
		{
			_TCSoundsEnabled = enable;
			
			SetEffectsVolume( enable ? 1f : 0f );
			SetAmbienceVolume( enable ? 1f : 0f );
			SetGuiVolume( enable ? 1f : 0f );
		}
		

		/// <summary>
		/// Both keys default to 1, so a player with no saved prefs starts with music and sounds on;
		/// any nonzero stored value counts as enabled.
		/// </summary>
		private void ReadSavedValues()
		{
			int musicEnabled = PlayerPrefs.GetInt(_MusicEnabledID, 1);
			int tcSoundsEnabled = PlayerPrefs.GetInt(_TCSoundsEnabledID, 1);
						
			Get().SetMusicEnabled(musicEnabled != 0);
			Get().SetTCSoundsEnabled(tcSoundsEnabled != 0);
		}
	}
}
