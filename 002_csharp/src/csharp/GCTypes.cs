namespace DalviVex
{
public delegate void DataCallback(string key, string result);

public delegate void EventCallback(GCRetCode code, string message);

///////////////////////////////////////////////////////////////////////////////

public enum GCLogInType : int
{
    FACEBOOK_USER = 1000,
    GAME_CENTER_USER = 2000,
    EMAIL_USER = 3000,
    GOOGLE_PLUS_USER = 4000,
    OTHER_ACCOUNT_USER = 5000,
}

///////////////////////////////////////////////////////////////////////////////

public enum GCRetCode : int
{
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
}
}
