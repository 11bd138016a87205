/*
 * Base for cloud save requests. Dispatch checks that the cloud is initialized and authenticated,
 * runs the subclass's DispatchInternal, and marks the request in progress when that returns GC_OK.
 * Replies arrive in GameMessageResponseHandler, which retries server and timeout errors after a
 * delay. Otherwise it ends the request and passes the outcome to HandleResponse. The in-progress
 * flag also drives the cloud busy popup.
 */
using UnityEngine;

namespace Our
{
    public abstract class QuanolixCloudSaveRequest
    {
        private const string TAG = "QuanolixCloudSaveGameRequest: ";// Used for debug logging.

        // Retry after GCRetCode.GC_SERVER_ERROR. Wait between each retry.
        private const int _MaxRetries = 3;
        private const float _TimeBetweenRetries = 5.0f;

        /// <summary>
        /// Counts retries over the lifetime of the instance and is never reset.
        /// </summary>
        private int _NumRetries;
        private bool _InProgress;

        protected abstract DalviVex.GCRetCode DispatchInternal();
        protected abstract void HandleResponse(DalviVex.GCRetCode result, object data);

        public DalviVex.GCRetCode Dispatch()
        {
            // A second Dispatch while one is running returns GC_PENDING without sending anything.
            if (_InProgress)
                return DalviVex.GCRetCode.GC_PENDING;

            DalviVex.GCRetCode result = VerifyCloudPrerequisites();
            if (result != DalviVex.GCRetCode.GC_OK)
                return result;

            result = DispatchInternal();
            if (result == DalviVex.GCRetCode.GC_OK)
                SetInProgress(true);
            else
                SetInProgress(false);

            return result;
        }

        private DalviVex.GCRetCode VerifyCloudPrerequisites()
        {
            if (!Cloud.Get().IsInitalised())
                return DalviVex.GCRetCode.GC_UNINITIALISED_ERROR;

            if (!Cloud.Get().IsAuthenticated())
                return DalviVex.GCRetCode.GC_AUTHENTICATION_ERROR;

            return DalviVex.GCRetCode.GC_OK;
        }

        private bool ShouldRetry(DalviVex.GCRetCode code)
        {
            // Retries are allowed while the count is 0 through 3, so one request can be retried up
            // to four times.
            if (_NumRetries <= _MaxRetries)
            {
                return (code == DalviVex.GCRetCode.GC_SERVER_ERROR || code == DalviVex.GCRetCode.GC_TIMEOUT_ERROR);
            }

            return false;
        }

        protected void GameMessageResponseHandler(CloudGameMessage.Type type, DalviVex.GCRetCode code, object data)
        {
            if (code == DalviVex.GCRetCode.GC_OK)
            {
                Debug.Log(TAG + "QuanolixCloudSaveRequest: Succeeded");

                // notify
                SetInProgress(false);
                // In-progress is cleared first, so code run from HandleResponse already sees
                // InProgress as false.
                HandleResponse(DalviVex.GCRetCode.GC_OK, data);
            }
            else
            {
                if (ShouldRetry(code))
                {
                    _NumRetries++;
                    ActionScheduler.Get().ScheduleAction(() =>
                    {
                        // Retries call DispatchInternal directly, skipping the prerequisite check;
                        // its return value is ignored and the request stays in progress.
                        DispatchInternal();
                    }, _TimeBetweenRetries);
                }
                else
                {
                    Debug.Log(TAG + "QuanolixCloudSaveRequest: Failed with error code: " + code.ToString());

                    // notify
                    SetInProgress(false);
                    Cloud.Get().GlobalEventHandler(code, false);
                    // The server's code goes to the global handler, but the subclass always
                    // receives GC_UNKOWN_ERROR with null data.
                    HandleResponse(DalviVex.GCRetCode.GC_UNKOWN_ERROR, null);
                }
            }
        }

        private void SetInProgress(bool value)
        {
            // The popup is called only on real transitions, which keeps start and end calls
            // paired.
            if (_InProgress != value)
            {
                _InProgress = value;
                if (_InProgress)
                    Our.UI.CloudBusyPopupScreen.Get().OnCloudSaveStart();
                else
                    Our.UI.CloudBusyPopupScreen.Get().OnCloudSaveEnd();
            }
        }

        public bool InProgress { get { return _InProgress; } }
        public bool IsRetrying { get { return _NumRetries > 0; } }
    }
}
