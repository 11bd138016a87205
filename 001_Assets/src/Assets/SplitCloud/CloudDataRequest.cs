/*
 * Runs one read or write against the cloud storage module for a single key and reports the result
 * through a typed delegate. Each static entry point validates the key and registers a request
 * object in a locked static list. It checks the network through Cloud when a Cloud instance
 * exists, then calls the storage module with the request's private callbacks. Reads complete
 * through DataCallback on success or GetEventCallback on failure; writes complete only through
 * SetEventCallback, which reports every code. Whether a Cloud instance existed at construction
 * decides two things: whether results are logged through Cloud and delivered on the main thread
 * via ThreadingHelper, or delivered inline.
 */
namespace Our {

// -------------------------------------------------------------
// CloudDataRequest
// -------------------------------------------------------------
public class CloudDataRequest {
    private const string TAG = "CloudDataRequest: ";

    // -------------------------------------------------------------
    // Private Methods
    // -------------------------------------------------------------
    private CloudDataRequest() {
    }

    private CloudDataRequest(string key, GetDataResponseDelegate callback) {
        _Key = key;
        GetDataCallback = callback;
        // Captured once at creation, and later callbacks use this flag instead of asking again.
        // When it is true, the callbacks rely on Cloud.Get() and ThreadingHelper.Get() still
        // returning instances.
        _ApplicationIsPlaying = (Cloud.Get() != null);
    }

    private CloudDataRequest(string key, SetDataResponseDelegate callback) {
        _Key = key;
        SetDataCallback = callback;
        _ApplicationIsPlaying = (Cloud.Get() != null);
    }

    // -------------------------------------------------------------
    // Static Members
    // -------------------------------------------------------------
    private static volatile System.Collections.Generic.List<CloudDataRequest> _ActiveRequests = new System.Collections.Generic.List<CloudDataRequest>();

    // -------------------------------------------------------------
    // Public Delegates
    // -------------------------------------------------------------
    public delegate void GetDataResponseDelegate(DalviVex.GCRetCode code, string key, string data);
    public delegate void SetDataResponseDelegate(string key, DalviVex.GCRetCode code);

    // -------------------------------------------------------------
    // Public Methods
    // -------------------------------------------------------------
    public static void GetUserData(string key, GetDataResponseDelegate callback) {
        // Handle invalid param error
        if(string.IsNullOrEmpty(key)) {
            // An empty key is answered synchronously on the caller's thread with InvalidParameter
            // and a null key and data. No request object is created and the storage module is not
            // called.
            callback(DalviVex.GCRetCode.InvalidParameter, null, null);
            return;
        }

        // Create request
        CloudDataRequest request = new CloudDataRequest(key, callback);
        // Registered before the connection check so that the NoInternetConnection path below also
        // removes it. Every access to the list is under a lock on the list, because storage
        // callbacks are not assumed to run on the main thread.
        lock(_ActiveRequests) { _ActiveRequests.Add(request); }

        // Make sure we have a valid network connection before continuing
        if(Cloud.Get() != null) {
            Cloud.Get().Log("CloudDataRequest: Calling GetUserData ["+key+"]");
            if(!Cloud.Get().HasNeworkConnection()) {
                // A non-Ok code makes GetEventCallback deliver the failure and unregister the
                // request, so the storage module is never called. Otherwise, success arrives later
                // in DataCallback and errors in GetEventCallback.
                request.GetEventCallback(DalviVex.GCRetCode.NoInternetConnection, "No internet connection.");
                return;
            }
        } else {
            UnityEngine.Debug.Log("CloudDataRequest: Calling GetUserData ["+key+"]");
        }

        // Fire off the request to the Api
        DalviVex.QuanolixCloud.GetStorageModule().GetUserData(request._Key, request.DataCallback, request.GetEventCallback);

    }

    public static void GetGameData(string key, GetDataResponseDelegate callback) {
        // Handle invalid param error
        if(string.IsNullOrEmpty(key)) {
            callback(DalviVex.GCRetCode.InvalidParameter, null, null);
            return;
        }

        // Create request
        CloudDataRequest request = new CloudDataRequest(key, callback);
        lock(_ActiveRequests) { _ActiveRequests.Add(request); }

        // Make sure we have a valid network connection before continuing
        if(Cloud.Get() != null) {
            Cloud.Get().Log("CloudDataRequest: Calling GetGameData ["+key+"]");
            if(!Cloud.Get().HasNeworkConnection()) {
                request.GetEventCallback(DalviVex.GCRetCode.NoInternetConnection, "No internet connection.");
                return;
            }
        } else {
            UnityEngine.Debug.Log("CloudDataRequest: Calling GetGameData ["+key+"]");
        }

        // Fire off the request to the Api
        DalviVex.QuanolixCloud.GetStorageModule().GetGameData(request._Key, request.DataCallback, request.GetEventCallback);
    }

    public static void SetGameData(string key, string data, SetDataResponseDelegate callback) {
        // Handle invalid param error
        if(string.IsNullOrEmpty(key) || data == null) {
            // A rejected write is answered synchronously with a null key and InvalidParameter. An
            // empty data string passes; only null data is rejected.
            callback(null, DalviVex.GCRetCode.InvalidParameter);
            return;
        }

        // Create request
        CloudDataRequest request = new CloudDataRequest(key, callback);
        lock(_ActiveRequests) { _ActiveRequests.Add(request); }

        // Make sure we have a valid network connection before continuing
        if(Cloud.Get() != null) {
            Cloud.Get().Log("CloudDataRequest: Calling SetGameData ["+key+"]");
            if(!Cloud.Get().HasNeworkConnection()) {
                // Writes pass no data callback to the storage module, so SetEventCallback alone
                // carries the outcome, including NoInternetConnection here and Ok after a real
                // write.
                request.SetEventCallback(DalviVex.GCRetCode.NoInternetConnection, "No internet connection.");
                return;
            }
        } else {
            UnityEngine.Debug.Log("CloudDataRequest: Calling SetGameData ["+key+"]");
        }

        // Fire off the request to the Api
        DalviVex.QuanolixCloud.GetStorageModule().SetGameData(request._Key, data, request.SetEventCallback);
    }

    public static void SetUserData(string key, string data, SetDataResponseDelegate callback) {
        // Handle invalid param error
        if(string.IsNullOrEmpty(key) || data == null) {
            callback(null, DalviVex.GCRetCode.InvalidParameter);
            return;
        }

        // Create request
        CloudDataRequest request = new CloudDataRequest(key, callback);
        lock(_ActiveRequests) { _ActiveRequests.Add(request); }

        // Make sure we have a valid network connection before continuing
        if(Cloud.Get() != null) {
            Cloud.Get().Log("CloudDataRequest: Calling SetUserData ["+key+"]");
            if(!Cloud.Get().HasNeworkConnection()) {
                request.SetEventCallback(DalviVex.GCRetCode.NoInternetConnection, "No internet connection.");
                return;
            }
        } else {
            UnityEngine.Debug.Log("CloudDataRequest: Calling SetUserData ["+key+"]");
        }

        // Fire off the request to the Api
        DalviVex.QuanolixCloud.GetStorageModule().SetUserData(request._Key, data, request.SetEventCallback);
    }

    // -------------------------------------------------------------
    // Private Methods
    // -------------------------------------------------------------
    private void DataCallback(string key, string data) {
        // The key supplied by the storage module is passed through, not _Key. If a Cloud instance
        // existed at creation, the delegate runs later on the main thread; otherwise it runs on
        // the calling thread.
        if(GetDataCallback != null) {
            if(_ApplicationIsPlaying) {
                ThreadingHelper.Get().QueueOnMainThread(delegate {
                    GetDataCallback(DalviVex.GCRetCode.Ok, key, data);
                });
            } else {
                GetDataCallback(DalviVex.GCRetCode.Ok, key, data);
            }
        }        
        // The request is unregistered even when no delegate was given.
        lock(_ActiveRequests) { _ActiveRequests.Remove(this); }
    }

    /// <summary>
    /// Every event is logged and, when playing, forwarded to the global handler. An Ok event does
    /// nothing more: the request stays registered and completion is left to DataCallback.
    /// </summary>
    private void GetEventCallback(DalviVex.GCRetCode code, string message) {
        if(_ApplicationIsPlaying) {
            Cloud.Get().Log("CloudDataRequest: Get ["+_Key+"]["+code+"] Message: "+message);
            Cloud.Get().GlobalEventHandler(code, false);
        } else {
            UnityEngine.Debug.Log("CloudDataRequest: Get ["+_Key+"]["+code+"] Message: "+message);
        }
        if(code != DalviVex.GCRetCode.Ok) {
            if(GetDataCallback != null) {
                if(_ApplicationIsPlaying) {
                    ThreadingHelper.Get().QueueOnMainThread(delegate {
                        GetDataCallback(code, _Key, null);
                    });
                } else {
                    GetDataCallback(code, _Key, null);
                }
            }
            lock(_ActiveRequests) { _ActiveRequests.Remove(this); }
        }
    }

    /// <summary>
    /// Unlike reads, every code, Ok included, reaches SetDataCallback and ends the request.
    /// </summary>
    private void SetEventCallback(DalviVex.GCRetCode code, string message) {
        if(_ApplicationIsPlaying) {
            Cloud.Get().Log("CloudDataRequest: Set ["+_Key+"]["+code+"] Message: "+message);
            Cloud.Get().GlobalEventHandler(code, false);
        } else {
            UnityEngine.Debug.Log("CloudDataRequest: Set ["+_Key+"]["+code+"] Message: "+message);
        }
        if(SetDataCallback != null) {
            if(_ApplicationIsPlaying) {
                ThreadingHelper.Get().QueueOnMainThread(delegate {
                    SetDataCallback(_Key, code);
                });
            } else {
                SetDataCallback(_Key, code);
            }
        }
        lock(_ActiveRequests) { _ActiveRequests.Remove(this); }
    }

    // -------------------------------------------------------------
    // Private Members
    // -------------------------------------------------------------
    private string _Key = null;
    private GetDataResponseDelegate GetDataCallback;
    private SetDataResponseDelegate SetDataCallback;
    /// <summary>
    /// True when a Cloud instance existed at construction. It selects Cloud logging, the global
    /// event handler and main-thread delivery.
    /// </summary>
    private bool _ApplicationIsPlaying = false;
}

}
