// Stand-in for the game's cloud server: answers the cloud client's Hermodr-framed HTTP posts on 127.0.0.1 from what earlier messages stored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace CloudServer
{
    public class Server : IDisposable
    {
        // The client's setting, host:port; the server takes its port.
        public const string AddressSetting = "QUANOLIX_CLOUD_SERVER";
        public const int DefaultPort = 8750;
        private const int HeaderSize = 18;

        private class User
        {
            public uint Uid;
            public string Name = string.Empty;
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public JsonObject Save;
            public List<JsonObject> DefenseHistory = new List<JsonObject>();
            public int VictoryPoints;
            public uint Opponent;
            public DateTime BattleStart;
        }

        private class Session
        {
            public uint Uid;
            public DateTime LastSeen;
        }

        private readonly HttpListener _Listener = new HttpListener();
        private readonly Dictionary<string, uint> _Accounts = new Dictionary<string, uint>();
        private readonly Dictionary<uint, User> _Users = new Dictionary<uint, User>();
        private readonly Dictionary<long, Session> _Sessions = new Dictionary<long, Session>();
        private readonly Dictionary<string, string> _GameData = new Dictionary<string, string>();
        private readonly HashSet<string> _PaidPurchases = new HashSet<string>();
        private readonly Random _Random = new Random();
        private uint _NextUid = 1000;
        private int _NextHistoryId = 1;

        public int Port { get; private set; }
        public string Address { get { return "127.0.0.1:" + Port; } }

        /// <summary>A session left unused this long expires.</summary>
        public TimeSpan SessionLifetime { get; set; } = TimeSpan.FromMinutes(30);

        /// <summary>How long a battle may run: the client's PlayerDataHandler._DefenseBattleTimeSeconds (180), which it never sends.</summary>
        public TimeSpan BattleTimeLimit { get; set; } = TimeSpan.FromSeconds(180);

        /// <summary>Port 0 takes a free one.</summary>
        public Server(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static int PortFromSetting()
        {
            string address = Environment.GetEnvironmentVariable(AddressSetting);
            return address == null ? DefaultPort : int.Parse(address.Substring(address.LastIndexOf(':') + 1));
        }

        public void Start()
        {
            _Listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            _Listener.Close();
        }

        /// <summary>Receipt checks answer not valid unless the purchase was marked paid here.</summary>
        public void MarkPurchasePaid(string purchaseId)
        {
            lock (_Users) _PaidPurchases.Add(purchaseId);
        }

        private void Listen()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => AnswerOrDrop(context));
            }
        }

        // A client that hangs up (a timeout, a shutdown) leaves nothing to answer.
        private void AnswerOrDrop(HttpListenerContext context)
        {
            try
            {
                Answer(context);
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                context.Response.Abort();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            MemoryStream body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            byte[] bytes = body.ToArray();

            int status = 200;
            string reply;
            if (bytes.Length < HeaderSize)
            {
                status = 400;
                reply = "No message header.";
            }
            else
            {
                BinaryReader header = new BinaryReader(new MemoryStream(bytes, 0, HeaderSize));
                header.ReadBytes(10);   // sequence, payload and transport types, app reference
                ushort msg = header.ReadUInt16();
                header.ReadUInt16();    // flags
                uint uid = header.ReadUInt32();
                string text = Encoding.UTF8.GetString(bytes, HeaderSize, bytes.Length - HeaderSize);
                try
                {
                    lock (_Users)
                    {
                        reply = Handle(msg, uid, JsonNode.Parse(text) as JsonObject ?? new JsonObject(), ref status);
                    }
                }
                catch (Exception e)
                {
                    status = 400;
                    reply = e.Message;
                }
            }

            byte[] data = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private static string Ok(JsonNode content) { return "OK:" + (content == null ? "null" : content.ToJsonString()); }
        private static string Ok(string content) { return "OK:" + content; }
        private static string Error(string message) { return "ERR:" + message; }

        private static string AccountKey(JsonObject body)
        {
            string type = (string)body["type"];
            return type == "EM" ? "EM:" + (string)body["email"] : type + ":" + (string)body["userId"];
        }

        private string Handle(ushort msg, uint headerUid, JsonObject body, ref int status)
        {
            switch (msg)
            {
                case 0x0001: // InitialiseGame
                    return Ok(new JsonObject());
                case 0x0201: // NewAccount
                    if (_Accounts.ContainsKey(AccountKey(body)))
                        return Error("User already exists.");
                    return Ok(new JsonObject { ["uid"] = CreateUser(AccountKey(body)).Uid });
                case 0x0202: // SignIn
                    if (!_Accounts.ContainsKey(AccountKey(body)))
                    {
                        status = 404;
                        return "User not found.";
                    }
                    return NewSession(_Accounts[AccountKey(body)]);
                case 0x0203: // SignInOrCreate
                    if (!_Accounts.ContainsKey(AccountKey(body)))
                        CreateUser(AccountKey(body));
                    return NewSession(_Accounts[AccountKey(body)]);
                case 0x0204: // RemoveAccount
                {
                    uint owner;
                    if (!_Accounts.TryGetValue(AccountKey(body), out owner) || owner != headerUid)
                    {
                        status = 403;
                        return "Not authorised.";
                    }
                    foreach (string key in _Accounts.Where(a => a.Value == owner).Select(a => a.Key).ToList())
                        _Accounts.Remove(key);
                    foreach (long sess in _Sessions.Where(s => s.Value.Uid == owner).Select(s => s.Key).ToList())
                        _Sessions.Remove(sess);
                    _Users.Remove(owner);
                    return Ok(new JsonObject());
                }
                case 0x0205: // LinkAccount
                {
                    uint owner;
                    if (!_Users.ContainsKey(headerUid))
                    {
                        status = 403;
                        return "Not authorised.";
                    }
                    if (_Accounts.TryGetValue(AccountKey(body), out owner) && owner != headerUid)
                    {
                        status = 409;
                        return "Account linked to another user.";
                    }
                    _Accounts[AccountKey(body)] = headerUid;
                    return Ok(new JsonObject());
                }
                case 0x0206: // UnlinkAccount
                {
                    uint owner;
                    if (!_Accounts.TryGetValue(AccountKey(body), out owner) || owner != headerUid)
                    {
                        status = 404;
                        return "Account not linked.";
                    }
                    _Accounts.Remove(AccountKey(body));
                    return Ok(new JsonObject());
                }
                case 0x0302: // GetTime
                    return Ok(DateTime.UtcNow.ToString("o"));
                case 0x0303: // GetPingTime: also keeps a given session alive
                    if (body["_sess"] != null)
                        SessionUser(body, false, ref status);
                    return status == 200 ? Ok(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString()) : "Session error.";
            }

            // Everything else needs a live session.
            User user = SessionUser(body, msg == 0x020A, ref status);
            if (user == null)
                return "Session error.";

            switch (msg)
            {
                case 0x0207: // GetUserName
                    return user.Name.Length == 0 ? string.Empty : Ok(user.Name);
                case 0x0208: // SetUserName
                    user.Name = (string)body["u"];
                    return Ok(new JsonObject());
                case 0x0209: // KeepAlive
                case 0x020A: // SessionCheck
                    return Ok(new JsonObject());
                case 0x0301: // GetGameData
                    return Get(_GameData, (string)body["k"]);
                case 0x0311: // GetUserData
                    return Get(user.Data, (string)body["k"]);
                case 0x0321: // SetGameData
                    _GameData[(string)body["k"]] = (string)body["v"];
                    return Ok(new JsonObject());
                case 0x0331: // SetUserData
                    user.Data[(string)body["k"]] = (string)body["v"];
                    return Ok(new JsonObject());
                case 0xFFFF: // GameMessage: one message, or a batch under "msgs" answered in order
                {
                    JsonObject message = (JsonObject)body["m"];
                    JsonArray batch = message["msgs"] as JsonArray;
                    if (batch == null)
                        return Ok(GameMessage(user, message));
                    JsonArray replies = new JsonArray();
                    foreach (JsonNode item in batch)
                        replies.Add(GameMessage(user, (JsonObject)item));
                    return Ok(replies);
                }
            }

            status = 400;
            return "Unknown message " + msg;
        }

        private static string Get(Dictionary<string, string> store, string key)
        {
            string value;
            return store.TryGetValue(key, out value) ? Ok(value) : string.Empty;
        }

        private User CreateUser(string accountKey)
        {
            User user = new User { Uid = _NextUid++ };
            _Users[user.Uid] = user;
            _Accounts[accountKey] = user.Uid;
            return user;
        }

        private string NewSession(uint uid)
        {
            long sess = (long)(_Random.NextDouble() * 9e15) + 1;
            _Sessions[sess] = new Session { Uid = uid, LastSeen = DateTime.UtcNow };
            return Ok(new JsonObject { ["uid"] = uid, ["sess"] = sess });
        }

        // 499: unknown session (TOKEN_INVALID), 498: expired (TOKEN_EXPIRED). A check does not keep it alive.
        private User SessionUser(JsonObject body, bool checkOnly, ref int status)
        {
            Session session;
            JsonValue value = body["_sess"] as JsonValue;
            long sess;
            if (value == null || !value.TryGetValue(out sess) || !_Sessions.TryGetValue(sess, out session) || !_Users.ContainsKey(session.Uid))
            {
                status = 499;
                return null;
            }
            if (DateTime.UtcNow - session.LastSeen > SessionLifetime)
            {
                _Sessions.Remove(sess);
                status = 498;
                return null;
            }
            if (!checkOnly)
                session.LastSeen = DateTime.UtcNow;
            return _Users[session.Uid];
        }

        // The game's messages by their id (CloudGameMessage.Type).
        private JsonNode GameMessage(User user, JsonObject message)
        {
            JsonNode data = message["data"];
            switch ((int)message["mID"])
            {
                case 0: // Test
                    return data == null ? new JsonObject() : data.DeepClone();
                case 1: // GetSaveData
                    return user.Save == null ? new JsonObject { ["_MetaData"] = new JsonObject { ["SaveCounter"] = 0 }, ["_Data"] = new JsonObject() } : user.Save.DeepClone();
                case 2: // SetSaveData: the changed keys, merged into the stored save
                    if (user.Save == null)
                        user.Save = new JsonObject();
                    foreach (KeyValuePair<string, JsonNode> part in (JsonObject)data)
                    {
                        JsonObject stored = user.Save[part.Key] as JsonObject;
                        if (stored != null && part.Value is JsonObject)
                        {
                            foreach (KeyValuePair<string, JsonNode> item in (JsonObject)part.Value)
                                stored[item.Key] = item.Value == null ? null : item.Value.DeepClone();
                        }
                        else
                            user.Save[part.Key] = part.Value == null ? null : part.Value.DeepClone();
                    }
                    return new JsonObject();
                case 3: // Matchmaking: other players with a defense grid
                    return new JsonArray(_Users.Values.Where(u => u != user && GridOf(u) != null).Take(5).Select(Opponent).ToArray());
                case 4: // NewGame
                    user.Save = null;
                    return new JsonObject();
                case 5: // GetPostAuthInfo: refused, for the time it may still take, while another player's battle against this base runs
                {
                    double wait = _Users.Values.Where(u => u.Opponent == user.Uid).Select(u => (u.BattleStart + BattleTimeLimit - DateTime.UtcNow).TotalSeconds).DefaultIfEmpty(0).Max();
                    return new JsonObject
                    {
                        ["gamePermitted"] = wait <= 0,
                        ["dhistory"] = new JsonArray(user.DefenseHistory.Select(h => (JsonNode)h.DeepClone()).ToArray()),
                        ["waitTime"] = (int)Math.Ceiling(Math.Max(0, wait)),
                    };
                }
                case 6: // RefreshLBGlobalVictoryPoints: the leaderboard, as LeaderboardEntry fields
                    return new JsonArray(_Users.Values.OrderByDescending(u => u.VictoryPoints).Take(100)
                        .Select((u, i) => (JsonNode)new JsonObject { ["_UserID"] = u.Uid.ToString(), ["_UserName"] = u.Name, ["_Rank"] = i + 1, ["_Score"] = u.VictoryPoints, ["_IsMe"] = u == user }).ToArray());
                case 7: // ProcessPurchaseApple
                case 8: // ProcessPurchaseGoogle
                {
                    bool paid = data != null && data["_PurchaseID"] != null && _PaidPurchases.Contains((string)data["_PurchaseID"]);
                    return new JsonObject { ["_Valid"] = paid, ["_Msg"] = paid ? string.Empty : "Purchase not paid." };
                }
                case 9: // Ping
                    return new JsonObject();
                case 10: // Battle: {"start": uid} then {"finish": won, "data": ...}
                    return Battle(user, (JsonObject)data);
                case 11: // LinkSaveData: the whole save replaces the stored one
                    user.Save = (JsonObject)data.DeepClone();
                    return new JsonObject();
                case 12: // ClearDefenseHistory: "all" or a list of ids
                    if (data is JsonArray)
                    {
                        HashSet<int> ids = new HashSet<int>(((JsonArray)data).Select(id => (int)id));
                        user.DefenseHistory.RemoveAll(h => ids.Contains((int)h["id"]));
                    }
                    else
                        user.DefenseHistory.Clear();
                    return new JsonObject();
                case 13: // EventBatch
                    return new JsonObject { ["n"] = data is JsonArray ? ((JsonArray)data).Count : 1 };
            }
            return new JsonObject { ["error"] = "Unknown message " + message["mID"] };
        }

        private static JsonNode SaveValue(User user, string key)
        {
            return user.Save != null && user.Save["_Data"] is JsonObject ? user.Save["_Data"][key] : null;
        }

        private static string GridOf(User user)
        {
            JsonNode grid = SaveValue(user, "DEFENSE_GRID_EMPLACEMENTS");
            return grid == null || (string)grid == string.Empty ? null : (string)grid;
        }

        private static int IntOf(User user, string key)
        {
            JsonNode value = SaveValue(user, key);
            return value == null ? 0 : (int)value.GetValue<double>();
        }

        private static JsonNode Opponent(User user)
        {
            return new JsonObject
            {
                ["id"] = user.Uid,
                ["name"] = user.Name,
                ["level"] = IntOf(user, "CommanderLevel"),
                ["score"] = user.VictoryPoints,
                ["coins"] = IntOf(user, "PlayerData/SoftCurrency"),
                ["scrap"] = IntOf(user, "PlayerData/Resources"),
                ["grid"] = GridOf(user),
                ["workshopBuildingLevel"] = IntOf(user, "Workshop/BuildingLevel"),
                ["levels"] = new JsonObject(user.Save["_Data"].AsObject().Where(p => p.Key.StartsWith("Emplacement/") && p.Key.EndsWith("/Level"))
                    .Select(p => KeyValuePair.Create(p.Key, p.Value.DeepClone()))),
            };
        }

        private JsonNode Battle(User user, JsonObject data)
        {
            if (data["start"] != null)
            {
                user.Opponent = (uint)data["start"];
                user.BattleStart = DateTime.UtcNow;
                return new JsonObject();
            }

            // The client's report: its lootable objects (turrets, generators) and how many were destroyed, the gate's damage in
            // percent, the battle's time (not needed). A won battle loots the destroyed share of the defender's coins and scrap,
            // the gate counting as one more object by its damage, out of its whole stock ("max", the result screen's looted
            // percent); three stars when the gate fell (the client's "vault looted"), two when half or more was destroyed, else one.
            bool won = (bool)data["finish"];
            JsonNode report = data["data"];
            double gate = Reported(report, "gatedmg") / 100;
            double share = Math.Clamp((Reported(report, "dstrcount") + gate) / (Reported(report, "objcount") + 1), 0, 1);
            User defender;
            _Users.TryGetValue(user.Opponent, out defender);
            user.Opponent = 0;
            int stockCoins = defender != null ? IntOf(defender, "PlayerData/SoftCurrency") : 0;
            int stockScrap = defender != null ? IntOf(defender, "PlayerData/Resources") : 0;
            int coins = won ? (int)(stockCoins * share) : 0;
            int scrap = won ? (int)(stockScrap * share) : 0;
            int points = won ? 2 : 0;
            user.VictoryPoints += points;
            if (defender != null)
            {
                defender.VictoryPoints = Math.Max(0, defender.VictoryPoints - points);
                defender.DefenseHistory.Add(new JsonObject
                {
                    ["id"] = _NextHistoryId++, ["a"] = user.Uid, ["name"] = user.Name, ["v"] = !won,
                    ["vp"] = points, ["lc"] = coins, ["ls"] = scrap, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                });
            }
            return new JsonObject
            {
                ["stars"] = !won ? 0 : gate >= 1 ? 3 : share >= 0.5 ? 2 : 1, ["coins"] = coins, ["scrap"] = scrap, ["vpoints"] = points,
                ["max"] = stockCoins + stockScrap,
            };
        }

        private static double Reported(JsonNode report, string key)
        {
            return report is JsonObject && report[key] != null ? report[key].GetValue<double>() : 0;
        }
    }
}
