/*
 * Declares a leaderboard batch request class that holds only a log tag.
 */
using UnityEngine;
using DalviVex;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Our
{
	public class CloudLeaderboardBatchRequest
	{
		private const string TAG = "CloudLeaderboardBatchRequest: ";
	}
}
