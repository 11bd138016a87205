/*
 * Each member reuses a QuanolixCloudMsgs constant, which must be a compile-time value that fits a
 * UInt16; casting a member to UInt16 gives the header's message-type id.
 */
using System;

namespace DalviVex
{
// The account messages UserModule sends, under the ids of QuanolixCloudMsgs.
public enum MessageType : UInt16
{
    CREATE_USER = QuanolixCloudMsgs.NewAccount,
    AUTHENTICATE_USER = QuanolixCloudMsgs.SignIn,
    CREATE_AND_AUTHENTICATE_USER = QuanolixCloudMsgs.SignInOrCreate,
    REMOVE_USER = QuanolixCloudMsgs.RemoveAccount,
    LINK_ACCOUNT = QuanolixCloudMsgs.LinkAccount,
    UNLINK_ACCOUNT = QuanolixCloudMsgs.UnlinkAccount,
    GET_USER_NAME = QuanolixCloudMsgs.GetUserName,
    SET_USER_NAME = QuanolixCloudMsgs.SetUserName,
    KEEP_ALIVE = QuanolixCloudMsgs.KeepAlive,
    CHECK_SESSION = QuanolixCloudMsgs.SessionCheck,
}
}
