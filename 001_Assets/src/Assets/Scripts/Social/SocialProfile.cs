/*
 * Holds a player's identity on a social service, built either from a platform IUserProfile or from
 * plain strings. Only id, name and service are written to JSON under those keys, so the picture is
 * set only by the IUserProfile constructor and is null after deserialization.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Newtonsoft.Json;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class SocialProfile
	{
		private const string TAG = "SocialProfile: ";

		[JsonProperty("id")]
		private string _ID;
		[JsonProperty("name")]
		private string _Name;
		[JsonProperty("service")]
		private SocialServiceType _Service;

		private Texture2D _Picture;

		/// <summary>
		/// Parameterless constructor that Newtonsoft can use when deserializing.
		/// </summary>
		public SocialProfile()
		{
		}

		public SocialProfile(IUserProfile profile, SocialServiceType service)
		{
			_ID = profile.id;
			_Name = profile.userName;
			_Picture = profile.image;
			_Service = service;
		}

		public SocialProfile(string id, string name, SocialServiceType service)
		{
			_ID = id;
			_Name = name;
			_Service = service;
		}

		public string ID { get { return _ID; } }

		public string Name { get { return _Name; } }

		public Texture2D Picture { get { return _Picture; } }

		public SocialServiceType Service { get { return _Service; } }

		public override string ToString()
		{
			return string.Format("{0} ({1}, {2})", _Name, _ID, _Service);
		}
	}
}
