using UnityEngine;
using System;

using Quanolix.Utility;


namespace Our
{
	public class DebugManager : MonoBehaviour
	{
		protected const string TAG = "DebugManager: ";

		[SerializeField]
		private DebugConfig _DebugConfig;
		public DebugConfig DebugConfig
		{
			get { return _DebugConfig; }
		}

		protected static DebugManager _Instance;

		protected DebugMenu _DebugMenu;

		[SerializeField]
		protected bool _Visible;
		public static bool Visible
		{
			get { return _Instance._Visible; }
			private set
			{
				_Instance._DebugMenu.enabled = value;
				_Instance._Visible = value;
			}
		}

		public static DebugManager Get()
		{
			return _Instance;
		}

		private void Awake()
		{
			enabled = false;

			if (_Instance != null)
			{
				Debug.Log("DebugManager: Instance already exists!");
				DestroyImmediate(this.gameObject);
				return;
			}
			else
			{
				_Instance = this;
			}

			DontDestroyOnLoad(this.gameObject);

			if (_DebugConfig == null)
			{
				Debug.LogError("DebugManager: DebugConfig is missing!");
			}
		}

		private void Start()
		{
			_DebugMenu = DebugMenu.Get();
			if (_DebugMenu == null)
			{
				Debug.LogError("DebugManager: DebugMenu is missing");
				return;
			}
			else
			{
				_DebugMenu.enabled = _Visible;
			}

			if (Log.Get() == null)
			{
				Debug.LogError("DebugManager: Log is missing");
			}
			else
			{
				Log.Get().enabled = true;
			}

			//Setup game info
			DebugMenuGroup gameGroup = _DebugMenu.AddGroup("Game");
			_DebugMenu.AddSlider(gameGroup, "GameSpeed", 0.01f, 3f, GameController.Get().GetGameSpeed, GameController.Get().SetGameSpeed);
			_DebugMenu.AddButton(gameGroup, "Next Level", App.Get().ReloadCurrentMap);
			_DebugMenu.AddButton(gameGroup, "Restart Level", App.Get().ReloadCurrentMap);
			_DebugMenu.AddButton(gameGroup, "Restart Game", App.Get().LoadMainMenu);
			_DebugMenu.AddButton(gameGroup, "Create SaveDump", (GameSaveController.Get().SaveGameSaveDump));
			_DebugMenu.AddButton(gameGroup, "Exit Game", Application.Quit);
			_DebugMenu.AddButton(gameGroup, "Reset Saves", ResetSaves);
			_DebugMenu.AddCheckbox(gameGroup, "Paused", IsGamePaused, SetPauseGame);

			//GAMEPLAY
			DebugMenuGroup gameplayGroup = _DebugMenu.AddGroup("Gameplay");
			gameplayGroup.AddButton("RELOAD", () => { CloudGameController.Get().RequestAppReload(); });
			gameplayGroup.AddButton("ResetBoostStates", ResetBoosts);
			gameplayGroup.AddGroup("FriendlyAbility");
			gameplayGroup.AddGroup("EnemyAbility");

			//CHEATS
			DebugMenuGroup cheatsGroup = _DebugMenu.AddGroup("Cheats");

			//Combat
			DebugMenuGroup combatGroup = cheatsGroup.AddGroup("Combat");
			_DebugMenu.AddButton(combatGroup, "Add CP", () => { CombatSceneController.Get().IncreaseCommandPoints(20); });
			_DebugMenu.AddButton(combatGroup, "Kill Friendly", () => { KillAllSoldiers(Team.Friendly); });
			_DebugMenu.AddButton(combatGroup, "Destroy Covers", DestoryAllCovers);
			_DebugMenu.AddButton(combatGroup, "Win", () => { ObjectiveManager.Get().MissionEnded(true); });
			_DebugMenu.AddButton(combatGroup, "Lose", () => { ObjectiveManager.Get().MissionEnded(false); });
			_DebugMenu.AddCheckbox(combatGroup, "Cooldowns", AreCooldownsEnabled, SetCooldownsEnabled);

			//LOCALISATION
			DebugMenuGroup localisationGroup = _DebugMenu.AddGroup("Localisation");
			_DebugMenu.AddButton(localisationGroup, "Next Language", Localisation.Get().LoadNextLanguage);
			_DebugMenu.AddButton(localisationGroup, "Test Localisation", TestLocalisation);
			_DebugMenu.AddButton(localisationGroup, "Test Arabic", TestArabic);

			//Achievements
#if DEBUG && !UNITY_IOS
			DebugMenuGroup achievementsGroup = _DebugMenu.AddGroup("Achievements");
			_DebugMenu.AddButton(achievementsGroup, "Show", () =>
			{
				Visible = false;
				DisableInput();

				AchievementManager.Get()._OnDebugConsoleClosed += OnAchievementDebugConsoleClosed;
				AchievementManager.Get().OpenDebugConsole();
			});
#endif
		}

		public static float AdjustToDPI(float value)
		{
			return value * Mathf.Sqrt(App.Get().GetDisplayDPI() / 96);
		}

		public static float AdjustToDPISqr(float value)
		{
			return value * App.Get().GetDisplayDPI() / 96;
		}

		private void OnGUI()
		{
			float menuWidth = Screen.width * _DebugConfig.MenuDimensions.x;
			float menuItemHeight = _DebugConfig.GetConfiguredGuiStyle().lineHeight * _DebugConfig.MenuDimensions.y;
			float switchPosX = Screen.width * _DebugConfig.DebugGuiSwitchPosition.x;
			float switchPosY = Screen.height * _DebugConfig.DebugGuiSwitchPosition.y;

			DebugMenuGroup.CheckStyles();

			menuWidth = 2 * menuItemHeight;

			if (GUI.Button(new Rect(switchPosX, switchPosY, menuWidth, menuItemHeight), "Dev", DebugMenuGroup.ButtonStyle))
			{
				Visible = !Visible;
			}
		}

		private void OnAchievementDebugConsoleClosed()
		{
#if DEBUG && !UNITY_IOS
			AchievementManager.Get()._OnDebugConsoleClosed -= OnAchievementDebugConsoleClosed;
			Visible = true;
#endif
		}

		protected void ResetBoosts()
		{
			var boostDataHandler = GameData.Get().HospitalDataHandler.HealingBoost;
			if (boostDataHandler.IsBoostActive())
			{
				boostDataHandler.ResetBoost();
			}

			boostDataHandler = GameData.Get().CoverBuildingDataHandler.FactoryBoost;
			if (boostDataHandler.IsBoostActive())
			{
				boostDataHandler.ResetBoost();
			}
		}

		public void EnableInput()
		{
			if (_EventSystem == null)
			{
				return;
			}

			if (!_EventSystem.enabled)
			{
				_EventSystem.enabled = true;
			}
		}
		public void DisableInput()
		{
			if (UnityEngine.EventSystems.EventSystem.current == null)
			{
				return;
			}

			_EventSystem = UnityEngine.EventSystems.EventSystem.current;

			if (_EventSystem.enabled)
			{
				_EventSystem.enabled = false;
			}
		}

		public static void DrawDebugStar(Vector3 pos, Color color, float duration)
		{
			Vector3 xVector = new Vector3(0.1f, 0f, 0f);
			Vector3 yVector = new Vector3(0f, 0.1f, 0f);
			Vector3 zVector = new Vector3(0f, 0f, 0.1f);

			Debug.DrawLine(pos - xVector, pos + xVector, color, duration);
			Debug.DrawLine(pos - yVector, pos + yVector, color, duration);
			Debug.DrawLine(pos - zVector, pos + zVector, color, duration);
		}

		/*Gameplay commands*/
		private void ResetSaves()
		{
			GameSaveController.Get().ResetSavedValuesToDefault();
			Application.Quit();
		}

		/*GAME COMMANDS*/
		// PAUSE
		private bool IsGamePaused(string checkboxName)
		{
			return GameController.GamePaused;
		}
		private void SetPauseGame(string checkboxName, bool value)
		{
			GameController.Get().SetPauseGame(value);
		}

		/*COMBAT COMMANDS*/
		private void KillAllSoldiers(Team team)
		{
			foreach (Soldier soldier in SoldierManager.Get().AllSoldiers)
			{
				if (soldier.Team == team)
				{
					soldier.TakeDamage(99999);
				}
			}
		}

		private void DestoryAllCovers()
		{
			for (int i = CoverManager.Get().AllCovers.Count - 1; i >= 0; --i)
			{
				CoverManager.Get().DestroyCover(CoverManager.Get().AllCovers[i]);
			}
		}

		private bool AreCooldownsEnabled(string checkboxName)
		{
			return CooldownsEnabled;
		}

		private void SetCooldownsEnabled(string checkboxName, bool value)
		{
			_CooldownsEnabled = value;
		}

		/*LOCALISATION COMMANDS*/

		private void TestArabic()
		{
			Localisation.Get().LoadLanguage(SystemLanguage.Arabic);
		}

		private void TestLocalisation()
		{
			string key = "KEY";

			do
			{
				key = "KEY";
				Log.PrintAndLog("String with the \"" + key + "\" key: " + Localisation.Get().GetString(key, new object[] { Time.timeSinceLevelLoad.ToString("0.00") }), "Localisation");	

				key = "KEY2";
				Log.PrintAndLog("String with the \"" + key + "\" key: " + Localisation.Get().GetString(key, new object[] { Time.timeSinceLevelLoad.ToString("0.00") }), "Localisation");

				Localisation.Get().LoadNextLanguage();
			} while(Localisation.Get().CurrentLanguage != SystemLanguage.English);

			key = "NOKEY";
			Log.PrintAndLog("String with the \"" + key + "\" key: " + Localisation.Get().GetString(key, new object[] { Time.timeSinceLevelLoad.ToString("0.00") }), "Localisation");	

		}

		private UnityEngine.EventSystems.EventSystem _EventSystem;

		private bool _CooldownsEnabled = true;
		public bool CooldownsEnabled
		{
			get { return _CooldownsEnabled; }
		}
	}
}
