/*
 * Wraps one typed request to the cloud game-message service and routes its reply back to a single
 * response delegate. Send serialises the message type, the approximate server time and an optional
 * payload into a JSON object, then passes it to QuanolixCloud.GameMessage with two private
 * callbacks. Data replies arrive through DataCallback as Ok; event codes arrive through
 * EventCallback, where only failures reach the delegate. Both callbacks hop to the main thread
 * when ThreadingHelper exists. Enqueue hands the message to CloudGameMessageQueue instead of
 * sending it.
 */
namespace Our {

// -------------------------------------------------------------
// CloudGameMessage
// -------------------------------------------------------------
public class CloudGameMessage {
	private const string TAG = "CloudGameMessage: ";

    // -------------------------------------------------------------
    // Private Methods
    // -------------------------------------------------------------
    private CloudGameMessage() {
    }

    // -------------------------------------------------------------
    // Public Types and Delegates
    // -------------------------------------------------------------
    public delegate void GameMessageResponseDelegate(Type type, DalviVex.GCRetCode code, object data);
    /// <summary>
    /// Values are sent as one byte in mID. Each alias shares the number of the member it names, so
    /// ReadGameState and GetSaveData both send 1.
    /// </summary>
    public enum Type : byte {
        Test,
        GetSaveData,
        SetSaveData,
        Matchmaking,
        NewGame,
        GetPostAuthInfo,
        RefreshLBGlobalVictoryPoints,
        ProcessPurchaseApple,
        ProcessPurchaseGoogle,
        Ping,
        Battle,
		LinkSaveData,
		ClearDefenseHistory,
		EventBatch,

		// Names the game's callers use for the same messages.
		ReadGameState = GetSaveData,
		WriteGameState = SetSaveData,
		MergeGameState = LinkSaveData,
		StartMatchmaking = Matchmaking,
		MatchData = Battle,
		ClearMatchHistory = ClearDefenseHistory,
		POST_AUTH = GetPostAuthInfo,
    }

	// -------------------------------------------------------------
	// Public Methods
	// -------------------------------------------------------------
	public CloudGameMessage(Type type, GameMessageResponseDelegate response = null) {
		_Type = type;
		_Data = null;
		_Response = response;
	}

	public CloudGameMessage(Type type, object data, GameMessageResponseDelegate response = null) {
		_Type = type;
		_Data = data;
		_Response = response;
	}
    
	public GameMessageResponseDelegate Response {
		get { return _Response; }
	}

	public Type MsgType {
		get { return _Type; }
	}

	public object Data {
		get { return _Data; }
	}
    
	public void Send() {
		// When a Cloud instance exists but reports no connection, nothing is sent, and both the
		// global handler and the response receive NoInternetConnection. Without a Cloud instance
		// this check is skipped.
		if(Cloud.Get() != null && !Cloud.Get().HasNeworkConnection()) {
			Cloud.Get().GlobalEventHandler(DalviVex.GCRetCode.NoInternetConnection, false);
			EventCallback(DalviVex.GCRetCode.NoInternetConnection, null);
			return;
		}
		Newtonsoft.Json.Linq.JObject json = ToJSON();
		if(json != null) {
			DalviVex.QuanolixCloud.GameMessage(json.ToString(), DataCallback, EventCallback);
		} else {
			// A message that could not be serialised is answered with InvalidParameter through the
			// queue's callback list, not by calling the delegate here.
			if(_Response != null) {
				CloudGameMessageQueue.PushCallback(delegate {
					_Response(_Type, DalviVex.GCRetCode.InvalidParameter, null);
				});
			}
		}
	}
    
	/// <summary>
	/// Defers sending to CloudGameMessageQueue; that queue decides when the message goes out.
	/// </summary>
	public void Enqueue() {
		CloudGameMessageQueue.Enqueue(this);
	}
    
	public Newtonsoft.Json.Linq.JObject ToJSON() {
		// Convert to JSON
		Newtonsoft.Json.Linq.JObject json = null;
		try {
			if(_Data == null) {
				// Without a payload the object holds only mID and mTS. With a payload a data
				// property is added: a string payload becomes a JSON string value, and an object
				// becomes its serialised fields.
				json = new Newtonsoft.Json.Linq.JObject(new Newtonsoft.Json.Linq.JProperty("mID", (byte)_Type), new Newtonsoft.Json.Linq.JProperty("mTS", GetServerTime()));
			} else {
				// Have some payload data, attempt to parse that
				try {
					Newtonsoft.Json.Linq.JToken dataJson = Newtonsoft.Json.Linq.JToken.FromObject( _Data);
					if(dataJson != null) {
						json = new Newtonsoft.Json.Linq.JObject(new Newtonsoft.Json.Linq.JProperty("mID", (byte)_Type), new Newtonsoft.Json.Linq.JProperty("mTS", GetServerTime()), new Newtonsoft.Json.Linq.JProperty("data", dataJson));
					} else {
						UnityEngine.Debug.LogError("Can't parse message data");
					}
				} catch {
					UnityEngine.Debug.LogError("Can't parse message data");
				}
			}
		} catch {
			// Any exception while building the object leaves json null, including one thrown while
			// reading the server time. Send turns a null result into an InvalidParameter reply.
			UnityEngine.Debug.LogError("Can't create JSON message data");
		}
		return json;
	}
    
	// -------------------------------------------------------------
	// Private Methods
	// -------------------------------------------------------------
	private string GetServerTime() {
		// The sortable format gives the pattern yyyy-MM-ddTHH:mm:ss with no zone suffix.
		return Cloud.Get().ApproximateServerTime.ToString("s");
	}

	private void EventCallback(DalviVex.GCRetCode code, string message) {
		UnityEngine.Debug.Log("CloudGameMessage: EventCallback: " + code + " " + message);
		if(Cloud.Get() != null) {
			Cloud.Get().GlobalEventHandler(code, false);
		}
		// Ok is not forwarded here because a successful reply reaches the delegate through
		// DataCallback; failures are reported with null data.
		if(code != DalviVex.GCRetCode.Ok && _Response != null) {
			if(ThreadingHelper.Get() != null) {
				ThreadingHelper.Get().QueueOnMainThread(delegate {
					_Response(_Type, code, null);
				});
			} else {
				_Response(_Type, code, null);
			}
		}
	}
    
	/// <summary>
	/// The key argument is ignored. The delegate gets the raw reply string with Ok, queued to the
	/// main thread when ThreadingHelper exists and called inline otherwise.
	/// </summary>
	private void DataCallback(string key, string data) {
		if(_Response != null) {
			if(ThreadingHelper.Get() != null) {
				ThreadingHelper.Get().QueueOnMainThread(delegate {
					_Response(_Type, DalviVex.GCRetCode.Ok, data);
				});
			} else {
				_Response(_Type, DalviVex.GCRetCode.Ok, data);
			}
		}
	}
    
	// -------------------------------------------------------------
	// Private Members
	// -------------------------------------------------------------
	private GameMessageResponseDelegate _Response;
	private Type _Type;
	private object _Data;
}

}
