using System.Collections.Generic;
using Our;
using Our.UI;
using Quanolix.Utility;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AudioTests : EngineTest
    {
        // The sound manager of the game's first scene, over a master mixer; the scene's audio settings hold one bank with "shot".
        private static T CreateSoundManager<T>() where T : SoundManager
        {
            new GameObject("App").AddComponent<App>();
            DebugToolsTests.CreateDebugMenu();
            var go = new GameObject("SoundManager");
            // Unity delays Awake and OnEnable of components added to an inactive object.
            // Deactivating first lets the fields below be in place when the manager starts.
            go.SetActive(false);
            T manager = go.AddComponent<T>();
            PlatformTests.Set(manager, "_MasterMixer", new AudioMixer());
            PlatformTests.Set(manager, "_MaxSpcificSoundLimit", 1);
            // Only TCSoundManager is given a GUI sound source prefab.
            if (manager is TCSoundManager) PlatformTests.Set(manager, "_GuiSoundSourcePrefab", new GameObject("gui_audio", typeof(AudioSource), typeof(SharedAudioSource)));
            go.SetActive(true);

            var prefab = new GameObject("shot_prefab");
            prefab.AddComponent<AudioSource>().clip = AudioClip.Create("shot", 0.5f);
            prefab.AddComponent<Sound>();
            var bank = ScriptableObject.CreateInstance<Soundbank>();
            bank.Sounds.Add("shot", prefab);
            var settings = new GameObject("SceneAudioSettings");
            // This is inactive for the same reason: the soundbanks must be set before the settings
            // component wakes.
            settings.SetActive(false);
            PlatformTests.Set(settings.AddComponent<SceneAudioSettings>(), "_Soundbanks", new List<Soundbank> { bank });
            settings.SetActive(true);
            EngineLoop.Step();
            return manager;
        }

        /// <summary>
        /// Counts only playing instances. A finished Sound stays under SceneAudio to be reused, so
        /// counting components alone would not do.
        /// </summary>
        private static int PlayingShots()
        {
            int playing = 0;
            foreach (Sound sound in SoundManager.Get().SceneAudio.GetComponentsInChildren<Sound>())
            {
                playing += sound.IsPlaying ? 1 : 0;
            }
            return playing;
        }

        // A14: a unit's audio handler plays its shot clip on the unit's shared audio source; an animation event
        // of the unit plays its sound through the game's sound manager, attached to the unit.
        [Fact]
        public void UnitSoundClipsAndAnimationEventSounds()
        {
            CreateSoundManager<TCSoundManager>();
            // The bank gets a "shot" clip as well as its "shot" prefab. The handler's one-shot is
            // checked below by that clip's name.
            SceneAudioSettings.Get().Soundbanks[0].Clips.Add("shot", AudioClip.Create("shot", 0.5f));
            var unit = new GameObject("unit", typeof(AudioSource), typeof(SharedAudioSource));
            unit.SetActive(false);
            AudioHandler handler = unit.AddComponent<AudioHandler>();
            PlatformTests.Set(handler, "_ShotSoundIDs", new[] { "shot" });
            PlatformTests.Set(unit.AddComponent<AnimationEventHandler>(), "_Events", new List<AnimationEventHandler.Event> { new AnimationEventHandler.Event { EventName = "fire", SoundId = "shot" } });
            unit.SetActive(true);

            handler.PlayShot();
            Assert.Equal("shot", unit.GetComponent<AudioSource>().lastOneShot.name);

            // The event's string parameter matches EventName "fire", which maps to SoundId "shot".
            // The resulting Sound is found as a child of the unit.
            unit.SendMessage("AnimEvent", new AnimationEvent { stringParameter = "fire" });
            Sound sound = unit.GetComponentInChildren<Sound>();
            Assert.True(sound.IsPlaying);
        }

        // B63: the camera shakes about its place while shake time is left, then settles back where it was.
        [Fact]
        public void CameraShakesThenSettles()
        {
            var cameraObject = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            cameraObject.transform.localPosition = new Vector3(0, 0, -10);
            CameraShake shake = cameraObject.AddComponent<CameraShake>();
            // This is shake time left. The offset each frame is bounded by shakeAmount, checked
            // with a 0.001 float tolerance.
            shake.shake = 0.2f;

            EngineLoop.Step();
            Assert.NotEqual(new Vector3(0, 0, -10), cameraObject.transform.localPosition);
            Assert.True(Vector3.Distance(new Vector3(0, 0, -10), cameraObject.transform.localPosition) <= shake.shakeAmount + 0.001f);

            // Thirty frames must use up the 0.2 of shake time.
            EngineLoop.RunFrames(30);
            Assert.True(shake.shake <= 0f);
            Assert.True(Vector3.Distance(new Vector3(0, 0, -10), cameraObject.transform.localPosition) < 0.001f);
        }

        // B63: a placeable's mount carries the attachment of the highest level not above its visual level;
        // a level change swaps it and the sprite controller shows the matching level's sprite.
        [Fact]
        public void LevelBasedVisualsFollowTheLevel()
        {
            var placeable = new GameObject("turret");
            placeable.SetActive(false);
            var mount = new GameObject("mount");
            mount.transform.SetParent(placeable.transform);
            var attachments = new List<LevelBasedVisualAttachment.Attachments>();
            // Levels 0 and 2 each get both an attachment and a sprite visual.
            foreach (int level in new[] { 0, 2 })
            {
                var item = new LevelBasedVisualAttachment.Attachments { _Level = level };
                item._Prefabs.Add(new GameObject("barrel_" + level));
                attachments.Add(item);
                var visual = new GameObject("SpriteVisualLevel", typeof(SpriteRenderer));
                visual.transform.SetParent(placeable.transform);
                PlatformTests.Set(visual.AddComponent<SpriteVisualLevel>(), "_VisualAtLevel", level);
            }
            PlatformTests.Set(mount.AddComponent<LevelBasedVisualAttachment>(), "_Attachments", attachments);
            var builder = placeable.AddComponent<LevelBasedVisualBuilder>();
            var sprites = placeable.AddComponent<SpriteVisualLevelController>();
            placeable.SetActive(true);
            // Unity names an instantiated copy with "(Clone)". On activation the level-0 barrel is
            // mounted.
            Assert.Equal("barrel_0(Clone)", mount.transform.GetChild(0).name);

            // For level 3, the highest level not above it is 2. For level 1 it is 0, as the sprite
            // checks below show.
            builder.SetVisualLevel(3);
            EngineLoop.Step();
            // GetComponentsInChildren includes the mount's own transform, so it is left out.
            // Single then shows the level-0 barrel was removed, not kept beside the new one.
            Assert.Equal("barrel_2(Clone)", Assert.Single(mount.GetComponentsInChildren<Transform>(), t => t != mount.transform).name);
            Assert.Equal(2, sprites.EnableVisual(3).GetComponent<SpriteVisualLevel>().VisualAtLevel);
            Assert.Equal(0, sprites.EnableVisual(1).GetComponent<SpriteVisualLevel>().VisualAtLevel);
        }

        // B60: a sound plays from the pool by id; while it plays another instance is made, up to the per-id cap,
        // and a finished one is played again instead of a new one.
        [Fact]
        public void PooledSoundsByIdUpToTheCap()
        {
            SoundManager manager = CreateSoundManager<SoundManager>();

            manager.Play("shot", Vector3.zero);
            manager.Play("shot", Vector3.zero);
            manager.Play("shot", Vector3.zero);
            // The third play of the same id makes no third instance.
            Assert.Equal(2, PlayingShots());
            Assert.Equal(2, manager.SceneAudio.GetComponentsInChildren<Sound>().Length);

            // Sixty frames let the 0.5 s clip finish.
            EngineLoop.RunFrames(60);
            Assert.Equal(0, PlayingShots());
            manager.Play("shot", Vector3.zero);
            Assert.Equal(1, PlayingShots());
            // A finished instance is played again, so the count stays at two.
            Assert.Equal(2, manager.SceneAudio.GetComponentsInChildren<Sound>().Length);
        }

        // B60 error path: an unknown sound id is answered with a warning and plays nothing.
        [Fact]
        public void UnknownSoundIdIsRefused()
        {
            SoundManager manager = CreateSoundManager<SoundManager>();
            var warnings = new List<string>();
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Warning) warnings.Add(message); };

            manager.Play("no_such_sound");

            Assert.Contains("SoundManager: Failed to create sound - ID not found: no_such_sound", warnings);
            Assert.Empty(manager.SceneAudio.GetComponentsInChildren<Sound>());
        }

        // A56/B39: the saved settings are read at start; a button pressed and released in one frame plays the click sound,
        // and again when it is touched a second time;
        // the settings toggles switch music and sounds and save them.
        [Fact]
        public void SoundTogglesAreKeptInPlayerPrefs()
        {
            // This is written before the manager is made, so the saved setting is read when it
            // starts. Disabled music gives a volume of 0.
            PlayerPrefs.SetInt(TCSoundManager._MusicEnabledID, 0);
            TCSoundManager manager = CreateSoundManager<TCSoundManager>();
            Assert.False(manager.GetMusicEnabled());
            Assert.Equal(0f, manager.GetMusicVolume());

            GestureTests.UIObject<Button>(GestureTests.InputScene(), new Vector2(300, 300), new Vector2(100, 50));
            // The click sound module is added to the event system of the input scene built just
            // above.
            EventSystem.current.gameObject.AddComponent<DefaultUISoundModule>();
            SceneAudioSettings.Get().Soundbanks[0].Clips.Add("button_click", AudioClip.Create("button_click", 0.1f));
            EngineLoop.Step();
            Input.Click(new Vector2(300, 300));
            EngineLoop.Step();
            Assert.Equal("button_click", manager.GuiAudioSource.GetComponent<AudioSource>().lastOneShot.name);
            // Touches are only taken once touch support is on.
            Input.touchSupported = true;
            Input.TouchDown(0, new Vector2(300, 300));
            EngineLoop.Step();
            Input.TouchUp(0);
            EngineLoop.Step();
            Assert.Equal(2, manager.GuiAudioSource.GetComponent<AudioSource>().oneShotCount);

            var widget = new GameObject("SoundSettingsWidget");
            // The toggles must exist before the widget is added, because adding a component to an
            // active object wakes it at once.
            new GameObject("music_toggle", typeof(Toggle)).transform.SetParent(widget.transform, false);
            new GameObject("audio_toggle", typeof(Toggle)).transform.SetParent(widget.transform, false);
            widget.AddComponent<SoundSettingsWidget>();
            EngineLoop.Step();
            Toggle music = widget.transform.Find("music_toggle").GetComponent<Toggle>();
            Toggle audio = widget.transform.Find("audio_toggle").GetComponent<Toggle>();
            Assert.False(music.isOn);
            Assert.True(audio.isOn);

            music.isOn = true;
            audio.isOn = false;

            // Setting isOn saves at once, with no frame in between.
            Assert.Equal(1, PlayerPrefs.GetInt(TCSoundManager._MusicEnabledID));
            Assert.Equal(0, PlayerPrefs.GetInt(TCSoundManager._TCSoundsEnabledID));
            Assert.Equal(1f, manager.GetMusicVolume());
            // Switching sounds off silences both effects and GUI.
            Assert.Equal(0f, manager.GetEffectsVolume());
            Assert.Equal(0f, manager.GetGuiVolume());
        }
    }
}
