/*
 * Defines the callback signatures and the two enums that the user and cloud code share: the kinds
 * of account a player logs in with, and the result codes passed to event callbacks. Several enum
 * members are aliases that share a value with a primary member, so different names compare equal.
 */
namespace DalviVex
{
/// <summary>
/// Carries a key and a result string. In UserModule.GetUserName the key is the user ID in decimal
/// text and the result is the content of the server's OK reply.
/// </summary>
public delegate void DataCallback(string key, string result);

/// <summary>
/// Reports how an operation ended. The message can be null, as in the OK events from GetUserName,
/// KeepAlive and CheckSession.
/// </summary>
public delegate void EventCallback(GCRetCode code, string message);

///////////////////////////////////////////////////////////////////////////////

public enum GCLogInType : int
{
    /// <summary>
    /// The values are spaced 1000 apart. UserModule.BuildMessage turns each one into a two-letter
    /// type tag: FB, GC, EM, GP or OT.
    /// </summary>
    FACEBOOK_USER = 1000,
    GAME_CENTER_USER = 2000,
    EMAIL_USER = 3000,
    GOOGLE_PLUS_USER = 4000,
    OTHER_ACCOUNT_USER = 5000,

    // Names the game uses for the same log-in types.
    GCLogInType_Email = EMAIL_USER,
    FACEBOOK = FACEBOOK_USER,
    APPLE = GAME_CENTER_USER,
    GOOGLE = GOOGLE_PLUS_USER,
    DEVICEID = OTHER_ACCOUNT_USER,
    /// <summary>
    /// DEVICEID and NEW both equal OTHER_ACCOUNT_USER, so they cannot be told apart at run time and
    /// go through the same switch case.
    /// </summary>
    NEW = OTHER_ACCOUNT_USER,
}

///////////////////////////////////////////////////////////////////////////////

public enum GCRetCode : int
{
    /// <summary>
    /// Several negative codes are HTTP status numbers with the sign flipped, for example NOT_FOUND
    /// is -404. NO_DATA uses +404, so the sign is what separates the two.
    /// </summary>
    OK = 0,
    INITIALISED = 100,
    DUPLICATE_REQUEST = 111,
    NO_DATA = 404,
    ERROR = -100,
    UNINITIALISED = -101,
    APP_VERSION_INVALID = -102,
    NOT_AUTHORISED = -403,
    NOT_FOUND = -404,
    CONFLICT = -409,
    PRECONDITION_FAILED = -412,
    I_AM_A_TEAPOT = -418,
    ENHANCE_YOUR_CALM = -420,
    TOKEN_EXPIRED = -498,
    TOKEN_INVALID = -499,
    SERVER_UNAVAILABLE = -503,
    NO_INTERNET = -555,
    INVALID_REQUEST = -400,
    TIMEOUT = -408,

    // Names the game uses for the same codes.
    Ok = OK,
    /// <summary>
    /// An alias has the same value as its primary member, so ToString on such a value may print any
    /// of the names that share it. Compare codes by value, not by name.
    /// </summary>
    GC_OK = OK,
    GCRetCode_Success = OK,
    Success = OK,
    SUCCESS = OK,
    ERCODE_OK = OK,
    FINISHED = OK,
    FATAL = ERROR,
    GC_UNKOWN_ERROR = ERROR,
    GC_UNINITIALISED_ERROR = UNINITIALISED,
    NETWORK_CLIENTVERSION_INVALID = APP_VERSION_INVALID,
    GC_AUTHENTICATION_ERROR = NOT_AUTHORISED,
    GC_HTTP_STATUS_NOT_FOUND = NOT_FOUND,
    NoPlayerWithThatNickname = NOT_FOUND,
    GC_PENDING = DUPLICATE_REQUEST,
    AsyncRequestInProgress = DUPLICATE_REQUEST,
    SESSION_EXPIRED = TOKEN_EXPIRED,
    SESSION_INVALID = TOKEN_INVALID,
    GC_SERVER_ERROR = SERVER_UNAVAILABLE,
    NoInternetConnection = NO_INTERNET,
    ERCODE_NO_NETWORK_CONNECTION = NO_INTERNET,
    InvalidParameter = INVALID_REQUEST,
    GCRetCode_Invalid_Request = INVALID_REQUEST,
    ERCODE_INCORRECT_CLOUD_REQUEST_DATA = INVALID_REQUEST,
    GCRetCode_Timeout = TIMEOUT,
    GC_TIMEOUT_ERROR = TIMEOUT,
}
}
