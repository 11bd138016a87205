using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace Our
{
	/// <summary>
	/// Base class for data handling. Provides access to game meta data handling classes.
	/// </summary>
	public class GameDataBase : ScriptableObject
	{
		private const string TAG = "GameDataBase: ";

		/// <summary>
		/// Pending async load started by PreloadData; cleared once its asset has been taken over as
		/// the instance.
		/// </summary>
		private static ResourceRequest	_DataResourcesRequest	= null;
		private static GameDataBase   	_Instance;

		/// <summary>
		/// The first enabled instance becomes the singleton; later ones do not replace it.
		/// </summary>
		protected virtual void OnEnable()
		{
		    if (_Instance == null)
		        _Instance = this;
		}
		
		/// <summary>
		/// Falls back to a synchronous load when preloading has not yet produced an instance.
		/// </summary>
		public static GameDataBase Get()
		{
		    if (_Instance == null)
		    {
		        _Instance = Resources.Load<GameDataBase>("GameData/game_data");
		        if (_Instance == null)
				{
					Debug.LogError(TAG + "FATAL ERROR: GAME DATA NOT FOUND! File GameData not found in Resources/GameData folder!");
				}
		    }
		    return _Instance;
		}
		
		// Preloads the game data so it is ready when we need it.
		public static float GetPreloadProgress()
		{
			if (_Instance != null)
			{
				return 1.0f;
			}
			if (_DataResourcesRequest == null)
			{
				return 0.0f;
			}
			// The request is treated as finished from 0.9 on. If the asset is not a GameDataBase,
			// the instance stays null, the request is dropped and progress drops back to 0.
			if (_DataResourcesRequest.progress >= 0.9f) // As said in the documentation
			{
				_Instance = _DataResourcesRequest.asset as GameDataBase;
				_DataResourcesRequest = null;
				return 1.0f;
			}
			
			return _DataResourcesRequest.progress;
		}

		public static bool IsPreloadDone()
		{
			if (GetPreloadProgress() == 1.0f)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false when data is already loaded. Calling it again before completion replaces
		/// the pending request.
		/// </summary>
		public static bool PreloadData()
		{
			if (_Instance == null)
			{
				_DataResourcesRequest = Resources.LoadAsync<GameDataBase>("GameData/game_data");

				if (_DataResourcesRequest != null)
				{
					_DataResourcesRequest.priority = 10; // This may be not needed but just in case I put some realy big priority there
					return true;
				}
			}
			return false;
		}

		public virtual void OnAppAwake()
		{
		}
		
		protected virtual void OnDestroy()
		{
			Debug.Log( TAG + "Game data object is being destroyed!" );
		}
		
		// Automatically create a list of all properties in the class of the given handler type.
		protected List<T> GetFields<T>() where T : GameDataHandlerBase
		{
			List<T> fields = new List<T>();
	        var properties = GetType().GetProperties( BindingFlags.Instance | BindingFlags.Public);
	        for (int i = 0; i < properties.Length; i++)
			{
				var type = typeof ( T );
				if (properties[i].PropertyType == type || properties[i].PropertyType.IsSubclassOf(type))
				{
					fields.Add( (T)properties[i].GetGetMethod().Invoke(this, null) );
				}
			}
			return fields;
		}
	}
}
