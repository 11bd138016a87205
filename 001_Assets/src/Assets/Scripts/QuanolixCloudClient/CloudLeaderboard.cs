/*
 * Declares an empty leaderboard class with no members.
 */
using UnityEngine;
using DalviVex;
using Newtonsoft.Json.Linq;

namespace Our
{
	public class CloudLeaderboard
	{
	}
}
