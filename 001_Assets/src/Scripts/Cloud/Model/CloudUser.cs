/*
 * Holds the identity of a signed-in cloud user and builds it from the authentication reply, whose
 * uid and sess values become the user and session IDs.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
	public class CloudUser
	{
		private const string TAG = "CloudUser: ";
		private string _UserID = string.Empty;
		private string _SessionID = string.Empty;
		/// <summary>
		/// No member of this class assigns it, so AccessToken returns an empty string.
		/// </summary>
		private string _AccessToken = string.Empty;
		private DalviVex.GCLogInType _LogInType;

		// Private constructor is needed for better security during object creation,
		// so no one can create instance of this class with some 'default' constructor.
		private CloudUser()
		{
		}

		public CloudUser(string userID, string sessionID, DalviVex.GCLogInType loginType)
		{
			_UserID = userID;
			_SessionID = sessionID;
			_LogInType = loginType;
		}

		public string UserID 
		{
			get { return _UserID; }
		}

		public string SessionID 
		{
			get { return _SessionID; }
		}

		public string AccessToken
		{
			get { return _AccessToken; }
		}

		public DalviVex.GCLogInType LogInType
		{
			get { return _LogInType; }
		}


		public static CloudUser CreateFromAuthenticationResponse(DalviVex.GCLogInType loginType, string authResponse)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			// The reply is read as flat key:value text. Braces and quotes are stripped, then the
			// text is split on commas and colons, so {"uid":"7","sess":"ab"} gives uid=7 and
			// sess=ab. A value that contains a comma or colon is cut at that character.
			authResponse = authResponse.Replace("{", string.Empty);
			authResponse = authResponse.Replace("}", string.Empty);
			authResponse = authResponse.Replace("\"", string.Empty);

			var fields = authResponse.Split(new [] { ',' });

			foreach (var f in fields)
			{
				var parts = f.Split(new [] { ':' });
				// A repeated key keeps its last value.
				data[parts[0]] = parts[1];
			}

			// Both uid and sess must be present, or the dictionary lookup throws
			// KeyNotFoundException.
			var uid = data["uid"];
			var sess = data["sess"];
			var newUser = new CloudUser(uid, sess, loginType);

			return newUser;
		}

	}
}
