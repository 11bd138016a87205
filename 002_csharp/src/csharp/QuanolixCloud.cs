/*
 * Static state is shared by the whole client. Initialise creates the queue and HTTP client once,
 * reads the server address and sends InitialiseGame straight to Send, because Post refuses every
 * request until that reply marks the cloud initialised. Each public request builds a header with
 * GetHeader, appends a JSON body and goes through Post; Send then runs it as a blocking POST on
 * the queue. The server answers with text that starts with "OK:" or "ERR:", and the prefix helpers
 * split it. The user id and session fields stamp headers and session-bound bodies, and Shutdown
 * stops the monitor, halts the queue and clears them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace DalviVex
{
// The client's core: frames each message, posts it to the game's server over HTTP on one worker thread
// and hands the reply to the caller's callbacks on that thread.
public static class QuanolixCloud
{
    // Setting with the server's address, host:port (this machine unless set otherwise).
    public const String ServerSetting = "QUANOLIX_CLOUD_SERVER";
    private const String DefaultServer = "127.0.0.1:8750";

    private const String OkPrefix = "OK:";
    private const String ErrorPrefix = "ERR:";

    ///////////////////////////////////////////////////////////////////////////

    internal static UInt32 _userID;
    /// <summary>
    /// The session is pasted into request bodies as is, so it must already be JSON text such as a
    /// number or a quoted string; Ping writes null in its place when there is none.
    /// </summary>
    internal static String _session;
    internal static String _userRef;

    private static bool mInitialised;
    private static UserModule mUserModule = new UserModule();
    private static StorageModule mStorageModule = new StorageModule();
    private static ProducerConsumerQueue mQueue;
    private static HttpClient mHttp;
    private static String mServerUrl;

    ///////////////////////////////////////////////////////////////////////////

    public static void Initialise(int clientVersion, EventCallback eventCB = null)
    {
        // The queue and client are made only on the first call, so calling Initialise again reuses
        // them while still re-reading the server address.
        if (mQueue == null)
        {
            mQueue = new ProducerConsumerQueue();
            mHttp = new HttpClient();
            mHttp.Timeout = TimeSpan.FromSeconds(30);
        }
        mServerUrl = "http://" + (Environment.GetEnvironmentVariable(ServerSetting) ?? DefaultServer) + "/";

        byte[] payload = GetHeader(QuanolixCloudMsgs.InitialiseGame).AppendMessage("{\"ver\":" + clientVersion + "}");
        // This uses Send, not Post, because Post would answer UNINITIALISED; only this reply sets
        // mInitialised.
        Send(payload, (String reply) => {
            if (IsOkMessage(reply))
            {
                mInitialised = true;
                ReturnEvent(eventCB, GCRetCode.INITIALISED, GetOkMessageContent(reply));
                return;
            }
            ReturnEvent(eventCB, GCRetCode.ERROR, IsErrorMessage(reply) ? GetErrorMessageContent(reply) : "Invalid response from server.");
        }, eventCB);
    }

    public static void Shutdown()
    {
        // The monitor is stopped first, so its timer stops issuing session checks before the queue
        // and client are released.
        QuanolixCloudMonitor.Stop();
        if (mQueue != null)
        {
            mQueue.Halt();
            mQueue = null;
            mHttp.Dispose();
            mHttp = null;
        }
        mInitialised = false;
        mUserModule = new UserModule();
        _userID = 0;
        _session = null;
        _userRef = null;
    }

    public static bool IsInitialised()
    {
        return mInitialised;
    }

    public static bool IsAuthenticated()
    {
        return mUserModule.IsLoggedIn();
    }

    public static UserModule GetUserModule()
    {
        return mUserModule;
    }

    public static StorageModule GetStorageModule()
    {
        return mStorageModule;
    }

    ///////////////////////////////////////////////////////////////////////////

    public static void GameMessage(String json, DataCallback dataCB, EventCallback eventCB = null)
    {
        if (!IsAuthenticated())
        {
            ReturnEvent(eventCB, GCRetCode.NOT_AUTHORISED, "Can only send game messages when logged in.");
            return;
        }

        // json is inserted as is under "m", so it must already be valid JSON text.
        byte[] payload = GetHeader(QuanolixCloudMsgs.GameMessage).AppendMessage("{\"_sess\":" + _session + ",\"m\":" + json + "}");
        Post(payload, (String reply) => {
            if (IsOkMessage(reply))
            {
                dataCB("GameMessage", GetOkMessageContent(reply));
                ReturnEvent(eventCB, GCRetCode.OK, null);
                return;
            }
            ReturnEvent(eventCB, GCRetCode.ERROR, IsErrorMessage(reply) ? "Error: " + GetErrorMessageContent(reply) : "Invalid response from server.");
        }, eventCB);
    }

    public static void GetTime(TimeCallback timeCB, EventCallback eventCB = null)
    {
        byte[] payload = GetHeader(QuanolixCloudMsgs.GetTime).AppendMessage("{}");
        Post(payload, (String reply) => {
            DateTime time;
            // The reply is parsed with the invariant culture and converted to UTC; an OK reply
            // that does not parse is reported as ERROR, the same as a failed call.
            if (IsOkMessage(reply) && DateTime.TryParse(GetOkMessageContent(reply), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out time))
            {
                timeCB(time);
                ReturnEvent(eventCB, GCRetCode.OK, null);
                return;
            }
            ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
        }, eventCB);
    }

    public static void Ping(PingCallback pingCB, EventCallback eventCB = null)
    {
        byte[] payload = GetHeader(QuanolixCloudMsgs.GetPingTime).AppendMessage("{\"_sess\":" + (_session ?? "null") + "}");
        // The stopwatch starts before queuing, so the reported time covers the wait in the queue
        // as well as the HTTP round trip.
        Stopwatch watch = Stopwatch.StartNew();
        Post(payload, (String reply) => {
            if (IsOkMessage(reply))
            {
                if (pingCB != null)
                {
                    pingCB((UInt64)watch.ElapsedMilliseconds);
                }
                ReturnEvent(eventCB, GCRetCode.OK, null);
                return;
            }
            ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
        }, eventCB);
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static HermodrHeader GetHeader(UInt16 msg)
    {
        // Sequence and flags are always 0; _userID is 0 until it is set, and again after Shutdown.
        return new HermodrHeader((UInt16)0, (UInt16)HermodrPayloadType.STANDARD, (UInt16)HermodrTransportType.HTTP_LONG_POLL,
            QuanolixCloudID.AppRef, msg, (UInt16)0, _userID);
    }

    internal static void Post(byte[] payload, Action<String> onReply, EventCallback onError)
    {
        // Every Post-based request fails with UNINITIALISED until an Initialise reply has come
        // back OK.
        if (!mInitialised)
        {
            ReturnEvent(onError, GCRetCode.UNINITIALISED, "Cloud not initialised.");
            return;
        }
        Send(payload, onReply, onError);
    }

    private static void Send(byte[] payload, Action<String> onReply, EventCallback onError)
    {
        // The client and URL are captured at queuing time, so a later Initialise with another
        // server changes only the requests queued after it.
        HttpClient http = mHttp;
        String url = mServerUrl;
        mQueue.QueueAction(() => {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new ByteArrayContent(payload);
                HttpStatusCode status;
                String reply;
                try
                {
                    using (HttpResponseMessage response = http.Send(request))
                    {
                        status = response.StatusCode;
                        reply = new StreamReader(response.Content.ReadAsStream(), Encoding.UTF8).ReadToEnd();
                    }
                }
                catch (OperationCanceledException)
                {
                    // The 30-second HttpClient timeout surfaces as a cancellation and is reported
                    // as TIMEOUT; connection failures raise HttpRequestException and give
                    // SERVER_UNAVAILABLE.
                    ReturnEvent(onError, GCRetCode.TIMEOUT, "Request timed out.");
                    return;
                }
                catch (HttpRequestException e)
                {
                    ReturnEvent(onError, GCRetCode.SERVER_UNAVAILABLE, e.Message);
                    return;
                }
                catch (Exception e)
                {
                    ReturnEvent(onError, GCRetCode.ERROR, e.Message);
                    return;
                }

                // Any status other than 200 goes to onError, so onReply sees only 200 bodies and
                // judges them by their OK/ERR prefix.
                if (status == HttpStatusCode.OK)
                {
                    onReply(reply);
                    return;
                }

                // Other statuses carry the code: 403 is NOT_AUTHORISED, 498 TOKEN_EXPIRED and so on.
                GCRetCode code = (GCRetCode)(-(int)status);
                // The status is negated into a return code, so 403 becomes -403; if no GCRetCode
                // member has that value, ERROR is used, and the reply body becomes the message.
                ReturnEvent(onError, Enum.IsDefined(typeof(GCRetCode), code) ? code : GCRetCode.ERROR, reply);
            }
            catch (Exception e)
            {
                // A caller's callback threw: keep the worker thread alive.
                Console.WriteLine("QuanolixCloud: " + e);
            }
        });
    }

    internal static void ReturnEvent(EventCallback eventCB, GCRetCode code, String message)
    {
        if (eventCB != null)
        {
            eventCB(code, message);
        }
    }

    internal static bool IsOkMessage(String reply)
    {
        // The check is ordinal and case-sensitive, so "ok:" does not count as OK, and null gives
        // false.
        return reply != null && reply.StartsWith(OkPrefix, StringComparison.Ordinal);
    }

    internal static String GetOkMessageContent(String reply)
    {
        return reply.Substring(OkPrefix.Length);
    }

    internal static bool IsErrorMessage(String reply)
    {
        return reply != null && reply.StartsWith(ErrorPrefix, StringComparison.Ordinal);
    }

    internal static String GetErrorMessageContent(String reply)
    {
        return reply.Substring(ErrorPrefix.Length);
    }
}
}
