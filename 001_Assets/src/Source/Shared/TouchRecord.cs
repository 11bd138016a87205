/*
 * Stores one mouse path as timed samples and replays it by interpolating between them, through a
 * three-state machine of idle, recording and playing. Recording appends the mouse position with
 * the frame's unscaled delta time on each UpdateRecording call, up to 1000 samples. Playback
 * consumes each frame's unscaled delta time to walk the samples and blends the two samples around
 * the current time. Every Start, Update and Stop call checks the state first and only logs when it
 * is wrong, so callers must move between states in order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class TouchRecord
    {
        const string TAG = "TouchRecord: ";

        enum State
        {
            None,
            Playing,
            Recording,
        };

        /// <summary>
        /// Recording stops by itself once this many samples have been taken.
        /// </summary>
        const int _MaxItemsInRecord = 1000;

        private State _State;

        private struct TouchInfo
        {
            public Vector2 _Position;
            /// <summary>
            /// Time from the previous sample to this one; for the first sample it is ignored, and
            /// only its position counts as the start.
            /// </summary>
            public float _DeltaTime;

            public TouchInfo(Vector2 position, float deltaTime)
            {
                _Position = position;
                _DeltaTime = deltaTime;
            }
        }

        private List<TouchInfo> _Record = new List<TouchInfo>();

        /// <summary>
        /// _NextPosIndex is the sample being moved toward; _RemainingTime is the time left before
        /// reaching it.
        /// </summary>
        private struct PlaybackData
        {
            public int _NextPosIndex;
            public float _RemainingTime;
        }

        private PlaybackData _PlaybackData = new PlaybackData();

        public bool IsPlaying
        {
            get { return _State == State.Playing; }
        }

        public bool IsRecording
        {
            get { return _State == State.Recording; }
        }

        public bool IsEmpty
        {
            // Playback needs a start position and at least one more sample, so zero or one samples
            // count as empty.
            get { return _Record.Count <= 1; }
        }

        public string GetStatus()
        {
            string status;
            if (IsEmpty)
            {
                status = "empty";
            }
            else
            {
                float length = 0;
                for (int i = 1; i < _Record.Count; ++i) // skipping 1st position
                {
                    length += _Record[i]._DeltaTime;
                }
                // Rounds the summed durations to whole seconds: for example, 2.6 s gives 3 and 2.4
                // s gives 2.
                status = StringExtensions.Format_("length: {0}s ({1})", new object[] { (int)(length+0.5f), _Record.Count });
            }
            return status;
        }

        public void StartRecording()
        {
            if (_State != State.None)
            {
                Debug.LogError(TAG+StringExtensions.Format_("Cannot start recording; bad state: {0}!", new object[] { _State }));
                return;
            }
            // A new recording replaces the old samples.
            _Record.Clear();
            _State = State.Recording;
        }

        public Vector2 UpdateRecording()
        {
            Vector2 position = Vector2.zero;
            if (_State != State.Recording)
            {
                Debug.LogError(TAG + StringExtensions.Format_("Cannot update recording; bad state: {0}!", new object[] { _State }));
                return position;
            }

            // Once the limit is reached nothing is stored, the state drops to idle and
            // Vector2.zero is returned.
            if (_Record.Count < _MaxItemsInRecord)
            {
                position = Input.mousePosition;
                _Record.Add(new TouchInfo(position, Time.unscaledDeltaTime));
            }
            else
            {
                Debug.LogWarning(TAG+StringExtensions.Format_("Number of data in record exceeded {0}!", new object[] { _MaxItemsInRecord }));
                // Stop recording completely.
                _State = State.None;
            }
            return position;
        }

        public void StopRecording()
        {
            if (_State != State.Recording)
            {
                Debug.LogError(TAG + StringExtensions.Format_("Cannot stop recording; bad state: {0}!", new object[] { _State }));
                return;
            }
            _State = State.None;
        }

        public bool StartPlaying()
        {
            if (_State != State.None)
            {
                Debug.LogError(TAG + StringExtensions.Format_("Cannot start playing; bad state: {0}!", new object[] { _State }));
            }
            else if (!IsEmpty)
            {
                _PlaybackData._NextPosIndex = 1; // first one is record start position, so skip it
                // The current frame's delta is added so the first UpdatePlaying, run in the same
                // frame, consumes it and lands on sample 0: remaining becomes sample 1's delta, t
                // = 1, and the lerp gives the older position.
                _PlaybackData._RemainingTime = Time.unscaledDeltaTime + _Record[_PlaybackData._NextPosIndex]._DeltaTime;
                _State = State.Playing;
            }
            return IsPlaying;
        }

        public Vector2 UpdatePlaying()
        {
            Vector2 position = Vector2.zero;
            if (_State != State.Playing)
            {
                Debug.LogError(TAG + StringExtensions.Format_("Cannot update playing; bad state: {0}!", new object[] { _State }));
                return position;
            }
            // check the elapsed frame time, jump to other position if needed
            // interpolate between two poses if in the middle of interval
            float currFrameTime = Time.unscaledDeltaTime;
            // Skips every interval fully covered by this frame's time. Example: sample deltas 0.1
            // and 0.1, 0.1 s left toward sample 1 and a 0.15 s frame: 0.05 s carries over to
            // sample 2, remaining becomes 0.05, t = 0.5, and the result lies halfway between
            // samples 1 and 2.
            while (currFrameTime > _PlaybackData._RemainingTime)
            {
                currFrameTime -= _PlaybackData._RemainingTime;
                ++_PlaybackData._NextPosIndex;
                // Running past the last sample ends playback at the last recorded position.
                if (_PlaybackData._NextPosIndex >= _Record.Count)
                {
                    TouchInfo lastTouchInfo = _Record.Last();
                    position = lastTouchInfo._Position;
                    _State = State.None;
                    break;
                }
                _PlaybackData._RemainingTime = _Record[_PlaybackData._NextPosIndex]._DeltaTime;
            }
            if (IsPlaying)
            {
                _PlaybackData._RemainingTime -= currFrameTime;
                TouchInfo info = _Record[_PlaybackData._NextPosIndex];
                float deltaTime = info._DeltaTime;
                Vector2 nextPosition = _Record[_PlaybackData._NextPosIndex]._Position;
                float t = _PlaybackData._RemainingTime / deltaTime;
                Vector2 oldPosition = _Record[_PlaybackData._NextPosIndex - 1]._Position;
                // t is the fraction of the interval still ahead, so t = 1 yields the previous
                // sample and t = 0 the next one; the Lerp arguments are ordered to match.
                position = Vector2.Lerp(nextPosition, oldPosition, t);
            }
            return position;
        }

        public void StopPlaying()
        {
            if (_State != State.Playing)
            {
                Debug.LogError(TAG + StringExtensions.Format_("Cannot stop playing; bad state: {0}!", new object[] { _State }));
                return;
            }
            _State = State.None;
        }

    }
}
