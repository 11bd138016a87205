/*
 * Friend list of social profiles. Json.NET reads and writes the private list under the "data" key,
 * and the public Friends property is ignored so the list is not serialized twice. Lists can be
 * extended one friend at a time or merged whole, and ToString gives one line per friend.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace Our
{
	public class SocialFriendsList
	{
		private const string TAG = "SocialFriendList: ";

		[JsonProperty("data")]
		private List<SocialProfile> _Friends = new List<SocialProfile>();
		[JsonIgnore]
		public List<SocialProfile> Friends
		{ get { return _Friends; } }

		public void AddFriend(SocialProfile friend)
		{
			_Friends.Add(friend);
		}

		/// <summary>
		/// Creates the list again if deserialization left it null. Duplicates are kept, and
		/// newFriends must not be null.
		/// </summary>
		public void JoinAnotherFriendsList(SocialFriendsList newFriends)
		{
			if (_Friends == null)
			{
				_Friends = new List<SocialProfile>();
			}

			_Friends.AddRange(newFriends.Friends);
		}

		public override string ToString()
		{
			// An empty list prints a fixed message instead of an empty string.
			if (Friends.Count == 0)
			{
				return "empty friends list";
			}

			StringBuilder sb = new StringBuilder();

			foreach (SocialProfile p in Friends)
			{
				sb.AppendFormat("friend {0}", p.ToString());
				sb.AppendLine();
			}

			return sb.ToString();
		}
	}
}
