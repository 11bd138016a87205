/*
 * The four public calls pick a user or game message id and share GetData and SetData. Both require
 * a signed-in user, build a JSON body with the key, the value and the session, and post it through
 * QuanolixCloud.Post. Replies follow the cloud's OK/ERR text convention.
 */
using System;
using Newtonsoft.Json;

namespace DalviVex
{
// Key-value storage on the server: per-user data and the game's shared data.
public class StorageModule
{
    /// <summary>
    /// The constructor is internal, so instances come only from inside the library, such as the one
    /// QuanolixCloud.GetStorageModule returns.
    /// </summary>
    internal StorageModule()
    {
    }

    ///////////////////////////////////////////////////////////////////////////

    public void GetUserData(String key, DataCallback dataCB, EventCallback eventCB = null)
    {
        GetData(QuanolixCloudMsgs.GetUserData, key, dataCB, eventCB);
    }

    public void GetGameData(String key, DataCallback dataCB, EventCallback eventCB = null)
    {
        GetData(QuanolixCloudMsgs.GetGameData, key, dataCB, eventCB);
    }

    public void SetUserData(String key, String data, EventCallback eventCB = null)
    {
        SetData(QuanolixCloudMsgs.SetUserData, key, data, eventCB);
    }

    public void SetGameData(String key, String data, EventCallback eventCB = null)
    {
        SetData(QuanolixCloudMsgs.SetGameData, key, data, eventCB);
    }

    ///////////////////////////////////////////////////////////////////////////

    private void GetData(UInt16 msg, String key, DataCallback dataCB, EventCallback eventCB)
    {
        if (!QuanolixCloud.IsAuthenticated())
        {
            // A user who is not signed in gets ERROR here, not NOT_AUTHORISED as in
            // QuanolixCloud.GameMessage.
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only get data when logged in.");
            return;
        }

        // The key is escaped into a JSON string, so a"b becomes "a\"b", while the session goes in
        // as is.
        String message = "{\"k\":" + JsonConvert.ToString(key) + ",\"_sess\":" + QuanolixCloud._session + "}";
        QuanolixCloud.Post(QuanolixCloud.GetHeader(msg).AppendMessage(message), (String reply) => {

            // This is checked before the prefix: an empty 200 body means the key has no value and
            // gives NO_DATA, not an invalid-response error.
            if (reply.Length == 0)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.NO_DATA, "Key not found.");
                return;
            }

            if (QuanolixCloud.IsOkMessage(reply))
            {
                // dataCB gets the key that was asked for and the text after "OK:", before the OK
                // event is raised.
                dataCB(key, QuanolixCloud.GetOkMessageContent(reply));
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, null);
                return;
            }

            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, QuanolixCloud.IsErrorMessage(reply) ? "Error: " + QuanolixCloud.GetErrorMessageContent(reply) : "Invalid response from server.");
        }, eventCB);
    }

    private void SetData(UInt16 msg, String key, String data, EventCallback eventCB)
    {
        if (!QuanolixCloud.IsAuthenticated())
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only set data when logged in.");
            return;
        }

        // The value is also escaped as a JSON string, so JSON text passed as data is sent as a
        // quoted string, not as an object.
        String message = "{\"k\":" + JsonConvert.ToString(key) + ",\"v\":" + JsonConvert.ToString(data) + ",\"_sess\":" + QuanolixCloud._session + "}";
        QuanolixCloud.Post(QuanolixCloud.GetHeader(msg).AppendMessage(message), (String reply) => {

            if (QuanolixCloud.IsOkMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, null);
                return;
            }

            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, QuanolixCloud.IsErrorMessage(reply) ? "Error: " + QuanolixCloud.GetErrorMessageContent(reply) : "Invalid response from server.");
        }, eventCB);
    }
}
}
