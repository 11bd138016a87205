/*
 * Shows on-screen feedback for the simulated touch source: a status text for its info messages, an
 * indicator that follows a recording, and one indicator per playing record. Awake subscribes every
 * handler to the source's delegates, or disables the component when that source is not the current
 * one, and hides all visuals until events arrive. Playback indicators are pooled in
 * _PlaybackIndicators, where a record index of -1 marks an instance free for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    public class TouchRecordScreen : MonoBehaviour
    {
        const string TAG = "TouchRecordScreen: ";

        /// <summary>
        /// Any of these may be left unassigned; most handlers check for null and skip that visual.
        /// </summary>
        [SerializeField]
        Text _Status;
        [SerializeField]
        GameObject _StatusContainer;

        [SerializeField]
        RectTransform _RecordIndicator;
        [SerializeField]
        RectTransform _PlaybackIndicatorPrefab;

        private SimulatedWithMouseTouchSource _SimulatedInput;

        /// <summary>
        /// Pairs a spawned indicator with the record it shows; -1 means the indicator is free.
        /// </summary>
        struct PlaybackData
        {
            public int _RecordIndex;
            public RectTransform _Indicator;

            public PlaybackData(RectTransform indicator)
            {
                _RecordIndex = -1;
                _Indicator = indicator;
            }
        }

        /// <summary>
        /// The list only grows: this class reuses indicators and never destroys them.
        /// </summary>
        List<PlaybackData> _PlaybackIndicators = new List<PlaybackData>();

        protected void Awake()
        {
            if (!SimulatedWithMouseTouchSource.IsActive)
            {
                // With no simulated source there are no events to show, so the component disables
                // itself; the visuals below are still hidden.
                enabled = false;
            }
            else
            {
                _SimulatedInput = SimulatedWithMouseTouchSource.Get();
                _SimulatedInput._OnInfoMessage += new SimulatedWithMouseTouchSource.OnInfoMessageDelegate(ShowStatusInfo);
                _SimulatedInput._OnRecordingStarted += new SimulatedWithMouseTouchSource.OnRecordingStartedDelegate(RecordingStared);
                _SimulatedInput._OnRecordingUpdate += new SimulatedWithMouseTouchSource.OnRecordingUpdateDelegate(RecordingUpdate);
                _SimulatedInput._OnRecordingStopped += new SimulatedWithMouseTouchSource.OnRecordingStoppedDelegate(RecordingStopped);
                _SimulatedInput._OnPlayingStarted += new SimulatedWithMouseTouchSource.OnPlayingStartedDelegate(PlayingStarted);
                _SimulatedInput._OnPlayingUpdate += new SimulatedWithMouseTouchSource.OnPlayingUpdateDelegate(PlayingUpdate);
                _SimulatedInput._OnPlayingStopped += new SimulatedWithMouseTouchSource.OnPlayingStoppedDelegate(PlayingStopped);
            }
            if (_Status != null)
            {
                _Status.enabled = false;
                _Status.gameObject.SetActive(false);
            }
            if (_StatusContainer != null)
            {
                _StatusContainer.SetActive(false);
            }
            if (_RecordIndicator != null)
            {
                _RecordIndicator.gameObject.SetActive(false);
            }
            if (_PlaybackIndicatorPrefab != null)
            {
                // Clones made from the inactive prefab start inactive too, so PlayingStarted
                // activates each one itself.
                _PlaybackIndicatorPrefab.gameObject.SetActive(false); // just to hide the prefab
            }
        }

        protected void Start()
        {
        }

        protected void OnDestroy()
        {
        }

        protected void Update()
        {
        }

        /// <summary>
        /// The status stays visible with the latest message, since nothing in this class hides it
        /// again.
        /// </summary>
        void ShowStatusInfo(string message)
        {
            if (_Status != null)
            {
                _Status.text = message;
                _Status.enabled = true;
                _Status.gameObject.SetActive(true);
            }
            if (_StatusContainer != null)
            {
                _StatusContainer.SetActive(true);
            }
        }

        void RecordingStared()
        {
            if (_RecordIndicator != null)
            {
                _RecordIndicator.gameObject.SetActive(true);
            }
        }

        void RecordingUpdate(Vector2 position)
        {
            Vector3 newPosition;
            // A null camera is the value used for a Screen Space Overlay canvas; the screen point
            // is mapped onto the indicator's own plane.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_RecordIndicator, position, null, out newPosition);
            _RecordIndicator.position = newPosition;
        }

        void RecordingStopped()
        {
            if (_RecordIndicator != null)
            {
                _RecordIndicator.gameObject.SetActive(false);
            }
        }

        void PlayingStarted(int recordIndex)
        {
            if (_PlaybackIndicatorPrefab != null)
            {
                // Reuses a free indicator or the one already tied to this record, so restarting a
                // playing record does not spawn a second one.
                int foundIndex = _PlaybackIndicators.FindIndex(indicatorData => indicatorData._RecordIndex == -1 || indicatorData._RecordIndex == recordIndex);
                GameObject indicator;
                if (foundIndex < 0)
                {
                    indicator = GameObject.Instantiate(_PlaybackIndicatorPrefab.gameObject);
                    // Passing true keeps the clone's world position while making it a child of
                    // this object.
                    indicator.transform.SetParent(this.transform, true); 
                    foundIndex = _PlaybackIndicators.Count;
                    _PlaybackIndicators.Add(new PlaybackData(indicator.GetComponent<RectTransform>()));
                }

                // PlaybackData is a struct, so the list holds copies; the edited copy must be
                // written back below or the change is lost.
                PlaybackData data = _PlaybackIndicators[foundIndex];
                data._RecordIndex = recordIndex;
                data._Indicator.gameObject.SetActive(true);
                _PlaybackIndicators[foundIndex] = data;
            }
        }

        void PlayingUpdate(int recordIndex, Vector2 position)
        {
            if (_PlaybackIndicatorPrefab != null)
            {
                // Find returns a default entry with a null indicator when nothing matches, which
                // is caught below.
                RectTransform rectTransform = _PlaybackIndicators.Find(data => data._RecordIndex == recordIndex)._Indicator;
                if (rectTransform == null)
                {
                    Debug.LogError("TouchRecordScreen: ASSERT");
                    return;
                }
                Vector3 newPosition;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, position, null, out newPosition);
                rectTransform.position = newPosition;
            }
        }

        void PlayingStopped(int recordIndex)
        {
            if (_PlaybackIndicatorPrefab != null)
            {
                // Setting the record index back to -1 lets the next PlayingStarted reuse this
                // indicator.
                int foundIndex = _PlaybackIndicators.FindIndex(data => data._RecordIndex == recordIndex);
                if (foundIndex < 0)
                {
                    Debug.LogError("TouchRecordScreen: ASSERT");
                    return;
                }
                PlaybackData data = _PlaybackIndicators[foundIndex];
                data._Indicator.gameObject.SetActive(false);
                data._RecordIndex = -1;
                _PlaybackIndicators[foundIndex] = data;
            }
        }
    }
}
