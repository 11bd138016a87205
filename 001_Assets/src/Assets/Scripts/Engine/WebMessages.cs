/*
 * Downloads two XML message lists, general and critical, from a configurable web location and
 * parses them into Message objects. Player prefs record, per message, whether it is still new.
 * Awake makes the first instance the singleton and starts both downloads as coroutines. Each
 * finished download is cached by id and passed to its init handler, which parses it, restores each
 * message's new flag and then notifies subscribers. Subscribers added after a list has loaded are
 * called at once, and the raw downloaded text stays available through GetString.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using Quanolix.Utility;
using System;

namespace Our
{
	public class WebMessages : MonoBehaviour
	{
		private const string TAG = "WebMessages: ";

		// Setting with the address the message lists are fetched from (this machine unless set otherwise).
		public const string QuanolixURLSetting = "QUANOLIX_WEB_MESSAGES_URL";
		/// <summary>
		/// The environment variable wins when it is set; otherwise a fixed local address is used.
		/// The list file name is appended directly, so the value must end with a slash.
		/// </summary>
		public static string QuanolixURL { get { return Environment.GetEnvironmentVariable(QuanolixURLSetting) ?? "http://127.0.0.1:8750/TakeCover/GameData/"; } }

		public const string ListOfGeneralMessagesID = "GeneralMessages.xml";
		public const string ListOfCriticalMessagesID = "CriticalMessages.xml";

		private OnInitDelegate _OnInitGeneral = null;
		private OnInitDelegate _OnInitCritical = null;

		#region Classes

		public class Message
		{
			public Message( string ID )
			{
				_ID = ID;
			}

			/// <summary>
			/// XmlSerializer needs this public parameterless constructor to create messages while
			/// deserializing.
			/// </summary>
			public Message()
			{
			}
			
			public string _ID = string.Empty;
			public string _Message = string.Empty;
			public bool _IsRecurrent = false;
			public System.DateTime _Time;
			
			/// <summary>
			/// Private, so XmlSerializer never reads or writes it; every freshly parsed message
			/// starts as new until the init handler sets it from prefs.
			/// </summary>
			private bool _IsNew = true;
			
			public bool IsNew
			{
				get {
					return _IsNew;
				}
			}
			
			public void SetIsNew(bool isNew)
			{
				// Stored under TAG plus the id so the flag survives restarts. Writing it also
				// fires the status-change callback, which happens during the initial load too.
				PlayerPrefs.SetInt(TAG+_ID, isNew ? 1 : 0);
				
				_IsNew = isNew;
				
				if( WebMessages.Get()._OnMessageNewStatusChanged != null )
					WebMessages.Get()._OnMessageNewStatusChanged();
			}
		}

		[XmlRoot("WebMessages")]
		public class WebMessageData
		{
			[XmlArray("StringMessages"),]
			public Message[] _StringMessages = null;
			
			public static WebMessageData Load(string xml)
			{
				WebMessageData xmlLoadedData = null;
				
				try
				{
					XmlSerializer Serializer = new XmlSerializer(typeof(WebMessageData));
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTD processing is refused and no resolver is set, so input with a DTD
					// throws. The exception is logged below and Load returns null.
					settings.ProhibitDtd = true;
					settings.XmlResolver = null;
					using( XmlReader reader = XmlReader.Create( new StringReader(xml), settings ) )
						xmlLoadedData = Serializer.Deserialize(reader) as WebMessageData;
				}
				catch( System.Exception ex )
				{
					Debug.LogException(ex);
				}
				
				return xmlLoadedData;
			}
		}

		#endregion

		public delegate void OnInitDelegate( Message[] messages );
		public delegate void OnLoadFinishedDelegate( string id, WWW web );
		public System.Action _OnMessageNewStatusChanged = null ;
		
		protected static WebMessages _Instance = null;
		
		private WebMessageData _WebGeneralMessageData = null;
		private WebMessageData _WebCriticalMessageData = null;
		private Dictionary<string, WWW> _WebCache = new Dictionary<string, WWW>();

		private void Awake ()
		{
			if( _Instance != null )
			{
				Debug.Log("Object alredy exists in scene. Destroying duplicate.");
				DestroyImmediate(gameObject);
				return;
			}
			
			_Instance = this;
			
			// The two downloads run side by side, so their handlers can finish in either order. A
			// failed download never calls its handler.
			LoadID( ListOfGeneralMessagesID, OnInitGeneral );
			LoadID( ListOfCriticalMessagesID, OnInitCritical );
		}

		void OnDestroy()
		{
			_OnInitGeneral = null;
			_OnInitCritical = null;
			_OnMessageNewStatusChanged = null;
		}

		public static WebMessages Get ()
		{
			return _Instance;
		}

		private void OnInitGeneral( string id, WWW web )
		{
			_WebGeneralMessageData = WebMessageData.Load( web.text );
			if( _WebGeneralMessageData == null )
				return;

			foreach( var message in _WebGeneralMessageData._StringMessages )
			{
				if( message == null || string.IsNullOrEmpty(message._ID) || string.IsNullOrEmpty( message._Message ) ) // ignore empty messages
					continue;
				
				// Recurrent messages are always new. Other messages are new unless a 0 was stored
				// for their id, because the default for an unseen id is 1.
				message.SetIsNew( message._IsRecurrent || PlayerPrefs.GetInt(TAG+message._ID, 1) != 0);
			}

			Log.PrintAndLog("General WebMessages initialised.", "Application" );
			
			// Reached only after a successful parse; a null result returns early and leaves
			// subscribers uncalled.
			if( _OnInitGeneral != null )
				_OnInitGeneral(_WebGeneralMessageData._StringMessages);
		}
		
		private void OnInitCritical( string id, WWW web )
		{
			_WebCriticalMessageData = WebMessageData.Load( web.text );
			if( _WebCriticalMessageData == null )
				return;

			foreach( var message in _WebCriticalMessageData._StringMessages )
			{
				if( message == null || string.IsNullOrEmpty(message._ID) || string.IsNullOrEmpty( message._Message ) ) // ignore empty messages
					continue;
			
				message.SetIsNew( message._IsRecurrent || PlayerPrefs.GetInt(TAG+message._ID, 1) != 0);
			}
			
			Log.PrintAndLog("Critical WebMessages initialised.", "Application" );
			
			if( _OnInitCritical != null )
				_OnInitCritical(_WebCriticalMessageData._StringMessages);
		}

		public void SetOnInitGeneralDelegate( OnInitDelegate del )
		{
			_OnInitGeneral += del;
			
			// A late subscriber gets the already-loaded list immediately, so it sees the messages
			// whether it subscribed before or after the download finished.
			if( _WebGeneralMessageData != null )
				del(_WebGeneralMessageData._StringMessages);
		}
		
		public void SetOnInitCriticalDelegate( OnInitDelegate del )
		{
			_OnInitCritical += del;
			
			if( _WebCriticalMessageData != null )
				del(_WebCriticalMessageData._StringMessages);
		}
		
		public void RemoveOnInitGeneralDelegate( OnInitDelegate del )
		{
			_OnInitGeneral -= del;
		}
		
		public void RemoveOnInitCriticalDelegate( OnInitDelegate del )
		{
			_OnInitCritical -= del;
		}

		public List<Message> GetAllGeneralMessages()
		{
			if( _WebGeneralMessageData == null )
				return new List<Message>();
			
			// Returns a copy of the whole array, including entries the init handler skipped as
			// null or empty. The list is empty while the download is pending or after it failed.
			return new List<Message>( _WebGeneralMessageData._StringMessages );
		}
		
		public List<Message> GetAllCriticalMessages()
		{
			if( _WebCriticalMessageData == null )
				return new List<Message>();
			
			return new List<Message>( _WebCriticalMessageData._StringMessages );
		}
		
		public void LoadID( string id, OnLoadFinishedDelegate onLoadFinished )
		{
			StartCoroutine(LoadID_(id, onLoadFinished));
		}

		IEnumerator LoadID_( string id, OnLoadFinishedDelegate onLoadFinished )
		{
			WWW newWeb = new WWW( QuanolixURL + id );
			yield return newWeb;

			if( !string.IsNullOrEmpty(newWeb.error) )
			{
				Log.PrintAndLogError( newWeb.error, "Web"  );
				yield break;
			}

			// Dictionary.Add throws if the key exists, so loading the same id a second time throws
			// before the callback runs.
			_WebCache.Add( id, newWeb );

			if( onLoadFinished != null )
				onLoadFinished(id, newWeb);
		}
		
		public string GetString( string id )
		{
			// Only successful downloads are cached, so a pending or failed id yields an empty
			// string.
			if( _WebCache != null && _WebCache.ContainsKey(id) )
			{
				return _WebCache[id].text;
			}
			
			return string.Empty;
		}

		private void GenerateXML()
		{
			// Writes three sample messages, the last one recurrent, to CriticalMessages.xml in the
			// project's Resources folder, replacing any existing file.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(WebMessageData));
			
			using (Stream writer = new FileStream (Application.dataPath + @"/Resources/" + "CriticalMessages.xml", FileMode.Create)) 
			{
				WebMessageData data = new WebMessageData ();
				data._StringMessages = new Message[3];
				
				data._StringMessages [0] = new Message ("0 first");
				data._StringMessages [1] = new Message ("1 second");
				data._StringMessages [2] = new Message ("2 third");
				data._StringMessages [2]._IsRecurrent = true;
				
				xmlSerializer.Serialize (writer, data);
			}
		}
	}
}
