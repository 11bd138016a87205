/*
 * Sends user account requests to the cloud service and keeps the client's log-in state. Every
 * public operation first builds a small JSON body. Account operations build it with BuildMessage;
 * session operations build it by hand with the stored session value. The operation then checks two
 * flags: mLoggingIn, set only while Authenticate or CreateOrAuthenticate is waiting for a reply,
 * and mLoggedIn. The body is wrapped in the header from GetHeader and posted with
 * QuanolixCloud.Post, which is given a reply handler and a transport-error handler; results go to
 * the caller through QuanolixCloud.ReturnEvent. A successful authentication writes the user ID,
 * session and user reference into QuanolixCloud's static fields. Those fields then feed every
 * later header and session body, so a successful Authenticate or CreateOrAuthenticate must come
 * before any other operation except CreateUser.
 */
using System;
using System.Security.Cryptography;
using System.Security;
using System.Net.Sockets;
using System.Text;
using SimpleJSON;

namespace DalviVex
{
/// <summary>
/// Holds the log-in state for one client. Its constructor is internal, so code outside this
/// assembly cannot create one.
/// </summary>
public class UserModule
{
    ///////////////////////////////////////////////////////////////////////////

    internal /* package */ UserModule()
    {
       Console.WriteLine("UserModule created.");
    }

    ///////////////////////////////////////////////////////////////////////////

    private bool mLoggedIn;
    /// <summary>
    /// Stays true from just before the authentication Post until either of its handlers runs. While
    /// it is true, every operation is turned away with CONFLICT.
    /// </summary>
    private bool mLoggingIn;
    /// <summary>
    /// The JSON parsed from the last successful authentication reply. It is read for uid and sess.
    /// </summary>
    private JSONNode mUserData;

    ///////////////////////////////////////////////////////////////////////////

    private static String EscapeJson(String value)
    {
       // A null value becomes "", so the field still reads as an empty JSON string.
       if (value == null)
       {
          return "";
       }

       StringBuilder sb = new StringBuilder(value.Length);
       foreach (char c in value)
       {
          if (c == '"' || c == '\\')
          {
             // A quote or backslash gets a backslash in front of it, so a quote in a value cannot
             // end the JSON string early.
             sb.Append('\\').Append(c);
          }
          else if (c < 0x20)
          {
             sb.Append("\\u").Append(((int)c).ToString("x4"));
          }
          else
          {
             sb.Append(c);
          }
       }
       return sb.ToString();
    }

    ///////////////////////////////////////////////////////////////////////////

    private String BuildMessage(GCLogInType logInType, String userID, String accessToken, EventCallback eventCB)
    {
       String message;
       // Email log-ins send the ID as "email", and every other type sends it as "userId".
       if(logInType != GCLogInType.EMAIL_USER)
       {
          // Example: FACEBOOK_USER with userID 42 and token abc gives { "userId": "42", "type":
          // "FB", "token": "abc" }.
          message = "{ \"userId\": \"" + EscapeJson(userID) + "\"";
       }
       else
       {
          message = "{ \"email\": \"" + EscapeJson(userID) + "\"";
       }

       switch (logInType)
       {
          case GCLogInType.FACEBOOK_USER:
             message += ", \"type\": \"FB\"";
             message += ", \"token\": \"" + EscapeJson(accessToken) + "\"";
             break;

          case GCLogInType.GAME_CENTER_USER:
             message += ", \"type\": \"GC\"";
             message += ", \"token\": \"" + EscapeJson(accessToken) + "\"";
             break;

          case GCLogInType.GOOGLE_PLUS_USER:
             message += ", \"type\": \"GP\"";
             message += ", \"token\": \"" + EscapeJson(accessToken) + "\"";
             break;

          case GCLogInType.OTHER_ACCOUNT_USER:
             message += ", \"type\": \"OT\"";
             message += ", \"token\": \"" + EscapeJson(accessToken) + "\"";
             break;

          case GCLogInType.EMAIL_USER:
             // Email log-ins send no token, so accessToken is ignored.
             message += ", \"type\": \"EM\"";
             break;

          default:
             // Reached only by an int cast to GCLogInType that matches no member. The caller gets
             // NO_DATA, and the null return makes each public method stop.
             QuanolixCloud.ReturnEvent(eventCB, GCRetCode.NO_DATA, "Key not found.");
             return null;
       }

       message += " }";

       return message;
    }

    ///////////////////////////////////////////////////////////////////////////

    public void CreateUser(GCLogInType logInType, String userID, String accessToken, EventCallback eventCB = null)
    {
        // The body is built before the state checks, so a bad log-in type reports NO_DATA even
        // while logging in or logged in.
        String authMessage = BuildMessage(logInType, userID, accessToken, eventCB);
        if (authMessage==null)
        {
            return;
        }

        //......................................
        if (mLoggingIn)
        {
            // CreateUser does not set mLoggingIn and does not log in on success. The user still
            // has to call Authenticate afterwards.
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot create user when logging in.");
            return;
        }

        if (mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot create user when logged in.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.CREATE_USER);

        //......................................
        byte[] payload = encoded.AppendMessage(authMessage);

        //......................................
        QuanolixCloud.Post(payload, (string reply) => {

           // A reply whose first character is NUL (code 0) counts the same as an empty reply.
           if (reply==null || reply.Length==0 || Convert.ToInt32(reply[0])==0)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Null response from server.");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                // On OK, the server's content is passed on as the event message.
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, QuanolixCloud.GetOkMessageContent(reply));
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;
        }, (GCRetCode code, string message) => {
            // Override DUPLICATE_REQUEST to indicate user exists
            if (code==GCRetCode.DUPLICATE_REQUEST)
            {
                // The transport's DUPLICATE_REQUEST code is kept, but its message is replaced for
                // this request.
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.DUPLICATE_REQUEST, "User already exists.");
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void Authenticate(GCLogInType logInType, String userID, String accessToken, LoggedInCallback callback, EventCallback eventCB = null)
    {
        // The same flow as CreateUser, except that it stores the session on success and calls
        // callback with the user data.
        String authMessage = BuildMessage(logInType, userID, accessToken, eventCB);
        if (authMessage==null)
        {
            return;
        }

        //......................................
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot authenticate user when logging in.");
            return;
        }

        if (mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot authenticate user when logged in.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.AUTHENTICATE_USER);

        //......................................
        byte[] payload = encoded.AppendMessage(authMessage);

        //......................................
        mLoggingIn = true;

        // mLoggingIn is set just before this Post, so a second log-in attempt made while waiting
        // gets CONFLICT. Both handlers clear the flag.
        QuanolixCloud.Post(payload, (string reply) => {

            // Cleared first, so every path through the handler, including a null reply, ends with
            // the flag off.
            mLoggingIn = false;

            if (reply==null || reply.Length==0 || Convert.ToInt32(reply[0])==0)
            {
                // A null reply here gives NO_DATA, while CreateUser, Remove and the link calls
                // give ERROR for the same case.
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.NO_DATA, "Null response from server.");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                // Set as soon as the server answers OK, before the user data is checked.
                mLoggedIn = true;

                String jsonMessage = QuanolixCloud.GetOkMessageContent(reply);
                // A trailing NUL is stripped before parsing. Example: "{\"uid\":7}\0" becomes
                // "{\"uid\":7}".
                if (jsonMessage.Length>0 && jsonMessage[jsonMessage.Length-1]==0)
                {
                    jsonMessage = jsonMessage.Substring(0, jsonMessage.Length-1);
                }

                mUserData = JSON.Parse(jsonMessage);

                // Turns away an OK reply that has no uid, which is what the reply looks like if
                // the client and server disagree on the API.
                if (mUserData["uid"]==null)
                {
                    QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server. Check Client API matches Server API.");
                    return;
                }

                // AsInt gives a signed int, and the unchecked cast keeps its bits as UInt32. For
                // example, -1 becomes 4294967295 instead of throwing.
                QuanolixCloud._userID = unchecked ((UInt32)mUserData["uid"].AsInt);

                // Stored as a string to avoid the JSON parser converting it to floating-point.
                // Serialise back to a string as part of the server communication process
                QuanolixCloud._session = mUserData["sess"].ToString();

                // The caller's userID is kept here so that Remove and the link calls can compare
                // later IDs against the signed-in account.
                QuanolixCloud._userRef = userID;

                // The caller gets the JSON with the NUL stripped, and then the OK event.
                callback(jsonMessage);
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, "Ok");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {
            // A transport failure also ends the log-in attempt, so later calls are no longer
            // turned away with CONFLICT.
            mLoggingIn = false;

            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void CreateOrAuthenticate(GCLogInType logInType, String userID, String accessToken, LoggedInCallback callback, EventCallback eventCB = null)
    {
        // Asks the server to create the account if needed and log in, in one request. Success
        // handling matches Authenticate.
        String authMessage = BuildMessage(logInType, userID, accessToken, eventCB);
        if (authMessage==null)
        {
            return;
        }

        //......................................
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot create user when logging in.");
            return;
        }

        if (mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot create user when logged in.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.CREATE_AND_AUTHENTICATE_USER);

        //......................................
        byte[] payload = encoded.AppendMessage(authMessage);

        //......................................
        mLoggingIn = true;

        QuanolixCloud.Post(payload, (string reply) => {

            mLoggingIn = false;

            if (reply==null || reply.Length==0 || Convert.ToInt32(reply[0])==0)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.NO_DATA, "Null response from server.");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                mLoggedIn = true;

                String jsonMessage = QuanolixCloud.GetOkMessageContent(reply);
                if (jsonMessage.Length>0 && jsonMessage[jsonMessage.Length-1]==0)
                {
                    jsonMessage = jsonMessage.Substring(0, jsonMessage.Length-1);
                }

                mUserData = JSON.Parse(jsonMessage);

                if (mUserData["uid"]==null)
                {
                    QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server. Check Client API matches Server API.");
                    return;
                }

                QuanolixCloud._userID = unchecked ((UInt32)mUserData["uid"].AsInt);

                // Stored as a string to avoid the JSON parser converting it to floating-point.
                // Serialise back to a string as part of the server communication process
                QuanolixCloud._session = mUserData["sess"].ToString();

                QuanolixCloud._userRef = userID;

                // The callback gets the content as GetOkMessageContent returns it, not the
                // jsonMessage copy stripped above.
                callback(QuanolixCloud.GetOkMessageContent(reply));
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, "Ok");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {
            mLoggingIn = false;

            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void Remove(GCLogInType logInType, String userID, String accessToken, EventCallback eventCB = null)
    {
        String authMessage = BuildMessage(logInType, userID, accessToken, eventCB);
        if (authMessage==null)
        {
            return;
        }

        //......................................
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot remove user when logging in.");
            return;
        }

        //......................................
        if (!mLoggedIn || userID!=QuanolixCloud._userRef)
        {
            // Removal is allowed only for the signed-in account: userID must equal, by ordinal
            // string comparison, the ID stored at authentication.
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only remove a user when logged in as that user.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.REMOVE_USER);

        //......................................
        byte[] payload = encoded.AppendMessage(authMessage);

        //......................................
        QuanolixCloud.Post(payload, (string reply) => {

            if (reply==null || reply.Length==0 || Convert.ToInt32(reply[0])==0)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Null response from server.");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                // On success the local log-in state is cleared. _session is not changed here.
                mLoggedIn = false;
                QuanolixCloud._userID = 0;
                QuanolixCloud._userRef = null;

                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, QuanolixCloud.GetOkMessageContent(reply));
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {

            // Override DUPLICATE_REQUEST to indicate user does not exists
            if (code==GCRetCode.DUPLICATE_REQUEST)
            {
                // For removal, the transport's DUPLICATE_REQUEST code is reported as the user not
                // existing.
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.DUPLICATE_REQUEST, "User does not exist.");
                return;
            }

            if (code==GCRetCode.NOT_AUTHORISED)
            {
                // NOT_AUTHORISED keeps its code but gets a removal-specific message. Any other
                // code is passed through unchanged.
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.NOT_AUTHORISED, "Not authorised to delete user.");
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void LinkAccount(GCLogInType logInType, String userID, String accessToken, EventCallback eventCB = null)
    {
        String authMessage = BuildMessage(logInType, userID, accessToken, eventCB);
        if (authMessage==null)
        {
            return;
        }

        //......................................
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot link user accounts when logging in.");
            return;
        }

        if (!mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only link user accounts when logged in.");
            return;
        }

        // Linking needs a second, different account ID. Passing the signed-in ID is turned away
        // before any request is made.
        if (userID==QuanolixCloud._userRef)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Cannot link own account.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.LINK_ACCOUNT);

        //......................................
        byte[] payload = encoded.AppendMessage(authMessage);

        //......................................
        QuanolixCloud.Post(payload, (string reply) => {

            if (reply==null || reply.Length==0 || Convert.ToInt32(reply[0])==0)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Null response from server.");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, QuanolixCloud.GetOkMessageContent(reply));
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {
            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void UnlinkAccount(GCLogInType logInType, String userID, String accessToken, EventCallback eventCB = null)
    {
        String authMessage = BuildMessage(logInType, userID, accessToken, eventCB);
        if (authMessage==null)
        {
            return;
        }

        //......................................
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot link user accounts when logging in.");
            return;
        }

        if (!mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only link user accounts when logged in.");
            return;
        }

        // Same guard as LinkAccount: the signed-in account itself cannot be unlinked.
        if (userID==QuanolixCloud._userRef)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Cannot unlink the account you're signed in to.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.UNLINK_ACCOUNT);

        //......................................
        byte[] payload = encoded.AppendMessage(authMessage);

        //......................................
        QuanolixCloud.Post(payload, (string reply) => {

            if (reply==null || reply.Length==0 || Convert.ToInt32(reply[0])==0)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Null response from server.");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, QuanolixCloud.GetOkMessageContent(reply));
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {
            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void SetUserName(String/* UTF8 */ userName, EventCallback eventCB = null)
    {
        //......................................
        String nameMessage = "{\"u\":\"" + EscapeJson(userName) + "\",\"_sess\":" + QuanolixCloud._session + "}";

        //......................................
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot set user name when logging in.");
            return;
        }

        // The body above inserts QuanolixCloud._session as raw JSON text, neither escaped nor
        // quoted. This works because the value was stored from the parsed node's ToString, which
        // already gives its JSON form.
        if (!mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only set user name when logged in.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.SET_USER_NAME);

        //......................................
        byte[] payload = encoded.AppendMessage(nameMessage);

        //......................................
        QuanolixCloud.Post(payload, (string reply) => {

            // The same reply checks as the account calls. Here the server's OK content is passed
            // on as the event message.
            if (reply==null || reply.Length==0 || Convert.ToInt32(reply[0])==0)
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Null response from server.");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, QuanolixCloud.GetOkMessageContent(reply));
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {
            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void GetUserName(DataCallback dataCB, EventCallback eventCB = null)
    {
        //......................................
        String nameRequestMessage = "{\"_sess\":" + QuanolixCloud._session + "}";

        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot get user name when logging in.");
            return;
        }

        if (!mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only get user name when logged in.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.GET_USER_NAME);

        //......................................
        byte[] payload = encoded.AppendMessage(nameRequestMessage);

        //......................................
        QuanolixCloud.Post(payload, (string reply) => {

            if (reply==null || reply.Length==0 || Convert.ToInt32(reply[0])==0)
            {
                // For this request an empty reply means no name has been stored, so it gives
                // NO_DATA rather than an error.
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.NO_DATA, "Name not set.");
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                // The key is the stored user ID in decimal text, for example "42", and the value
                // is the server's OK content. dataCB is called before the OK event.
                dataCB(QuanolixCloud._userID.ToString(), QuanolixCloud.GetOkMessageContent(reply));
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, null);
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {
            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void KeepAlive(EventCallback eventCB = null)
    {
        //......................................
        String nameRequestMessage = "{\"_sess\":" + QuanolixCloud._session + "}";

        // The same state checks and messages as GetUserName, wrapped around a KEEP_ALIVE request.
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot get user name when logging in.");
            return;
        }

        if (!mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only get user name when logged in.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.KEEP_ALIVE);

        //......................................
        byte[] payload = encoded.AppendMessage(nameRequestMessage);

        //......................................
        QuanolixCloud.Post(payload, (string reply) => {

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                // Only the OK code is reported, and the server content is dropped. Unlike the
                // calls above, this handler has no separate empty-reply check.
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, null);
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {
            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void CheckSession(EventCallback eventCB = null)
    {
        //......................................
        String nameRequestMessage = "{\"_sess\":" + QuanolixCloud._session + "}";

        // The same checks and messages as KeepAlive, wrapped around a CHECK_SESSION request.
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot get user name when logging in.");
            return;
        }

        if (!mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Can only get user name when logged in.");
            return;
        }

        //......................................
        HermodrHeader encoded = GetHeader(MessageType.CHECK_SESSION);

        //......................................
        byte[] payload = encoded.AppendMessage(nameRequestMessage);

        //......................................
        QuanolixCloud.Post(payload, (string reply) => {

            ///////////////////////

            if (QuanolixCloud.IsOkMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, null);
                return;
            }

            ///////////////////////

            if (QuanolixCloud.IsErrorMessage(reply))
            {
                QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Error: " + QuanolixCloud.GetErrorMessageContent(reply));
                return;
            }

            ///////////////////////
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.ERROR, "Invalid response from server.");
            return;

        }, (GCRetCode code, string message) => {
            QuanolixCloud.ReturnEvent(eventCB, code, message);
            return;
        });
    }

    ///////////////////////////////////////////////////////////////////////////

    public void LogOut(EventCallback eventCB = null)
    {
        // Log-out is only local: no request is sent to the server.
        if (mLoggingIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.CONFLICT, "Cannot log out user whilst still logging in.");
            return;
        }

        if (!mLoggedIn)
        {
            QuanolixCloud.ReturnEvent(eventCB, GCRetCode.PRECONDITION_FAILED, "Not logged in.");
            return;
        }

        /////
        mLoggedIn = false;
        // _userID is reset, so later headers carry 0. _session, _userRef and mUserData keep their
        // values.
        QuanolixCloud._userID = 0;

        ///////////////////////
        QuanolixCloud.ReturnEvent(eventCB, GCRetCode.OK, "Ok");
        return;
    }

    ///////////////////////////////////////////////////////////////////////////

    public bool LoggingIn()
    {
        // True only while an authentication request is waiting for its reply.
        return mLoggingIn;
    }

    ///////////////////////////////////////////////////////////////////////////

    public bool IsLoggedIn()
    {
        return mLoggedIn;
    }

    ///////////////////////////////////////////////////////////////////////////

    private HermodrHeader GetHeader(MessageType msg)
    {
        // Every request uses the same header except for the message type. The last argument is the
        // current QuanolixCloud._userID, which LogOut and a successful Remove reset to 0.
        return new HermodrHeader((UInt16)0,
            (UInt16)HermodrPayloadType.STANDARD,
            (UInt16)HermodrTransportType.HTTP_LONG_POLL,
            QuanolixCloudID.AppRef,
            (UInt16)msg,
            (UInt16)0,
            QuanolixCloud._userID);
    }
}
}
