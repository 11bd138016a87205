/*
 * Runs countdowns whose end is kept as a server Unix timestamp, the only value Save and Load
 * persist, and copies that end onto Unity's unscaled local clock so remaining time can be read
 * cheaply. Every running timer sits in one static list sorted by finish time, and StartTimer,
 * StopTimer and Load keep that list in step with IsRunning. Callbacks and CanFinishTimedOperation
 * change only inside UpdateTimer, which runs for each listed timer when UpdateAllTimers is called,
 * and once from StopTimer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Our
{
    public class GameDataTimer : IRemainingTime
    {
        private const string TAG = "GameDataTimer: ";

        /// <summary>
        /// A finish timestamp above this counts as running, so zero is also the stopped value that
        /// StopTimer writes and the default Load passes to GetDouble.
        /// </summary>
        private const double ZERO_TIMESTAMP = 0;
        private const float SAVE_DELAY = 0.5f;

        /// <summary>
        /// _OnReachZero is invoked on every update in which the timer has run out but is still
        /// running, until StopTimer or a restart; _OnReachZeroOnce fires only the first time, and
        /// its latch resets once the timer is stopped or has time left.
        /// </summary>
        public OnReachZeroDelegate _OnReachZero;
        public OnReachZeroDelegate _OnReachZeroOnce;

        private bool _CalledReachZeroOnce;

        private double _FinishServerTimestamp;
        private double _FinishLocalTime;
        public bool IsRunning { get { return _FinishServerTimestamp > ZERO_TIMESTAMP; } }

        /// <summary>
        /// Only UpdateTimer sets this: it becomes true after an update finds the timer running with
        /// no time left by server time, and false after any other update.
        /// </summary>
        public bool CanFinishTimedOperation { get; private set; }

        #region InternalTimerChecks

        private static List<GameDataTimer> _AllTimers = new List<GameDataTimer>();

        public static void SafeDestroyTimer(GameDataTimer timer)
        {
            _AllTimers.Remove(timer);
            timer._OnReachZero = null;
            timer._OnReachZeroOnce = null;
            timer = null;
        }

        #endregion

        public static double GetServerTimestamp()
        {
            if (Cloud.Get().IsInitalised())
            {
                return TimeUtils.CalcUnixTimestamp(Cloud.Get().ApproximateServerTime);
            }
            return TimeUtils.CalcCurrentUnixTimestamp();
        }

        private static double GetLocalGameTime()
        {
            // could return Time.time if timescale is not an option
            return Time.unscaledTime;
        }

        #region Serialization
        /// <summary>
        /// The local finish time is not saved, so it is recomputed by comparing the loaded server
        /// timestamp with the current server time.
        /// </summary>
        public virtual void Load(IGameSave saveGame, string key)
        {
            _FinishServerTimestamp = saveGame.GetDouble(key, 0);
            UpdateFinishLocalTime(); // We need to update this here since we could have changed _FinishServerTimestamp
            CheckTimerInAllTimersList(this);
        }

        public virtual void Save(IGameSave saveGame, string key)
        {
            saveGame.SetDouble(key, _FinishServerTimestamp);
        }

        #endregion // Serialization

        #region IRemainingTime
        public virtual bool IsTimerRunning()
        {
            return IsRunning;
        }

        public virtual float GetRemainingTimeSecons()
        {
            return CalcRemainingSeconds();
        }
        #endregion

        public float CalcRemainingSeconds()
        {
            // Not clamped: past the finish the result goes negative, e.g. a local finish of 110 at
            // local time 113 gives -3, which UpdateTimer treats as finished.
            float remainingTimeSeconds = IsRunning ? (float)(_FinishLocalTime - GetLocalGameTime()) : 0f;
            return remainingTimeSeconds;
        }


        /// <summary>
        /// Example: server time 1,000,000 and a duration of 60 give a finish of 1,000,060, and at
        /// local time 50 the local finish becomes 110. A duration of 0 still leaves the timer
        /// running, already finished.
        /// </summary>
        public void StartTimer(int durationSecs)
        {
            _FinishServerTimestamp = GetServerTimestamp() + durationSecs;
            UpdateFinishLocalTime();
            CheckTimerInAllTimersList(this);
        }

        /// <summary>
        /// After zeroing, UpdateTimer sees a stopped timer, so CanFinishTimedOperation turns false,
        /// the one-shot latch resets and no callback fires.
        /// </summary>
        public void StopTimer()
        {
            _FinishServerTimestamp = ZERO_TIMESTAMP;
            UpdateFinishLocalTime();
            CheckTimerInAllTimersList(this);
            // Update with finish value because it's super useful sometimes.
            UpdateTimer();
        }

        public void FastForwardTimerToNow()
        {
            if (IsRunning && CalcRemainingSeconds() > 0f)
            {
                StartTimer(0);
            }
        }

        /// <summary>
        /// Example: with 100 s left and a multiplier of 0.25, 25 s remain, so the server finish
        /// moves 75 s earlier; a multiplier above 1 makes the timer longer.
        /// </summary>
        public void FastForwardRemainingTime(float remainingTimeMultiplier)
        {
            UpdateFinishLocalTime();
            float remainingTimeSeconds = CalcRemainingSeconds();
            if (remainingTimeSeconds > 0f)
            {
                float newRemainingTimeSeconds = remainingTimeSeconds * remainingTimeMultiplier;
                _FinishServerTimestamp -= (remainingTimeSeconds - newRemainingTimeSeconds);
                UpdateFinishLocalTime();
            }
        }

        private void UpdateFinishLocalTime()
        {
            _FinishLocalTime = ZERO_TIMESTAMP;
            if (_FinishServerTimestamp > ZERO_TIMESTAMP)
            {
                double remainingTimeSeconds = _FinishServerTimestamp - GetServerTimestamp();
                _FinishLocalTime = GetLocalGameTime() + remainingTimeSeconds;
            }
        }

        public delegate void OnReachZeroDelegate(GameDataTimer timer);

        /// <summary>
        /// When the local estimate says the timer is done, it is resynchronized against server time
        /// before anything fires, so drift between the two clocks cannot trigger callbacks early;
        /// if server time still shows time left, only the latch is reset.
        /// </summary>
        private void UpdateTimer()
        {
            CanFinishTimedOperation = false;
            if (IsRunning && CalcRemainingSeconds() <= 0)
            {
                UpdateFinishLocalTime();
                if (CalcRemainingSeconds() <= 0)
                {
                    CanFinishTimedOperation = true;

                    if (_OnReachZero != null)
                    {
                        _OnReachZero(this);
                    }
                    if (_OnReachZeroOnce != null && !_CalledReachZeroOnce)
                    {
                        _CalledReachZeroOnce = true;
                        _OnReachZeroOnce(this);
                    }
                }
                else
                {
                    _CalledReachZeroOnce = false;
                }
            }
            else
            {
                _CalledReachZeroOnce = false;
            }
        }

        public static void UpdateAllTimers()
        {
            // To be on the safe side, in case _OnReachZero modifies our timers,
            // the loop is written with a counter.
            int i = 0;
            while (i < _AllTimers.Count)
            {
                GameDataTimer timer = _AllTimers[i];
                if (timer == null || !timer.IsRunning)
                {
                    _AllTimers.RemoveAt(i);
                }
                else
                {
                    timer.UpdateTimer();
                    ++i;
                }
            }
        }

        /// <summary>
        /// Stopped timers leave the list, while running ones are added once, and then null entries
        /// are dropped and the list is re-sorted by finish timestamp.
        /// </summary>
        private static void CheckTimerInAllTimersList(GameDataTimer timer)
        {
            if (!timer.IsRunning)
            {
                _AllTimers.Remove(timer);
            }
            else
            {
                if (!_AllTimers.Contains(timer)) { _AllTimers.Add(timer); }
                _AllTimers.RemoveAll(t => t == null);
                _AllTimers.Sort((a, b) => MathUtils.Compare(a._FinishServerTimestamp, b._FinishServerTimestamp));
            }
        }

    }
}
