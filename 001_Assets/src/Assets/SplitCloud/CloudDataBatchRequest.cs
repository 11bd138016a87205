/*
 * Fans a set of keys out into one CloudDataRequest per key and gathers the replies into a single
 * callback. Each public entry point validates its input and creates a batch object whose counter
 * starts at the key count. It stores the batch in a static list so it stays referenced while
 * replies are pending, then issues the per-key requests with the batch's OnGetData or OnSetData as
 * their callback. Each reply decrements the counter and records its code. When the counter reaches
 * zero, the caller's delegate receives the combined success flag and the per-key dictionaries, and
 * the batch removes itself from the list.
 */
namespace Our {

// -------------------------------------------------------------
// CloudDataBatchRequest
// Issues multiple DataRequests and waits for each of them to respond
// -------------------------------------------------------------
public class CloudDataBatchRequest {
    private const string TAG = "CloudDataBatchRequest: ";

    // -------------------------------------------------------------
    // Private Methods
    // -------------------------------------------------------------
    private CloudDataBatchRequest() {
    }

    /// <summary>
    /// The get constructor allocates both the code and the data dictionaries; the set constructor
    /// allocates only the code dictionary, since OnSetData never touches _Data.
    /// </summary>
    private CloudDataBatchRequest(string[] keys, GetDataResponseDelegate callback) {
        GetDataCallback = callback;
        _Results = new System.Collections.Generic.Dictionary<string, DalviVex.GCRetCode>();
        _Data = new System.Collections.Generic.Dictionary<string, string>();
        _NumRequests = keys.Length;
    }

    private CloudDataBatchRequest(string[] keys, SetDataResponseDelegate callback) {
        SetDataCallback = callback;
        _Results = new System.Collections.Generic.Dictionary<string, DalviVex.GCRetCode>();
        _NumRequests = keys.Length;
    }

    // -------------------------------------------------------------
    // Static Members
    // -------------------------------------------------------------
    private static System.Collections.Generic.List<CloudDataBatchRequest> _ActiveRequests = new System.Collections.Generic.List<CloudDataBatchRequest>();

    // -------------------------------------------------------------
    // Static Methods
    // -------------------------------------------------------------
    private static bool AreKeysValid(string[] keys) {
        // Make sure we have something to do
        if(keys == null || keys.Length == 0) {
            return false;
        }

        // Invalid if any NULL or Empty keys
        for(int i = 0; i < keys.Length; ++i) {
            // Any null or empty key rejects the whole batch before anything is sent, and the
            // callback is never invoked for a rejected batch.
            if(string.IsNullOrEmpty(keys[i])) {
                return false;
            }
        }
        return true;
    }

    private static bool AreKeysAndDataValid(string[] keys, string[] data) {
        // Make sure we have something to do
        if(keys == null || keys.Length == 0) {
            return false;
        }
        if(data == null || data.Length == 0) {
            return false;
        }
        // Keys and Data must have a 1:1 match
        if(keys.Length != data.Length) {
            return false;
        }

        // Invalid if any NULL or Empty keys
        for(int i = 0; i < keys.Length; ++i) {
            // Keys must be non-empty, and data values may be empty strings but not null. For
            // example, two keys with one data value fail the length check above.
            if(string.IsNullOrEmpty(keys[i]) || data[i] == null) {
                return false;
            }
        }
        return true;
    }

    // -------------------------------------------------------------
    // Public Delegates
    // -------------------------------------------------------------
    public delegate void GetDataResponseDelegate(bool success, System.Collections.Generic.Dictionary<string, DalviVex.GCRetCode> results, System.Collections.Generic.Dictionary<string, string> data);
    public delegate void SetDataResponseDelegate(bool success, System.Collections.Generic.Dictionary<string, DalviVex.GCRetCode> results);

    // -------------------------------------------------------------
    // Public Methods
    // -------------------------------------------------------------
    public static bool GetGameData(System.Collections.Generic.List<string> keys, GetDataResponseDelegate callback) {
        // A null list returns false here; an empty list is passed on and rejected by AreKeysValid.
        if(keys == null){
            return false;
        }
        return GetGameData(keys.ToArray(), callback);
    }

    public static bool GetGameData(string[] keys, GetDataResponseDelegate callback) {
        // Handle invalid param error
        if(!AreKeysValid(keys)) {
            return false;
        }
        
        // The batch is registered before any request is issued, so it is already in the list if a
        // reply comes back before the loop ends.
        CloudDataBatchRequest request = new CloudDataBatchRequest(keys, callback);
        // This static list is used without a lock. It is added to here and removed from in the
        // reply handlers, which CloudDataRequest delivers on the main thread when a Cloud instance
        // exists.
        _ActiveRequests.Add(request);
        for(int i = 0; i < keys.Length; ++i) {
            CloudDataRequest.GetGameData(keys[i], request.OnGetData);
        }
        // True only means the requests were issued; the outcome arrives later through the
        // callback.
        return true;
    }

    public static bool GetUserData(string[] keys, GetDataResponseDelegate callback) {
        // Handle invalid param error
        if(!AreKeysValid(keys)) {
            return false;
        }

        CloudDataBatchRequest request = new CloudDataBatchRequest(keys, callback);
        _ActiveRequests.Add(request);
        for(int i = 0; i < keys.Length; ++i) {
            CloudDataRequest.GetUserData(keys[i], request.OnGetData);
        }
        return true;
    }

    public static bool SetGameData(string[] keys, string[] data, SetDataResponseDelegate callback) {
        // Handle invalid param error
        if(!AreKeysAndDataValid(keys, data)) {
           return false;
        }
        
        // Keys and data are paired by index, so keys[i] is written with data[i].
        CloudDataBatchRequest request = new CloudDataBatchRequest(keys, callback);
        _ActiveRequests.Add(request);
        for(int i = 0; i < keys.Length; ++i) {
            CloudDataRequest.SetGameData(keys[i], data[i], request.OnSetData);
        }
        return true;
    }

    public static bool SetUserData(string[] keys, string[] data, SetDataResponseDelegate callback) {
        // Handle invalid param error
        if(!AreKeysAndDataValid(keys, data)) {
           return false;
        }

        CloudDataBatchRequest request = new CloudDataBatchRequest(keys, callback);
        _ActiveRequests.Add(request);
        for(int i = 0; i < keys.Length; ++i) {
            CloudDataRequest.SetUserData(keys[i], data[i], request.OnSetData);
        }
        return true;
    }

    // -------------------------------------------------------------
    // Private Members
    // -------------------------------------------------------------
    private System.Collections.Generic.Dictionary<string, DalviVex.GCRetCode> _Results = null;
    private System.Collections.Generic.Dictionary<string, string> _Data = null;
    private GetDataResponseDelegate GetDataCallback = null;
    private SetDataResponseDelegate SetDataCallback = null;
    private int _NumRequests = 0;
    /// <summary>
    /// Starts true and is ANDed with each reply's result, so a single non-Ok code makes the whole
    /// batch report false.
    /// </summary>
    private bool _AllOk = true;

    // -------------------------------------------------------------
    // Private Methods
    // -------------------------------------------------------------
    private void OnGetData(DalviVex.GCRetCode code, string key, string data) {
        // Example: three keys start the counter at 3, and the third reply brings it to 0 and fires
        // the callback. Duplicate keys each count one reply but share one dictionary slot, so the
        // later reply's code and data overwrite the earlier one's.
        --_NumRequests;
        _Results[key] = code;
        // A failed read is stored with null data, so data alone does not show which keys failed;
        // the results dictionary does.
        _Data[key] = data;
        _AllOk &= (code == DalviVex.GCRetCode.Ok);
        if(_NumRequests == 0) {
            if(GetDataCallback != null) {
                GetDataCallback(_AllOk, _Results, _Data);
            } 
            // Removal drops the batch's static reference once the caller has been answered.
            _ActiveRequests.Remove(this);
        }
    }

    private void OnSetData(string key, DalviVex.GCRetCode code) {
        --_NumRequests;
        _Results[key] = code;
        _AllOk &= (code == DalviVex.GCRetCode.Ok);
        if(_NumRequests == 0) {
            if(SetDataCallback != null) {
                SetDataCallback(_AllOk, _Results);
            }
            _ActiveRequests.Remove(this);
        }
    }

}

}
