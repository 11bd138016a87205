/*
 * Declares three public callback delegate types and an internal static table of 16-bit message
 * type codes. The high byte groups the codes: 0x00 holds InitialiseGame, 0x01 generic data access,
 * 0x02 accounts and sessions, 0x03 game and user data, queries, leaderboards and receipts, and
 * 0x04 app code and user administration, with GameMessage alone at 0xFFFF. Every value in the
 * table is distinct. Because each is const, its value is copied into each use site at compile
 * time, so code using it must be rebuilt after a change.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using SimpleJSON;    // http://wiki.unity3d.com/index.php?title=SimpleJSON
using DalviVex;

namespace DalviVex {
    public delegate void LoggedInCallback(string result);

    /// <summary>
    /// UInt64 makes the value unsigned, so a callback never receives a negative number.
    /// </summary>
    public delegate void PingCallback(UInt64 ms);

    public delegate void TimeCallback(DateTime dt);

    internal static class QuanolixCloudMsgs

    {
        // Message base types
        public const UInt16 InitialiseGame = 0x0001;
        /// <summary>
        /// Reads use 0x010x (get, scan) and writes use 0x011x (set, delete), so bit 0x0010 of the
        /// low byte separates the two.
        /// </summary>
        public const UInt16 GetData = 0x0101;
        public const UInt16 ScanData = 0x0102;
        public const UInt16 SetData = 0x0111;
        public const UInt16 DelData = 0x0112;
        /// <summary>
        /// Account and session codes run without gaps from 0x0201 to 0x020A, which is 522 decimal.
        /// </summary>
        public const UInt16 NewAccount = 0x0201;
        public const UInt16 SignIn = 0x0202;
        public const UInt16 SignInOrCreate = 0x0203;
        public const UInt16 RemoveAccount = 0x0204;
        public const UInt16 LinkAccount = 0x0205;
        public const UInt16 UnlinkAccount = 0x0206;
        public const UInt16 GetUserName = 0x0207;
        public const UInt16 SetUserName = 0x0208;
        public const UInt16 KeepAlive = 0x0209;
        public const UInt16 SessionCheck = 0x020A;
        /// <summary>
        /// The 0x021x codes are kept apart from the 0x020x account codes above.
        /// </summary>
        public const UInt16 TotalUsers = 0x0211;
        public const UInt16 GetUserRange = 0x0212;
        public const UInt16 TotalSessions = 0x0213;
        public const UInt16 GetUserDataList = 0x0214;
        /// <summary>
        /// Game data sits at 0x030x and 0x032x and user data at 0x031x and 0x033x, so the second
        /// hex digit separates them.
        /// </summary>
        public const UInt16 GetGameData = 0x0301;
        public const UInt16 GetTime = 0x0302;
        public const UInt16 GetPingTime = 0x0303;
        public const UInt16 ScanGameData = 0x0304;
        public const UInt16 GetUserData = 0x0311;
        public const UInt16 SetGameData = 0x0321;
        public const UInt16 DelGameData = 0x0322;
        public const UInt16 SetUserData = 0x0331;
        public const UInt16 DelUserData = 0x0332;
        public const UInt16 UserQuery = 0x0351;
        public const UInt16 UserCount = 0x0352;
        public const UInt16 UserStats = 0x0353;
        public const UInt16 GameQuery = 0x0354;
        public const UInt16 GameCount = 0x0355;
        public const UInt16 GameStats = 0x0356;
        public const UInt16 AddGameQuery = 0x0357;
        public const UInt16 AddGameCount = 0x0358;
        public const UInt16 AddGameStats = 0x0359;
        /// <summary>
        /// 0x0359 is followed by 0x0360, so 0x035A through 0x035F are unassigned.
        /// </summary>
        public const UInt16 DelGameQuery = 0x0360;
        public const UInt16 GameQueryListing = 0x0361;
        public const UInt16 CheckSession = 0x0365;
        public const UInt16 CheckSessions = 0x0366;
        public const UInt16 AddUserQuery = 0x0380;
        public const UInt16 AddUserCount = 0x0381;
        public const UInt16 AddUserStats = 0x0382;
        public const UInt16 DelUserQuery = 0x0383;
        public const UInt16 UserQueryListing = 0x0384;
        /// <summary>
        /// 0x03E8 is 1000 decimal, so the leaderboard codes run from 1000 up to GetBoardExists at
        /// 0x03F0, which is 1008.
        /// </summary>
        public const UInt16 CreateLeaderboard = 0x03E8;
        public const UInt16 PostScore = 0x03E9;
        public const UInt16 QueryRange = 0x03EA;
        public const UInt16 GetRank = 0x03EB;
        public const UInt16 ClearLeaderboard = 0x03EC;
        public const UInt16 GetNumScores = 0x03ED;
        public const UInt16 GetLeaderboardList = 0x03EE;
        public const UInt16 DeleteLeaderboard = 0x03EF;
        public const UInt16 GetBoardExists = 0x03F0;
        /// <summary>
        /// 0x03F8 is 1016 decimal, which leaves 1009 through 1015 unassigned.
        /// </summary>
        public const UInt16 Validate_AppleReceipt = 0x03F8;
        public const UInt16 Validate_GoogleReceipt = 0x03F9;
        /// <summary>
        /// App setup and code-file codes use 0x040x to 0x045x, below the 0x046x and higher
        /// user-administration codes.
        /// </summary>
        public const UInt16 GetAppInitData = 0x0401;
        public const UInt16 SetAppInitData = 0x0402;
        public const UInt16 CodeListing = 0x0411;
        public const UInt16 GetCodeFile = 0x0421;
        public const UInt16 SetCodeFile = 0x0422;
        public const UInt16 DelCodeFile = 0x0423;
        public const UInt16 CompileApp = 0x0431;
        public const UInt16 GetAppSummary = 0x0441;
        public const UInt16 GetAppRunStatus = 0x0442;
        public const UInt16 GetServerLog = 0x0443;
        public const UInt16 StartApplication = 0x0451;
        public const UInt16 StopApplication = 0x0452;

        public const UInt16 UserAdmin_GetData = 0x0461;
        public const UInt16 UserAdmin_SetData = 0x0462;
        public const UInt16 UserAdmin_DeleteData = 0x0463;
        public const UInt16 UserAdmin_DeleteUser = 0x0471;
        public const UInt16 UserAdmin_InvalidRecords = 0x0481;
        public const UInt16 UserAdmin_CustomScan = 0x0491;
        public const UInt16 UserAdmin_AddView = 0x0492;
        public const UInt16 UserAdmin_RemoveView = 0x0493;
        /// <summary>
        /// 0x0494 is skipped between RemoveView and SetRecord.
        /// </summary>
        public const UInt16 UserAdmin_SetRecord = 0x0495;
        public const UInt16 UserAdmin_DeleteRecord = 0x0496;
        public const UInt16 UserAdmin_GetRecord = 0x0497;

        /// <summary>
        /// 0xFFFF equals UInt16.MaxValue (65535), the largest value a UInt16 can hold and far above
        /// every other code.
        /// </summary>
        public const UInt16 GameMessage = 0xFFFF;
    }
}
