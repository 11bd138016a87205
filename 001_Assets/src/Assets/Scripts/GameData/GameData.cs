/*
 * Holds one serialized reference per game data handler and, when enabled, gathers every non-null
 * one into a dictionary keyed by its GameDataTypeID, plus separate soldier and building lists.
 * Callers then run InitializeGameData, which deserializes all handlers before initializing any, so
 * handlers may read each other's data during Initialize. ReinitializeGameData tears everything
 * down, regathers the handlers and initializes them again while the static IsReinitializing flag
 * is raised. The typed properties, the ID lookup, the type filter and the indexed soldier and
 * building accessors all read the state built by the gathering step.
 */
using Newtonsoft.Json;
using Our.TableEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our
{
    /// <summary>
    /// Game specific implementation of GameDataBase. All game data specific
    /// members should go here.
    /// </summary>
    public class GameData : GameDataBase
    {
        private const string TAG = "GameData: ";

        public const string GameDataHashTableKey = "GameDataHashTable";

        [SerializeField] protected MissionDatabaseHandler _MissionDatabaseHandler;

        #region SelfDefinedDataHandlers
        [SerializeField] protected MachineGunnerDataHandler _MachineGunnerDataHandler;
        [SerializeField] protected MedicDataHandler _MedicDataHandler;
        [SerializeField] protected RiflemanDataHandler _RiflemanDataHandler;
        [SerializeField] protected EngineerDataHandler _EngineerDataHandler;
        [SerializeField] protected ShotgunnerDataHandler _ShotgunnerDataHandler;
        [SerializeField] protected CannoneerDataHandler _CannoneerDataHandler;
        [SerializeField] protected TurretMachinegunDataHandler _TurretMachinegunDataHandler;
        [SerializeField] protected TurretMortarDataHandler _TurretMortarDataHandler;
        [SerializeField] protected TurretCannonDataHandler _TurretCannonDataHandler;
        [SerializeField] protected TurretBarricadeDataHandler _TurretBarricadeDataHandler;
        [SerializeField] protected TurretAcidLobberDataHandler _TurretAcidLobberDataHandler;
        [SerializeField] protected TurretZapperDataHandler _TurretZapperDataHandler;
        [SerializeField] protected TrapAcidLobberDataHandler _TrapAcidLobberDataHandler;
        [SerializeField] protected TrapMineDataHandler _TrapMineDataHandler;
        [SerializeField] protected TrapMudDataHandler _TrapMudDataHandler;
        [SerializeField] protected BasicGeneratorDataHandler _BasicGeneratorDataHandler;
        [SerializeField] protected MachineGunnerBuildingDataHandler _MachineGunnerBuildingDataHandler;
        [SerializeField] protected MedicBuildingDataHandler _MedicBuildingDataHandler;
        [SerializeField] protected RiflemanBuildingDataHandler _RiflemanBuildingDataHandler;
        [SerializeField] protected EngineerBuildingDataHandler _EngineerBuildingDataHandler;
        [SerializeField] protected ShotgunnerBuildingDataHandler _ShotgunnerBuildingDataHandler;
        [SerializeField] protected CannoneerBuildingDataHandler _CannoneerBuildingDataHandler;
        [SerializeField] public HeadquartersBuildingDataHandler _HeadquartersBuildingDataHandler;
        [SerializeField] protected HospitalBuildingDataHandler _HospitalDataHandler;
        [SerializeField] protected CoverInstituteBuildingDataHandler _CoverBuildingDataHandler;
        [SerializeField] protected ScrapyardBuildingDataHandler _ScrapyardDataHandler;
        /// <summary>
        /// Unity loads a value serialized under the name _ArmoryBuildingDataHandler into this
        /// field.
        /// </summary>
        [FormerlySerializedAs("_ArmoryBuildingDataHandler")]
        [SerializeField] protected ArsenalBuildingDataHandler _ArsenalBuildingDataHandler;
        [FormerlySerializedAs("_ArsenalBuildingDataHandler")]
        [SerializeField] protected WorkshopBuildingDataHandler _WorkshopBuildingDataHandler;
        [SerializeField] protected Cover1x1BuildingDataHandler _Cover1x1BuildingDataHandler;
        [SerializeField] protected Cover1x2BuildingDataHandler _Cover1x2BuildingDataHandler;
        [SerializeField] protected Cover1x3BuildingDataHandler _Cover1x3BuildingDataHandler;
        [SerializeField] protected Cover1x1DataHandler _Cover1x1DataHandler;
        [SerializeField] protected Cover1x2DataHandler _Cover1x2DataHandler;
        [SerializeField] protected Cover1x3DataHandler _Cover1x3DataHandler;
        [SerializeField] protected VaultBuildingDataHandler _VaultBuildingDataHandler;
        [SerializeField] protected PlayerDataHandler _PlayerDataHandler;
        [SerializeField] protected PurchaseDataHandler _PurchaseDataHandler;
        [SerializeField] protected GateDataHandler _GateDataHandler;
        [SerializeField] protected DynamicServerDataHandler _DynamicServerDataHandler;
        #endregion

        [SerializeField] protected GameDataHashes _GameDataHashes;

        /// <summary>
        /// Static, so every GameData instance shares it; it is true only while ReinitializeGameData
        /// runs its regathering and new initialization, and code run from a handler's Initialize
        /// can read it to tell a reload from a first start.
        /// </summary>
        private static bool _IsReinitializing;
        /// <summary>
        /// False after InitSelf and after deinitialization, and true only once InitializeGameData
        /// has deserialized and initialized every gathered handler; it guards against both double
        /// initialization and double teardown.
        /// </summary>
        private bool _DataInitialized;

        #region Get functions
        public MissionDatabaseHandler MissionDatabaseHandler { get { return _MissionDatabaseHandler; } }

        public MachineGunnerDataHandler MachineGunnerDataHandler { get { return _MachineGunnerDataHandler; } }
        public MedicDataHandler MedicDataHandler { get { return _MedicDataHandler; } }
        public RiflemanDataHandler RiflemanDataHandler { get { return _RiflemanDataHandler; } }
        public EngineerDataHandler EngineerDataHandler { get { return _EngineerDataHandler; } }
        public ShotgunnerDataHandler ShotgunnerDataHandler { get { return _ShotgunnerDataHandler; } }
        public CannoneerDataHandler CannoneerDataHandler { get { return _CannoneerDataHandler; } }
        public TurretMachinegunDataHandler TurretMachinegunDataHandler { get { return _TurretMachinegunDataHandler; } }
        public TurretMortarDataHandler TurretMortarDataHandler { get { return _TurretMortarDataHandler; } }
        public TurretCannonDataHandler TurretCannonDataHandler { get { return _TurretCannonDataHandler; } }
        public TurretBarricadeDataHandler TurretBarricadeDataHandler { get { return _TurretBarricadeDataHandler; } }
        public TurretAcidLobberDataHandler TurretAcidLobberDataHandler { get { return _TurretAcidLobberDataHandler; } }
        public TurretZapperDataHandler TurretZapperDataHandler { get { return _TurretZapperDataHandler; } }
        public TrapAcidLobberDataHandler TrapAcidLobberDataHandler { get { return _TrapAcidLobberDataHandler; } }
        public TrapMineDataHandler TrapMineDataHandler { get { return _TrapMineDataHandler; } }
        public TrapMudDataHandler TrapMudDataHandler { get { return _TrapMudDataHandler; } }
        public BasicGeneratorDataHandler BasicGeneratorDataHandler { get { return _BasicGeneratorDataHandler; } }

        public MachineGunnerBuildingDataHandler MachineGunnerBuildingDataHandler { get { return _MachineGunnerBuildingDataHandler; } }
        public MedicBuildingDataHandler MedicBuildingDataHandler { get { return _MedicBuildingDataHandler; } }
        public RiflemanBuildingDataHandler RiflemanBuildingDataHandler { get { return _RiflemanBuildingDataHandler; } }
        public EngineerBuildingDataHandler EngineerBuildingDataHandler { get { return _EngineerBuildingDataHandler; } }
        public ShotgunnerBuildingDataHandler ShotgunnerBuildingDataHandler { get { return _ShotgunnerBuildingDataHandler; } }
        public CannoneerBuildingDataHandler CannoneerBuildingDataHandler { get { return _CannoneerBuildingDataHandler; } }
        public HeadquartersBuildingDataHandler HeadquartersBuildingDataHandler { get { return _HeadquartersBuildingDataHandler; } }
        public HospitalBuildingDataHandler HospitalDataHandler { get { return _HospitalDataHandler; } }
        public CoverInstituteBuildingDataHandler CoverBuildingDataHandler { get { return _CoverBuildingDataHandler; } }
        public ScrapyardBuildingDataHandler ScrapyardDataHandler { get { return _ScrapyardDataHandler; } }
        public ArsenalBuildingDataHandler ArsenalBuildingDataHandler { get { return _ArsenalBuildingDataHandler; } }
        public WorkshopBuildingDataHandler WorkshopBuildingDataHandler { get { return _WorkshopBuildingDataHandler; } }
        public Cover1x1BuildingDataHandler Cover1x1BuildingDataHandler { get { return _Cover1x1BuildingDataHandler; } }
        public Cover1x2BuildingDataHandler Cover1x2BuildingDataHandler { get { return _Cover1x2BuildingDataHandler; } }
        public Cover1x3BuildingDataHandler Cover1x3BuildingDataHandler { get { return _Cover1x3BuildingDataHandler; } }
        public Cover1x1DataHandler Cover1x1DataHandler { get { return _Cover1x1DataHandler; } }
        public Cover1x2DataHandler Cover1x2DataHandler { get { return _Cover1x2DataHandler; } }
        public Cover1x3DataHandler Cover1x3DataHandler { get { return _Cover1x3DataHandler; } }
        public VaultBuildingDataHandler VaultBuildingDataHandler { get{ return _VaultBuildingDataHandler; } }
        public PlayerDataHandler PlayerDataHandler { get{ return _PlayerDataHandler; } }
        public PurchaseDataHandler PurchaseDataHandler { get { return _PurchaseDataHandler; } }
        public GateDataHandler GateDataHandler { get { return _GateDataHandler; } }
        public DynamicServerDataHandler DynamicServerDataHandler { get { return _DynamicServerDataHandler; } }

        #endregion

        public GameDataHashes GameDataHashes { get { return _GameDataHashes; } }


        /// <summary>
        /// Filled by InitSelf in the order GetFields returns the handlers; a handler goes into at
        /// most one of these lists, and the soldier check is made first.
        /// </summary>
        private List<SoldierDataHandlerBase> _AllSoldierTypes = new List<SoldierDataHandlerBase>();
        private List<BuildingDataHandlerBase> _AllBuildingTypes = new List<BuildingDataHandlerBase>();

        /// <summary>
        /// Keyed by each handler's GameDataTypeID and rebuilt from scratch by every InitSelf call,
        /// so it reflects the serialized fields at that moment.
        /// </summary>
        private Dictionary<string, GameDataHandlerBase> _AllDataHandlers = new Dictionary<string, GameDataHandlerBase>();
        public Dictionary<string, GameDataHandlerBase> AllDataHandlers { get { return _AllDataHandlers; } }

        /// <summary>
        /// Builds a new dictionary on every read, copying all entries except the one keyed
        /// "PlayerData"; changing the result does not touch _AllDataHandlers, and each read
        /// allocates anew.
        /// </summary>
        public Dictionary<string, GameDataHandlerBase> AllDataHandlersExcludingPlayerData
        {
            get
            {
                Dictionary<string, GameDataHandlerBase> allHandlersExceptPlayerDataHandler = new Dictionary<string, GameDataHandlerBase>();
                foreach (KeyValuePair<string, GameDataHandlerBase> handler in _AllDataHandlers)
                {
                    if (handler.Key == "PlayerData")
                    {
                        continue;
                    }
                    allHandlersExceptPlayerDataHandler[handler.Key] = handler.Value;
                }
                return allHandlersExceptPlayerDataHandler;
            }
        }

        /// <summary>
        /// Filters with an as-cast, so any handler assignable to T is kept under its type ID,
        /// subclasses included; the result is an empty dictionary when none match.
        /// </summary>
        public Dictionary<string, T> GetAllDataHandlersOfType<T>() where T : class
        {
            Dictionary<string, T> allHandlersOnType = new Dictionary<string, T>();
            foreach (KeyValuePair<string, GameDataHandlerBase> handler in _AllDataHandlers)
            {
                if ((handler.Value as T) == null)
                {
                    continue;
                }
                allHandlersOnType[handler.Key] = handler.Value as T;
            }
            return allHandlersOnType;
        }

        /// <summary>
        /// An unknown ID makes the dictionary indexer throw KeyNotFoundException, while a known ID
        /// whose handler is not a T returns null.
        /// </summary>
        public T GetDataHandler<T>(string dataHandlerTypeID) where T : GameDataHandlerBase
        {
            return _AllDataHandlers[dataHandlerTypeID] as T;
        }

        public int GetSoldierDataHandlersCount() { return _AllSoldierTypes.Count; }
        /// <summary>
        /// An out-of-range index is logged, but execution goes on and the list indexer then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public SoldierDataHandlerBase GetSoldierDataHandler(int index)
        {
            if (index < 0 || index >= _AllSoldierTypes.Count) { Debug.LogError("GameData: Index is out of range!"); }
            return _AllSoldierTypes[index];
        }

        public int GetBuildingDataHandlersCount() { return _AllBuildingTypes.Count; }
        /// <summary>
        /// Same range check and outcome as GetSoldierDataHandler, applied to the building list.
        /// </summary>
        public BuildingDataHandlerBase GetBuildingDataHandler(int index)
        {
            if (index < 0 || index >= _AllBuildingTypes.Count) { Debug.LogError("GameData: Index is out of range!"); }
            return _AllBuildingTypes[index];
        }

        /// <summary>
        /// Hides the base Get by casting its result; the cast throws InvalidCastException if that
        /// instance is not a GameData.
        /// </summary>
        public new static GameData Get() { return (GameData)GameDataBase.Get(); }

        /// <summary>
        /// The base OnEnable runs first and the collections are then rebuilt, so every enable
        /// resets DataInitialized to false until InitializeGameData runs again.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // Gather all the gameDataHandlers in the game and put them into dictionaries
            InitSelf();
        }

        /// <summary>
        /// Clears the three collections and refills them from the handler references GetFields
        /// returns for this object, skipping null (unassigned) references.
        /// </summary>
        private void InitSelf()
        {
            _AllDataHandlers.Clear();
            _AllBuildingTypes.Clear();
            _AllSoldierTypes.Clear();
            List<GameDataHandlerBase> gameDataHandlers = this.GetFields<GameDataHandlerBase>();
            for (int i = 0; i < gameDataHandlers.Count; i++)
            {
                if (gameDataHandlers[i] == null) { continue; }

                // A duplicate ID is logged here, and the Add that follows then throws
                // ArgumentException, which ends the gathering loop at that handler.
                if (_AllDataHandlers.ContainsKey(gameDataHandlers[i].GameDataTypeID))
                {
                    Debug.LogError("GameData: KEY '" + gameDataHandlers[i].GameDataTypeID + "' ALREADY EXISTS, POSSIBLE DATA CORRUPTION!");
                }

                _AllDataHandlers.Add(gameDataHandlers[i].GameDataTypeID, gameDataHandlers[i]);

                // The split goes by runtime type, so only handlers deriving from one of these two
                // bases appear in an indexed list; all others are reachable only by ID or type.
                if (gameDataHandlers[i] is SoldierDataHandlerBase) { _AllSoldierTypes.Add(gameDataHandlers[i] as SoldierDataHandlerBase); }
                else if (gameDataHandlers[i] is BuildingDataHandlerBase) { _AllBuildingTypes.Add(gameDataHandlers[i] as BuildingDataHandlerBase); }
            }

            // The freshly gathered handlers have been neither deserialized nor initialized, so the
            // flag stays false until InitializeGameData runs.
            _DataInitialized = false;
        }

        public static bool IsReinitializing
        {
            get { return _IsReinitializing; }
        }

        public bool DataInitialized
        {
            get { return _DataInitialized; }
        }

        /// <summary>
        /// Returns with a warning when nothing is initialized or nothing was gathered; otherwise it
        /// calls DeInitialize on every handler and clears the flag, leaving the collections for
        /// ReinitializeGameData to rebuild.
        /// </summary>
        private void DeInitializedGameData()
        {
            if (!_DataInitialized || _AllDataHandlers.Count < 1)
            {
                Debug.LogWarning("GameData: Trying to uninitialize already uninitialized data handlers.");
                return;
            }
            foreach (GameDataHandlerBase handler in _AllDataHandlers.Values)
            {
                handler.DeInitialize();
            }
            _DataInitialized = false;
        }

        /// <summary>
        /// A second call while initialized only logs a warning and returns, leaving every handler
        /// as it is.
        /// </summary>
        public void InitializeGameData()
        {
            if (_DataInitialized)
            {
                Debug.LogWarning("GameData: Trying to initialize already initialized data handlers, this is not allowed.");
                return;
            }
            // Deserializing is a full separate pass because Initialize may read other handlers:
            // GateDataHandler.Initialize, for one, compares its row count with
            // WorkshopBuildingDataHandler.MaxBuildingLevel and reads the workshop's current level.
            foreach (GameDataHandlerBase handler in _AllDataHandlers.Values)
            {
                DeserializeData(handler); // to have every game data handler deserialized before having it initialized
            }
            foreach (GameDataHandlerBase handler in _AllDataHandlers.Values)
            {
                handler.Initialize();
            }
            _DataInitialized = true;
        }

        /// <summary>
        /// The order matters: handlers are deinitialized while DataInitialized still reads true,
        /// the static flag is raised before regathering so that it covers the whole new
        /// initialization, and it is lowered only after every handler has initialized. When nothing
        /// was initialized, the teardown step only warns and the rest still runs.
        /// </summary>
        public void ReinitializeGameData()
        {
            DeInitializedGameData();
            _IsReinitializing = true;
            InitSelf();
            InitializeGameData();
            _IsReinitializing = false;
        }

        /// <summary>
        /// The single place where InitializeGameData has a handler deserialize itself.
        /// </summary>
        private void DeserializeData(GameDataHandlerBase dataHandler)
        {
            dataHandler.Deserialize();
        }

    } // class GameData

} // namespace Our
