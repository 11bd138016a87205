/*
 * Stands in for account operations on the settings screen without a backend. Each call schedules
 * its outcome through ActionScheduler after a random delay, then changes serialized flags and
 * reports back through callbacks. Connection changes also raise _OnConnectionStateChanged. Linking
 * hands out a fixed code inside an operation object that checks itself again at random intervals
 * until the account is linked, the code expires or linking is cancelled. _IsLinked is only read
 * here, so its serialized value decides the linking results.
 */
using UnityEngine;

namespace Our
{
    [System.Serializable]
    public class SettingsDebugAccount
    {
        private const string TAG = "SettingsDebugAccount: ";

        /// <summary>
        /// Returns the instance held by the settings screen, so every caller shares one account
        /// state.
        /// </summary>
        public static SettingsDebugAccount Get()
        {
            return UI.SettingsScreen.Get().SettingsDebugAccount;
        }

        public delegate void OnConnectionStateChangedDelegate();
        public OnConnectionStateChangedDelegate _OnConnectionStateChanged;


        [SerializeField]
        private bool _IsConnectedToFacebook = false;

        [SerializeField]
        private bool _IsLinked = false;
        
        [SerializeField]
        private string _UserName = "?";

        [SerializeField]
        private int _LinkCodeExpireTimeSecs = 120;

        public bool IsConnectedToFacebook
        { get { return _IsConnectedToFacebook; } }

        public string UserName
        { get { return _UserName; } }

        public int LinkCodeExpireTimeSecs
        { get { return _LinkCodeExpireTimeSecs; } }

        public void ConnectToFacebook(System.Action<bool> onFinishedOperationCallback)
        {
            // The delay is drawn between 0.25 and 3 seconds. The flag changes only when the
            // scheduled action runs, and the callback always receives true.
            ActionScheduler.Get().ScheduleAction(() =>
            {
                _IsConnectedToFacebook = true;
                if(_OnConnectionStateChanged != null)
                {
                    _OnConnectionStateChanged();
                }
                if(onFinishedOperationCallback != null)
                {
                    onFinishedOperationCallback(true);
                }
            }, 
            UnityEngine.Random.Range(0.25f, 3.0f));            
        }

        public void DisconnectFromFacebook(System.Action<bool> onFinishedOperationCallback)
        {
            ActionScheduler.Get().ScheduleAction(() =>
            {                                
                _IsConnectedToFacebook = false;
                if(_OnConnectionStateChanged != null)
                {
                    _OnConnectionStateChanged();
                }
                if(onFinishedOperationCallback != null)
                {
                    onFinishedOperationCallback(true);
                }
            }, 
            UnityEngine.Random.Range(0.25f, 3.0f));            
        }

        public delegate void OnObtainedLinkCodeDelegate(IAccountLinkCodeOperation linkCodeInfo);
        public delegate void OnLinkingWithCodeFinishedDelegate(AccountLinkCodeResult result);

        /// <summary>
        /// If already linked, this reports AleardyLinked through the finish callback and hands out
        /// no code. Otherwise the first callback receives an operation whose result arrives later
        /// through the second callback. Neither delegate is null-checked, so both must be supplied.
        /// </summary>
        public void ObtainCodeToLinkDevice(OnObtainedLinkCodeDelegate onObtainedLinkCode, OnLinkingWithCodeFinishedDelegate onLinkingWithCodeFinished)
        {
            ActionScheduler.Get().ScheduleAction(() =>
            {
                if (_IsLinked)
                {
                    onLinkingWithCodeFinished(AccountLinkCodeResult.AleardyLinked);
                }
                else
                {
                    IAccountLinkCodeOperation linkCodeInfo = new DebugAccountLinkCodeOperation(this, LinkCodeExpireTimeSecs, onLinkingWithCodeFinished);
                    onObtainedLinkCode(linkCodeInfo);
                }
            },
            UnityEngine.Random.Range(0.25f, 3.0f));
        }
        
        /// <summary>
        /// The code argument is never inspected. After 2 to 4 seconds the result is Success when
        /// linked and Failed otherwise.
        /// </summary>
        public void LinkToDeviceWithCode(string code, OnLinkingWithCodeFinishedDelegate onLinkingWithCodeFinished)
        {
            ActionScheduler.Get().ScheduleAction(() =>
            {
                if(_IsLinked)
                {
                    onLinkingWithCodeFinished(AccountLinkCodeResult.Success);
                    return;
                }

                onLinkingWithCodeFinished(AccountLinkCodeResult.Failed);
            },
            UnityEngine.Random.Range(2.0f, 4.0f));
        }

        private class DebugAccountLinkCodeOperation : IAccountLinkCodeOperation
        {
            /// <summary>
            /// An absolute expiry on the Time.time clock. With the default 120 seconds and creation
            /// at Time.time 10, the code expires at 130.
            /// </summary>
            private float _ExpireTime;
            private bool _Cancel = false;
            public string Code { get; private set; }
            SettingsDebugAccount _Parent;
            OnLinkingWithCodeFinishedDelegate _OnLinkingWithCodeFinished;

            public float RemainingTimeToExpireSecs
            {
                get
                {
                    // Goes negative once the expiry has passed. The Expired result itself comes
                    // only at the next scheduled check.
                    return (_ExpireTime - Time.time);
                }
            }

            public DebugAccountLinkCodeOperation(SettingsDebugAccount parent, int expireTimeSecs, OnLinkingWithCodeFinishedDelegate onLinkingWithCodeFinished)
            {
                Code = "1234 5678 9ABC";
                _ExpireTime = Time.time + expireTimeSecs;
                _Parent = parent;
                _OnLinkingWithCodeFinished = onLinkingWithCodeFinished;


                ActionScheduler.Get().ScheduleAction(Update,
                    UnityEngine.Random.Range(0.25f, 3.0f));
            }

            public void CancelLinking()
            {
                // Only sets a flag. Cancelled is reported at the next check, and only if linking
                // has not already succeeded or expired.
                _Cancel = true;
            }

            /// <summary>
            /// Checks run in the order linked, expired, cancelled, and each of them ends polling
            /// after one callback. Otherwise another check is scheduled 0.25 to 3 seconds later.
            /// </summary>
            private void Update()
            {
                if(_Parent._IsLinked)
                {
                    _OnLinkingWithCodeFinished(AccountLinkCodeResult.Success);
                    return;
                }                


                if(_ExpireTime <= Time.time)
                {
                    _OnLinkingWithCodeFinished(AccountLinkCodeResult.Expired);
                    return;
                }

                if(_Cancel)
                {
                    _OnLinkingWithCodeFinished(AccountLinkCodeResult.Cancelled);
                    return;
                }

                ActionScheduler.Get().ScheduleAction(Update,
                    UnityEngine.Random.Range(0.25f, 3.0f));
            }
        }
    }
}
