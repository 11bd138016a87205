/*
 * Widget that keeps two toggles in step with the sound manager's music and sound-effect switches
 * and saves the choices to PlayerPrefs. Awake resolves the toggles and subscribes to their
 * changes. Start, and every later OnEnable, copies the manager's state into the toggles. A toggle
 * change writes to the manager, reads the state back into both toggles, and stores 1 or 0 under
 * that toggle's PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
  [RequireComponent(typeof(NewRequiredComponentsWithID))]
  public class SoundSettingsWidget: MonoBehaviour
  {
    private const string TAG = "SoundSettingsWidget: ";
    [SerializeField]
    [RequiredComponentID(typeof(Toggle))]
    private string _MusicToggleComponentID = "music_toggle";
    [SerializeField]
    [RequiredComponentID(typeof(Toggle))]
    private string _AudioToggleComponentID = "audio_toggle";
    private Toggle _MusicToggle;
    private Toggle _AudioToggle;
    private NewRequiredComponentsWithID _NewComponentsWithID;
    /// <summary>
    /// Set in Start. Unity calls the first OnEnable before Start, so that first refresh is skipped
    /// and Start does it instead, only if the component is enabled.
    /// </summary>
    private bool _IsPrepared;

    
    /// <summary>
    /// Fetched through GetOrAddComponent on first use and cached in the field afterwards.
    /// </summary>
    protected NewRequiredComponentsWithID                 NewComponentsWithID
    {
      get
      {
        if(_NewComponentsWithID == null)
          _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();

        return _NewComponentsWithID;
      }
    }


    private void UpdateComponentsWithID()
    {
      _MusicToggle = NewComponentsWithID.GetRegisteredComponent<Toggle>(_MusicToggleComponentID);
      _AudioToggle = NewComponentsWithID.GetRegisteredComponent<Toggle>(_AudioToggleComponentID);
    }


    protected void Awake()
    {
      UpdateComponentsWithID();

      _MusicToggle.onValueChanged.AddListener(OnMusicToggleValueChanged);
      _AudioToggle.onValueChanged.AddListener(OnAudioToggleValueChanged);
    }

    
    protected void Start()
    {
      _IsPrepared = true;
      if(enabled)
        UpdateSoundState();
    }


    protected void OnEnable()
    {
      if(_IsPrepared)
        UpdateSoundState();
    }


    private void UpdateSoundState()
    {
      _MusicToggle.isOn = TCSoundManager.Get().GetMusicEnabled();
      _AudioToggle.isOn = TCSoundManager.Get().GetTCSoundsEnabled();
    }


    private void OnMusicToggleValueChanged(bool value)
    {
      // Uses the toggle's own isOn rather than the value argument. Reading the manager back
      // afterwards makes the saved pref reflect the state the manager actually holds.
      TCSoundManager.Get().SetMusicEnabled(_MusicToggle.isOn);
      UpdateSoundState();
      PlayerPrefs.SetInt("VolumeMusic", TCSoundManager.Get().GetMusicEnabled() ? 1 : 0);
    }


    private void OnAudioToggleValueChanged(bool value)
    {
      TCSoundManager.Get().SetTCSoundsEnabled(_AudioToggle.isOn);
      UpdateSoundState();
      PlayerPrefs.SetInt("VolumeTCSounds", TCSoundManager.Get().GetTCSoundsEnabled() ? 1 : 0);
    }
  }
}
