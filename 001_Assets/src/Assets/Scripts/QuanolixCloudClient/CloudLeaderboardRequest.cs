/*
 * Declares a leaderboard request class that holds only a log tag.
 */
using UnityEngine;
using DalviVex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Our
{
	public class CloudLeaderboardRequest
	{
		private const string TAG = "CloudLeaderboardRequest: ";
	}
}
