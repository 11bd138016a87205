/*
 * Lazily creates one shared instance that owns a Leaderboard for each Board value, keyed by board,
 * and forwards refresh requests and entry lookups to the matching Leaderboard.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    public class GameLeaderboards
    {
        public enum Board
        {
            GlobalVictoryPoints = 0
        }

        private const string TAG = "GameLeaderboards: ";

        private static GameLeaderboards _Instance;

        private Dictionary<Board, Leaderboard> _Leaderboards = new Dictionary<Board, Leaderboard>();

        private GameLeaderboards()
        {
            // Casts each index 0..n-1 to Board, so Board values must stay contiguous from zero; a
            // key missing here makes the dictionary indexers in RefreshLeaderboard and GetEntries
            // throw.
            int numBoards = System.Enum.GetNames(typeof(Board)).Length;
            for (int i = 0; i < numBoards; ++i)
            {
                _Leaderboards.Add((Board)i, new Leaderboard((Board)i));
            }
        }

        public static GameLeaderboards Get()
        {
            if (_Instance == null)
            {
                _Instance = new GameLeaderboards();
            }

            return _Instance;
        }

        public void RefreshLeaderboard(Board board, Leaderboard.RefreshResponseDelgate callback)
        {
            _Leaderboards[board].Refresh(callback);
        }

        public List<LeaderboardEntry> GetEntries(Board board)
        {
            return _Leaderboards[board].Entries;
        }
    }
}
