/*
 * Produces simulated touches: the mouse as finger 0, an optional fixed second finger, and up to
 * nine replayed mouse paths, each stored in a TouchRecord. UpdateTouches rebuilds the frame's
 * touch list at most once per frame, whichever of TouchCount or GetTouchImpl is called first. It
 * also reads keys and mouse buttons to select, record, play or toggle. Recording and playback go
 * through the TouchRecord state machine, and each change is announced through the public delegate
 * fields, which TouchRecordScreen subscribes to. Only one record can be recording at a time, held
 * in _RecordedTouchRecord, while any number may play together.
 */
using UnityEngine;

namespace Our
{
    public class SimulatedWithMouseTouchSource : BaseTouchSource
    {
        const string TAG = "SimulatedWithMouseTouchSource: ";

        /// <summary>
        /// Record ids passed to these callbacks are zero-based indexes, while info messages show
        /// them one-based.
        /// </summary>
        public delegate void OnInfoMessageDelegate(string message);
        public delegate void OnRecordingStartedDelegate();
        public delegate void OnRecordingUpdateDelegate(Vector2 newTouchPosition);
        public delegate void OnRecordingStoppedDelegate();
        public delegate void OnPlayingStartedDelegate(int recordId);
        public delegate void OnPlayingUpdateDelegate(int recordId, Vector2 newTouchPosition);
        public delegate void OnPlayingStoppedDelegate(int recordId);

        /// <summary>
        /// Each delegate starts as an empty anonymous method, so it can be invoked without a null
        /// check, and subscribers added with += run after it.
        /// </summary>
        public OnInfoMessageDelegate _OnInfoMessage = delegate(string message) {};
        public OnRecordingStartedDelegate _OnRecordingStarted = delegate() { };
        public OnRecordingUpdateDelegate _OnRecordingUpdate = delegate(Vector2 newTouchPosition) { };
        public OnRecordingStoppedDelegate _OnRecordingStopped = delegate() { };
        public OnPlayingStartedDelegate  _OnPlayingStarted = delegate(int recordId) { };
        public OnPlayingUpdateDelegate     _OnPlayingUpdate = delegate(int recordId, Vector2 newTouchPosition) { };
        public OnPlayingStoppedDelegate    _OnPlayingStopped = delegate(int recordId) { };

        /// <summary>
        /// Screen position of the faked second finger, captured from the mouse when the toggle key
        /// turns it on; it does not follow the mouse afterwards.
        /// </summary>
        public Vector2 _FakedTouchPosition = Vector2.zero;
        public bool _UseFakedSecondTouch;

        /// <summary>
        /// Per-slot touch state indexed by finger id: slot 0 is the mouse, slot 1 the faked second
        /// finger, and slot recordIndex + 2 each replayed record, so nine record keys give eleven
        /// slots.
        /// </summary>
        private OurTouch[] _AllTouches = new OurTouch[2 + NumRecords];
        /// <summary>
        /// Number of valid entries at the front of _CurrentActiveTouches for the current frame.
        /// </summary>
        private int _TouchCount;
        /// <summary>
        /// Compacted list of this frame's active touches, in the order mouse, faked finger, then
        /// playing records; GetTouchImpl indexes into this, not by finger id.
        /// </summary>
        private OurTouch[] _CurrentActiveTouches = new OurTouch[2 + NumRecords];

        /// <summary>
        /// Maximum gap, in seconds, between two presses of the already selected record key for the
        /// second press to start playback.
        /// </summary>
        const float _DeltaTimeToStartPlayingOnRecordKeyDoublePress = 0.25f;

        private TouchRecord[] _TouchRecords = new TouchRecord[NumRecords];
        /// <summary>
        /// The one record currently capturing mouse positions, or null; while it is set, input for
        /// selecting and starting is not read.
        /// </summary>
        private TouchRecord _RecordedTouchRecord;
        private int _CurrRecordIndex = 0;

        /// <summary>
        /// Frame number of the last rebuild; -1 forces a rebuild on the first query.
        /// </summary>
        private int _LastFrameCount = -1;
        /// <summary>
        /// Time of a record key press that may begin a double press; positive infinity means no
        /// press is pending.
        /// </summary>
        private float _LastRecordIndexChangedTime = float.PositiveInfinity;

        public SimulatedWithMouseTouchSource()
        {
            for (int i = 0; i < NumRecords; ++i)
            {
                _TouchRecords[i] = new TouchRecord();
            }

            // Finger ids match slot indexes and never change, so a replayed record always reports
            // finger recordIndex + 2.
            for (int i = 0; i < _AllTouches.Length; ++i)
            {
                _AllTouches[i]._FingerId = i;
                _AllTouches[i]._TapCount = 1;
            }
        }

        public static bool IsActive
        {
            // True only when the current touch source is this type.
            get { return Get() != null; }
        }

        public static SimulatedWithMouseTouchSource Get()
        {
            return TouchSource.CurrentTouchSource as SimulatedWithMouseTouchSource;
        }

        static int NumRecords
        {
            get { return SimulatedTouchSourceConfig.NumRecordKeys; }
        }

        public override int TouchCount
        {
            get
            {
                // Reading the count triggers the per-frame rebuild, so it is valid even when
                // called before any touch is fetched.
                UpdateTouches();
                return _TouchCount;
            }
        }

        /// <summary>
        /// Order matters: the mouse and faked finger are listed first, then every playing record
        /// advances, then either the running recording advances or input is checked to select,
        /// record, play or toggle. When Enabled is false nothing changes, so counts from an earlier
        /// frame remain.
        /// </summary>
        protected void UpdateTouches()
        {
            if (_LastFrameCount != Time.frameCount)
            {
                if (SimulatedTouchSourceConfig.Enabled)
                {
                    // Entries past _TouchCount keep stale data from earlier frames, so callers
                    // must keep indexes below TouchCount.
                    _TouchCount = 0;
                    // Setup info for first finger - that is "devices' mouse"
                    bool addFirstFinger;
                    // The previous slot-0 touch is passed in with finger id 0; the returned touch
                    // is stored and counted only when the out flag is set.
                    OurTouch firstFingerTouch = MouseTouchSource.UpdateTouchFromMouseState(0, _AllTouches[0], out addFirstFinger);
                    if (addFirstFinger)
                    {
                        _AllTouches[0] = firstFingerTouch;
                        _CurrentActiveTouches[_TouchCount++] = firstFingerTouch;
                    }

                    // The faked finger stays at _FakedTouchPosition and is reported each frame as
                    // Moved with zero delta.
                    if (_UseFakedSecondTouch)
                    {
                        Vector2 position = Vector2.zero;
                        position.x = _FakedTouchPosition.x;
                        position.y = _FakedTouchPosition.y;
                        _AllTouches[1]._DeltaPosition = Vector2.zero;
                        _AllTouches[1]._DeltaTime = 0.0f;
                        _AllTouches[1]._Phase = TouchPhase.Moved;
                        _AllTouches[1]._Position = position;

                        _CurrentActiveTouches[_TouchCount++] = _AllTouches[1];
                    }

                    // Setup info for recorded "fingers"
                    for (int i = 0; i < NumRecords; ++i)
                    {
                        // Playing records advance every frame, even while another record is
                        // recording; UpdatePlaying appends each one to the active list.
                        if (_TouchRecords[i].IsPlaying)
                        {
                            UpdatePlaying(i);
                        }
                    }

                    // Check if any recording is running at the moment
                    if (_RecordedTouchRecord != null)
                    {
                        // moving
                        UpdateRecording();

                    }
                    else // no recording at the moment
                    {
                        // Only the first record key pressed this frame is handled, because of the
                        // break below.
                        for (int i = 0; i < NumRecords; ++i)
                        {
                            if (Input.GetKeyDown(SimulatedTouchSourceConfig.GetRecordKey(i)))
                            {
                                _OnInfoMessage(StringExtensions.Format_("Current record: {0}. {1}.", new object[] { i + 1, _TouchRecords[_CurrRecordIndex].GetStatus() }));
                                // Pressing a different key only selects that record; pressing the
                                // selected key twice within 0.25 s starts it. For example, with
                                // record 3 selected, presses at 10.0 s and 10.2 s play it on the
                                // second press, which also clears the pending time, so a third
                                // press at 10.3 s only starts a new pending press.
                                if (_CurrRecordIndex != i)
                                {
                                    _CurrRecordIndex = i;
                                    _LastRecordIndexChangedTime = Time.fixedTime;
                                }
                                else // index is the same as earlier
                                {
                                    if (_LastRecordIndexChangedTime != float.PositiveInfinity
                                        && Time.unscaledTime - _LastRecordIndexChangedTime < _DeltaTimeToStartPlayingOnRecordKeyDoublePress)
                                    {
                                        StartPlaying(i);
                                        _LastRecordIndexChangedTime = float.PositiveInfinity;
                                    }
                                    else
                                    {
                                        _LastRecordIndexChangedTime = Time.unscaledTime;
                                    }
                                }
                                break;
                            }
                        }

                        // At most one action per frame: the record button wins over the play
                        // button, which wins over the faked-finger toggle.
                        if (Input.GetMouseButtonDown((int)SimulatedTouchSourceConfig.RecordMouseButton))
                        {
                            StartRecording();
                        }
                        else if (Input.GetMouseButtonDown((int)SimulatedTouchSourceConfig.PlayMouseButton))
                        {
                            StartPlaying(_CurrRecordIndex);
                        }
                        else if (Input.GetKeyDown(SimulatedTouchSourceConfig.FakeSecondTouchButton))
                        {
                            // The toggle runs after this frame's faked touch was or wasn't added,
                            // so the change shows from the next frame.
                            _UseFakedSecondTouch = !_UseFakedSecondTouch;
                            _FakedTouchPosition = Input.mousePosition;
                        }
                    }

                    _LastFrameCount = Time.frameCount;
                }
            }
        }

        /// <summary>
        /// index is a position in this frame's compacted active list, from 0 to TouchCount - 1, not
        /// a finger id.
        /// </summary>
        protected override OurTouch GetTouchImpl(int index)
        {
            UpdateTouches();
            return _CurrentActiveTouches[index];
        }

        /// <summary>
        /// Any playback of the selected record is stopped first because TouchRecord.StartRecording
        /// only works from its idle state, and UpdateRecording runs at once so the start position
        /// is stored in the same frame.
        /// </summary>
        private void StartRecording()
        {
            TouchRecord record = _TouchRecords[_CurrRecordIndex];
            // Recovery branch: a leftover recording is closed so the new one can take its place.
            if (_RecordedTouchRecord != null)
            {
                Debug.LogError(TAG + "Starting recording a touch while recorded object is present!");
                StopRecording();
            }
            if (record.IsRecording)
            {
                Debug.LogError(TAG + "Starting recording a touch while already recording!");
                StopRecording();
            }
            if (record.IsPlaying)
            {
                StopPlaying(_CurrRecordIndex);
            }
            _RecordedTouchRecord = record;
            _RecordedTouchRecord.StartRecording();
            _OnRecordingStarted();
            _OnInfoMessage(StringExtensions.Format_("Recording: {0}.", new object[] { _CurrRecordIndex + 1 }));
            UpdateRecording();
        }

        /// <summary>
        /// Appends one mouse sample per frame and ends the recording when the record button is no
        /// longer held or was released this frame. The final check also catches a record that
        /// stopped itself at its sample limit, clearing _RecordedTouchRecord and firing the stopped
        /// callback.
        /// </summary>
        private void UpdateRecording()
        {
            if (_RecordedTouchRecord == null)
            {
                Debug.LogError(TAG + "Update recording while no recording is running!");
                return;
            }
            // The record was stopped elsewhere, so the reference is dropped and input handling
            // resumes next frame.
            if (!_RecordedTouchRecord.IsRecording)
            {
                Debug.LogError(TAG + "Recorded touch is not currently recording!");
                _RecordedTouchRecord = null;
                _OnRecordingStopped();
                return;
            }
            Vector2 newPosition =_RecordedTouchRecord.UpdateRecording();
            _OnRecordingUpdate(newPosition);

            if (_RecordedTouchRecord.IsRecording)
            {
                if (!Input.GetMouseButton((int)SimulatedTouchSourceConfig.RecordMouseButton) 
                    || Input.GetMouseButtonUp((int)SimulatedTouchSourceConfig.RecordMouseButton))
                {
                    _RecordedTouchRecord.StopRecording();
                }
            }

            if (!_RecordedTouchRecord.IsRecording)
            {
                _RecordedTouchRecord = null;
                _OnRecordingStopped();
                _OnInfoMessage(StringExtensions.Format_("Finished recording: {0}.", new object[] { _CurrRecordIndex + 1 }));
            }
        }

        /// <summary>
        /// Stops the active recording on request and releases it; the else-if branch only clears a
        /// reference whose record had already stopped.
        /// </summary>
        private void StopRecording()
        {
            if (_RecordedTouchRecord == null)
            {
                Debug.LogError(TAG + "Stopping recording while no recording occurs!");
            }
            else if (!_RecordedTouchRecord.IsRecording)
            {
                Debug.LogError(TAG + "Recorded touch is not currently recording!");
                _RecordedTouchRecord = null;
                _OnRecordingStopped();
            }
            else
            {
                _RecordedTouchRecord.StopRecording();
                _RecordedTouchRecord = null;
                _OnRecordingStopped();
                _OnInfoMessage(StringExtensions.Format_("Finished recording: {0}.", new object[] { _CurrRecordIndex + 1 }));
            }
        }

        /// <summary>
        /// A record still recording is stopped first, and one already playing is restarted from its
        /// first sample, since TouchRecord.StartPlaying needs the idle state. A record with fewer
        /// than two samples does not start, and only the empty message is sent.
        /// </summary>
        private void StartPlaying(int recordIndex)
        {
            TouchRecord recordToPlay = _TouchRecords[recordIndex];
            if (recordToPlay.IsRecording)
            {
                if (recordToPlay != _RecordedTouchRecord)
                {
                    // Stop it
                    Debug.LogError(TAG + "Record to be played is currently recording, but it's not in active recorded field!");
                    recordToPlay.StopRecording();
                    _OnRecordingStopped();
                }
                else
                {
                    StopRecording();
                }
            }
            if (recordToPlay.IsPlaying)
            {
                recordToPlay.StopPlaying();
            }
            recordToPlay.StartPlaying();
            if (recordToPlay.IsPlaying)
            {
                _OnPlayingStarted(recordIndex);
                _OnInfoMessage(StringExtensions.Format_("Playing: {0}.", new object[] { recordIndex + 1 }));
                // Advancing at once adds the touch to this frame's active list at the record's
                // start position.
                UpdatePlaying(recordIndex);
            }
            else
            {
                _OnInfoMessage(StringExtensions.Format_("Record {0} is empty!", new object[] { recordIndex + 1 }));
            }
        }

        /// <summary>
        /// The slot is a struct copied into a local, so it is written back to _AllTouches after
        /// editing. Phase is Stationary when the position did not move, Moved otherwise, and Ended
        /// on the frame playback finishes; that Ended touch is still listed once, and from the next
        /// frame the record is no longer playing and is left out.
        /// </summary>
        private void UpdatePlaying(int recordIndex)
        {
            OurTouch touch = _AllTouches[recordIndex + 2];
            TouchRecord record = _TouchRecords[recordIndex];
            Vector2 newPosition = record.UpdatePlaying();
            // The delta is taken against the slot's previous position before that position is
            // overwritten below.
            touch._DeltaPosition = newPosition - touch._Position;
            touch._DeltaTime = Time.unscaledDeltaTime;
            if (record.IsPlaying)
            {
                if (Mathf.Approximately(touch._DeltaPosition.sqrMagnitude, 0f))
                {
                    touch._Phase = TouchPhase.Stationary;
                }
                else
                {
                    touch._Phase = TouchPhase.Moved;
                }
                _OnPlayingUpdate(recordIndex, newPosition);
            }
            else
            {
                touch._Phase = TouchPhase.Ended;
                _OnPlayingStopped(recordIndex);
                _OnInfoMessage(StringExtensions.Format_("Finished playing: {0}.", new object[] { recordIndex + 1 }));
            }
            touch._Position = newPosition;
            _AllTouches[recordIndex + 2] = touch;
            _CurrentActiveTouches[_TouchCount++] = touch;
        }

        /// <summary>
        /// Stops a playing record and fires the stopped callback; for a record that is not playing
        /// it only logs.
        /// </summary>
        private void StopPlaying(int recordIndex)
        {
            TouchRecord record = _TouchRecords[recordIndex];
            if (!record.IsPlaying)
            {
                Debug.LogError(TAG + "Stopping record which is not currently playing!");
            }
            else
            {
                record.StopPlaying();
                _OnPlayingStopped(recordIndex);
                _OnInfoMessage(StringExtensions.Format_("Finished playing: {0}.", new object[] { recordIndex + 1 }));
            }
        }
    }
} // namespace
