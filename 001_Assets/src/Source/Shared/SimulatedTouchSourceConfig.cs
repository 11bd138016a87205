using UnityEngine;

namespace Our
{
    public static class SimulatedTouchSourceConfig
    {
        const string TAG = "SimulatedTouchSourceConfig: ";

        const string _Key_Enable = "Quanolix/SimulatedTouch/enable";
        const string _Key_RecordKey = "Quanolix/SimulatedTouch/RecordKey{0}";
        const string _Key_StartRecordButton = "Quanolix/SimulatedTouch/StartRecordButton";
        const string _Key_StartPlayButton = "Quanolix/SimulatedTouch/StartPlayButton";
        const string _Key_StartFakeSecondTouch = "Quanolix/SimulatedTouch/FakeSecondTouchButton";

#if UNITY_EDITOR
          const bool _Default_Enable = true;
#else
        const bool _Default_Enable = false;
#endif

        const MouseButton _Default_StartRecordButton = MouseButton.Right;
        const MouseButton _DefaultStartPlatButton = MouseButton.Mid;
        const KeyCode _DefaultStartFakeSecondButton = KeyCode.Comma;

        static KeyCode[] _Default_RecordKey = new KeyCode[]{
            KeyCode.Keypad1,
            KeyCode.Keypad2,
            KeyCode.Keypad3,
            KeyCode.Keypad4,
            KeyCode.Keypad5,
            KeyCode.Keypad6,
            KeyCode.Keypad7,
            KeyCode.Keypad8,
            KeyCode.Keypad9,
        };

        public static int NumRecordKeys
        {
            get { return _Default_RecordKey.Length; }
        }

        public static KeyCode GetRecordKey(int recordId)
        {
            return _Default_RecordKey[recordId];
        }

        public static bool Enabled
        {
            get
            {
#if UNITY_EDITOR
                return PlayerPrefs.GetInt(_Key_Enable, _Default_Enable ? 1 : 0) != 0;
#else
                return false;
#endif
            }
        }

        public static KeyCode FakeSecondTouchButton
        {
            get
            {
#if UNITY_EDITOR
                return (KeyCode)PlayerPrefs.GetInt(_Key_StartFakeSecondTouch, (int)_DefaultStartFakeSecondButton);
#else
                return KeyCode.Comma;
#endif
            }
        }

        // HELPERS
        public static MouseButton RecordMouseButton
        {
            get
            {
#if UNITY_EDITOR
                return (MouseButton)PlayerPrefs.GetInt(_Key_StartRecordButton, (int)_Default_StartRecordButton);
#else
                return MouseButton.Right;
#endif
            }
        }

        public static MouseButton PlayMouseButton
        {
            get
            {
#if UNITY_EDITOR
                return (MouseButton)PlayerPrefs.GetInt(_Key_StartPlayButton, (int)_DefaultStartPlatButton);
#else
                return MouseButton.Mid;
#endif
            }
        }
    }
}
