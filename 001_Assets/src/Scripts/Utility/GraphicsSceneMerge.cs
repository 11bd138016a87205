/*
 * Keeps a list of scene names for each graphics level type and, on Awake, additively loads one of
 * them at random for the configured type. ReCreateScenesList rebuilds that table from a list of
 * scene names by matching each name, case-insensitively, against the enum names as substrings.
 */
using System;
using System.Collections.Generic;
using Quanolix.Utility;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Our
{
	public class GraphicsSceneMerge : MonoBehaviour
	{
		private const string TAG = "GraphicsSceneMerge: ";
		
		[Serializable]
		public class ScenesInfo
		{
			[SerializeField]
			public GraphicsLevelType _LevelType;
			[SerializeField]	
			public List<string> _LevelNames;
		}

		[Serializable]
		public enum GraphicsLevelType
		{
			ENV_A_SMALL,
			ENV_A_MEDIUM,
			ENV_A_BIG,
			ENV_B_SMALL,
			ENV_B_MEDIUM,
			ENV_B_BIG,
			ENV_C_SMALL,
			ENV_C_MEDIUM,
			ENV_C_BIG
		}


		[SerializeField]
		protected GraphicsLevelType 	_CurrentLevelType;
		
		[SerializeField, HideInInspector]
		protected List<ScenesInfo>  	_Scenes 			= new List<ScenesInfo>();

		
		public List<ScenesInfo> Scenes
		{
			get { return _Scenes; }
		}

		
		private void Awake()
		{
			LoadGraphicsScene();
		}

		public void ReCreateScenesList(List<string> allSceneNames)
		{
			_Scenes.Clear();
			
			// One entry is made per enum value, in enum order, so LoadGraphicsScene can index
			// _Scenes by the cast enum value.
			int levelTypesCount = Enum.GetNames(typeof (GraphicsLevelType)).Length;
			for (int i = 0; i < levelTypesCount; i++) {
				ScenesInfo scenes 		= new ScenesInfo();
				scenes._LevelType  		= (GraphicsLevelType)i;
				scenes._LevelNames 		= new List<string>();
				_Scenes.Add(scenes);
			}

			foreach (string name in allSceneNames) {
				var toUpper = name.ToUpper();
				for (int j = 0; j < _Scenes.Count; j++) {
					string levelName = (_Scenes[j]._LevelType.ToString());
					// For example, Forest_env_b_medium becomes FOREST_ENV_B_MEDIUM, matches
					// ENV_B_MEDIUM and lands in entry 4; a name that matches several types is
					// added to each of them.
					if (toUpper.Contains(levelName)) {
						_Scenes[j]._LevelNames.Add(name);
					}
				}
			}
		}
		
		
		protected void LoadGraphicsScene() {
			string levelName = string.Empty;

			// The list must already have been rebuilt so that it holds an entry for every enum
			// value.
			ScenesInfo info = _Scenes[(int)_CurrentLevelType];
			if (info._LevelNames.Count == 0) {
				Debug.LogError(TAG + "No levels of type: " + _CurrentLevelType.ToString() + " available!");
				return;
			}
			int rand  = Random.Range(0, info._LevelNames.Count);
			levelName = info._LevelNames[rand];
			
			App.Get().LoadLevelAdditive(levelName);
		}
	}
}
