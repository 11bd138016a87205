/*
 * Holds the entries of one leaderboard and refreshes them by sending a cloud game message. The
 * response callback replaces the entry list parsed from JSON, then reports the return code to the
 * caller's callback. A failed refresh only logs a warning and keeps the previous entries.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
    public class Leaderboard
    {
        public delegate void RefreshResponseDelgate(DalviVex.GCRetCode code);

        private const string TAG = "Leaderboard: ";

        private GameLeaderboards.Board _Board;
        private List<LeaderboardEntry> _Entries = new List<LeaderboardEntry>();

        public Leaderboard(GameLeaderboards.Board board)
        {
            _Board = board;
        }

        public List<LeaderboardEntry> Entries
        {
            // Returns the live list; a successful refresh swaps in a new list object, so a
            // reference held from before doesn't see the new entries.
            get { return _Entries; }
        }

        public void Refresh(RefreshResponseDelgate callback)
        {
            CloudGameMessage message = new CloudGameMessage(GetRefreshMessageType(), delegate(CloudGameMessage.Type type, DalviVex.GCRetCode code, object data)
            {
                if (code == DalviVex.GCRetCode.Ok && data != null)
                {
                    // The response data must be a JSON string. A JSON null gives an empty list
                    // rather than a null one.
                    _Entries = JsonConvert.DeserializeObject<List<LeaderboardEntry>>((string)data) ?? new List<LeaderboardEntry>();
                }
                else
                {
                    Debug.LogWarning(TAG + _Board + " refresh failed: " + code);
                }

                if (callback != null)
                {
                    // The callback runs on both success and failure, so callers should check the
                    // code.
                    callback(code);
                }
            });

            message.Send();
        }

        private CloudGameMessage.Type GetRefreshMessageType()
        {
            // Every board maps to the global victory points refresh through the default branch.
            switch (_Board)
            {
                default:
                    return CloudGameMessage.Type.RefreshLBGlobalVictoryPoints;
            }
        }
    }
}
