/*
 * Plays gained-amount animations for hard currency, each soft currency type and experience. For
 * each positive amount, it takes pooled indicator objects from that currency's handler, parents
 * them under one shared transform, and sends them from a start transform to the matching icon on
 * the player status bar screen. Each request becomes a burst that owns its indicators. In play
 * mode, a burst freezes its amount on the status bar value indicators and releases it when its
 * first indicator arrives. The list of live bursts drives the screen: a request opens the screen
 * when the list was empty, CheckScreenState closes it once every burst has reported completion,
 * and each request restacks all live indicators by arrival time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI
{
    /// <summary>
    /// Screen whose first instance is returned by Get; its indicator pools are built in Start
    /// through InitializeIndicators and can also be rebuilt outside play mode from the context
    /// menu.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class GainedCurrencyAnimScreen : BaseUnityUIScreen
    {
        private const string TAG = "GainedCurrencyAnimScreen: ";

        /// <summary>
        /// Component ID looked up in NewRequiredComponentsWithID for the shared transform that
        /// every pooled indicator is reparented under.
        /// </summary>
        [RequiredComponentIDAttribute(typeof(Transform), isOptional: true)]
        [SerializeField]
        private string _IndicatorsParentComponentID = "indicators_parent";

        [SerializeField]
        private CurrencyIndicatorsHandler _HardCurrencyIndicatorsHandler = new CurrencyIndicatorsHandler();

        /// <summary>
        /// Read by casting a SoftCurrencyType to its integer value, so entry order follows that
        /// enum's values.
        /// </summary>
        [EnumBasedArray(typeof(SoftCurrencyType))]
        [SerializeField]
        private CurrencyIndicatorsHandlerList _SoftCurrencyIndicatorsHandler = new CurrencyIndicatorsHandlerList();

        [SerializeField]
        private CurrencyIndicatorsHandler _ExperienceIndicatorsHandler = new CurrencyIndicatorsHandler();

        /// <summary>
        /// Bursts still running; an empty list is what makes the next request open the screen and
        /// what makes CheckScreenState close it.
        /// </summary>
        [FormerlySerializedAs("_CurrencyBursts")]
        [SerializeField]
        private List<BurstBase> _IndicatorsBursts = new List<BurstBase>();

        /// <summary>
        /// Set by the first instance's Awake; Get returns null until then.
        /// </summary>
        private static GainedCurrencyAnimScreen _Instance;
        private Transform _IndicatorsParent;
        private NewRequiredComponentsWithID _NewComponentsWithID;

        public static GainedCurrencyAnimScreen Get() { return _Instance; }
        /// <summary>
        /// Fetches or adds the NewRequiredComponentsWithID component on first access and caches it
        /// for later calls.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID { get { if (_NewComponentsWithID == null) { _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>(); } return _NewComponentsWithID; } }

        private void UpdateComponentsWithID()
        {
            // Runs from Awake, and from InitializeIndicators only outside play mode.
            _IndicatorsParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_IndicatorsParentComponentID);
        }

        /// <summary>
        /// Each status bar lookup returns null when PlayerStatusBarScreen has no instance, and the
        /// target helpers below pass that null on as a burst's end target.
        /// </summary>
        private static PlayerStatusBarCurrencyIndicatorBase GetHardCurrencyIndicator()
        {
            PlayerStatusBarScreen playerStatusBar = PlayerStatusBarScreen.Get();
            return (playerStatusBar != null ? playerStatusBar.GetHardCurrencyIndicator() : null);
        }

        private static PlayerStatusBarCurrencyIndicatorBase GetSoftCurrencyIndicator(SoftCurrencyType scType)
        {
            PlayerStatusBarScreen playerStatusBar = PlayerStatusBarScreen.Get();
            return (playerStatusBar != null ? playerStatusBar.GetSoftCurrencyIndicator(scType) : null);
        }

        private static CurrentExperienceIndicatorUI GetExperienceIndicator()
        {
            PlayerStatusBarScreen playerStatusBar = PlayerStatusBarScreen.Get();
            return (playerStatusBar != null ? playerStatusBar.GetExperienceIndicator() : null);
        }

        private static Transform GetTargetForHC()
        {
            PlayerStatusBarCurrencyIndicatorBase indicator = GetHardCurrencyIndicator();
            return (indicator != null ? indicator.GetCurrencyIconParent() : null);
        }

        private static Transform GetTargetForSC(SoftCurrencyType scType)
        {
            PlayerStatusBarCurrencyIndicatorBase indicator = GetSoftCurrencyIndicator(scType);
            return (indicator != null ? indicator.GetCurrencyIconParent() : null);
        }

        private static Transform GetTargetForExperience()
        {
            CurrentExperienceIndicatorUI indicator = GetExperienceIndicator();
            return (indicator != null ? indicator.GetLevelIconParent() : null);
        }

        /// <summary>
        /// Unlike the target helpers these dereference the indicator directly; they are called only
        /// by CurrencyBurst while freezing and unfreezing, which assumes the status bar screen and
        /// its indicators exist.
        /// </summary>
        private static StatusBarIntegerValueIndicatorUI GetHCValueIndicator()
        {
            return GetHardCurrencyIndicator().CurrencyValueIndicator;
        }

        private static StatusBarIntegerValueIndicatorUI GetSCValueIndicator(SoftCurrencyType scType)
        {
            return GetSoftCurrencyIndicator(scType).CurrencyValueIndicator;
        }

        [ContextMenu("Initialize Indicators")]
        public void InitializeIndicators()
        {
            // Don't create new components into the prefab, it would add the components during runtime too, even though the prefab is not instantiated
            if (!Application.isPlaying)
            {
                UpdateComponentsWithID();
            }

            // Each handler fills or trims its own pool to its _MaxIndicators and moves the pooled
            // indicators under the shared parent.
            _HardCurrencyIndicatorsHandler.InitializeIndicators(_IndicatorsParent);
            _SoftCurrencyIndicatorsHandler.ForEach(i => i.InitializeIndicators(_IndicatorsParent));
            _ExperienceIndicatorsHandler.InitializeIndicators(_IndicatorsParent);

            if (!Application.isPlaying)
            {
                // Scramble siblings so the elements aren't in order when inspecting the prefab.
                List<GainedCurrencyAnimIndicator> indicators = new List<GainedCurrencyAnimIndicator>();
                _HardCurrencyIndicatorsHandler._Indicators.ForEach(i => indicators.Add(i));
                _SoftCurrencyIndicatorsHandler.ForEach(l => l._Indicators.ForEach(i => indicators.Add(i)));
                _ExperienceIndicatorsHandler._Indicators.ForEach(i => indicators.Add(i));
                // Each indicator in turn takes a random index from 0 to Count-1, so later moves
                // can displace earlier ones and the final order is arbitrary.
                indicators.ForEach(i => i.transform.SetSiblingIndex(UnityEngine.Random.Range(0, indicators.Count)));
            }
        }

        /// <summary>
        /// Starts soft and hard currency bursts in one call; softCurrencyStartPoints is read by
        /// soft currency type and may be null or empty, which gives those bursts a null start.
        /// </summary>
        public void AnimateCurrency(SoftCurrency softCurrency, Int32 hardCurrency, List<Transform> softCurrencyStartPoints, Transform hardCurrencyStartPoint)
        {
            // Checked before any burst is created, so the screen opens only when nothing was
            // running; if every amount is zero no burst is added, and CheckScreenState then finds
            // an empty list and closes the screen again if it reports open or opening.
            bool isNewScreenOpening = _IndicatorsBursts.Count == 0;
            if (isNewScreenOpening)
            {
                OpenScreen();
            }

            List<CurrencyBurst> currencyBursts = InitializeCurrencyBursts(softCurrency, hardCurrency, softCurrencyStartPoints, hardCurrencyStartPoint);
            currencyBursts.ForEach(b => b.StartAnimation());

            // Restacks every live indicator, not only the new ones, so arrival order holds across
            // overlapping bursts.
            SortIndicators();
            CheckScreenState();
        }

        public void AnimateHardCurrency(Int32 hardCurrency, Transform hardCurrencyStartPoint)
        {
            AnimateCurrency(new SoftCurrency(), hardCurrency, null, hardCurrencyStartPoint);
        }

        public void AnimateSoftCurrency(SoftCurrency softCurrency, List<Transform> softCurrencyStartPoints)
        {
            // A hard amount of 0 makes InitializeHardCurrencyBurst return null, so only soft
            // bursts are added.
            AnimateCurrency(softCurrency, 0, softCurrencyStartPoints, null);
        }
        /// <summary>
        /// Animates each positive soft type from one shared start point; every type goes through
        /// the single-type overload, so each gets its own burst, sort and screen check.
        /// </summary>
        public void AnimateSoftCurrency(SoftCurrency softCurrency, Transform startPoint)
        {
            for (UInt32 i = 0; i < SoftCurrency.Count; ++i)
            {
                SoftCurrencyType currencyType = (SoftCurrencyType)i;
                Int32 currencyCount = softCurrency[currencyType];
                if (currencyCount > 0)
                {
                    AnimateSoftCurrency(currencyType, currencyCount, startPoint);
                }
            }
        }
        public void AnimateSoftCurrency(SoftCurrencyType softCurrencyType, Int32 softCurrencyCount, Transform startPoint)
        {
            // Non-positive amounts return before the screen is touched, whereas AnimateCurrency
            // opens the screen first and relies on CheckScreenState to close it.
            if (softCurrencyCount <= 0)
            {
                return;
            }

            bool isNewScreenOpening = _IndicatorsBursts.Count == 0;
            if (isNewScreenOpening)
            {
                OpenScreen();
            }

            CurrencyBurst currencyBurst = InitializeSoftCurrencyBurst(softCurrencyType, softCurrencyCount, startPoint);
            currencyBurst.StartAnimation();

            SortIndicators();
            CheckScreenState();
        }

        public void AnimateExperience(Int32 experienceGained, Transform startPoint)
        {
            if (experienceGained <= 0)
            {
                return;
            }

            bool isNewScreenOpening = _IndicatorsBursts.Count == 0;
            if (isNewScreenOpening)
            {
                OpenScreen();
            }

            BurstBase experienceBurst = InitializeExperienceBurst(experienceGained, startPoint);
            experienceBurst.StartAnimation();

            SortIndicators();
            CheckScreenState();
        }

        /// <summary>
        /// Shows the experience from a building's current level, only when the restrictive screen
        /// count, adjusted for two closing screens, reaches zero.
        /// </summary>
        public void AnimateExperienceFromNewBuildingLevel(BuildingDataHandlerBase buildingDataHandler)
        {
            // Check if we are able to animate resources gain dependant on restictive screens
            Int32 numRestrictiveScreens = RestrictiveScreensWatcher.Get().NumRestrictiveScreens;

            MilitaryBaseUpgradeBuildingScreen uppgrScreen = MilitaryBaseUpgradeBuildingScreen.Get();
            // The upgrade screen and the purchase message box are not counted while they are
            // closing. Example: a count of 2 with both of them closing drops to 0 and the
            // animation runs; a count of 3 leaves 1 and nothing happens.
            if (uppgrScreen.IsClosing)
            {
                --numRestrictiveScreens;
            }

            GamePurchaseMessageBoxScreen purchaseScreen = GamePurchaseMessageBoxScreen.Get();
            if (purchaseScreen.IsClosing)
            {
                --numRestrictiveScreens;
            }

            if (numRestrictiveScreens <= 0)
            {
                // Find target transform
                BuildingScreenBase buildingScreen = BuildingScreenBase.FindBuildingScreenForData(buildingDataHandler);
                // Falls back to the headquarters building when no building screen matches the data
                // or it has no building; with neither, it logs a warning and skips the animation.
                MilitaryBaseBuilding building = (buildingScreen != null ? buildingScreen.MilitaryBaseBuilding : null);
                if (building == null)
                {
                    if (BuildingScreenHeadquarters.Get() != null && BuildingScreenHeadquarters.Get().MilitaryBaseBuilding != null)
                    {
                        building = BuildingScreenHeadquarters.Get().MilitaryBaseBuilding;
                    }
                    else
                    {
                        Debug.LogWarning("GainedCurrencyAnimScreen: Can't animate resources gain.");
                        return;
                    }
                }
                Transform startPoint = building.transform;

                // Animate building gained currency
                Int32 experienceGained = buildingDataHandler.GetBuildingLevelDataBase(buildingDataHandler.BuildingLevel)._ProvidedExperience;
                AnimateExperience(experienceGained, startPoint);
            }
        }

        #region Unity
        /// <summary>
        /// Only the first instance becomes the singleton; a duplicate logs an error and returns
        /// before resolving components or running base.Awake.
        /// </summary>
        protected override void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError("GainedCurrencyAnimScreen: Instance already exists on GameObject: " + this.gameObject.name);
                return;
            }

            UpdateComponentsWithID();

            base.Awake();
        }

        protected void Start()
        {
            // Builds or trims the pools once at start, leaving every pooled indicator inactive in
            // play mode.
            InitializeIndicators();
        }
        #endregion

        /// <summary>
        /// Sorts all live indicators by TimeToApproachEndTarget ascending and assigns sibling
        /// indices 0, 1, 2 in that order; in a Canvas later siblings draw on top, so indicators
        /// that arrive later are drawn over those arriving sooner.
        /// </summary>
        private void SortIndicators()
        {
            var indicators = new List<GainedCurrencyAnimIndicator>();
            _IndicatorsBursts.ForEach(b => indicators.AddRange(b._Indicators));
            indicators.Sort((a, b) => a.TimeToApproachEndTarget.CompareTo(b.TimeToApproachEndTarget));
            for (Int32 i = 0; i < indicators.Count; ++i)
            {
                indicators[i].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Soft bursts come first and the hard burst, if any, is appended; the result can be empty.
        /// </summary>
        private List<CurrencyBurst> InitializeCurrencyBursts(SoftCurrency softCurrency, Int32 hardCurrency, List<Transform> softCurrencyStartPoints, Transform hardCurrencyStartPoint)
        {
            List<CurrencyBurst> bursts = InitializeSoftCurrencyBursts(softCurrency, softCurrencyStartPoints);

            CurrencyBurst hcBurst = InitializeHardCurrencyBurst(hardCurrency, hardCurrencyStartPoint);
            if (hcBurst != null)
            {
                bursts.Add(hcBurst);
            }
            return bursts;
        }

        /// <summary>
        /// Returns null for an amount of zero or less.
        /// </summary>
        private CurrencyBurst InitializeHardCurrencyBurst(Int32 hardCurrencyCount, Transform startPoint)
        {
            CurrencyBurst burst = null;
            if (hardCurrencyCount > 0)
            {
                burst = InitializeCurrencyBurst(_HardCurrencyIndicatorsHandler, hardCurrencyCount, startPoint, GetTargetForHC());
                if (Application.isPlaying) // In edit mode, we don't want to freeze currency
                {
                    burst.FreezeCurrency(hardCurrencyCount);
                }
            }
            return burst;
        }
        private List<CurrencyBurst> InitializeSoftCurrencyBursts(SoftCurrency softCurrency, List<Transform> startPoints)
        {
            var bursts = new List<CurrencyBurst>();
            for (UInt32 i = 0; i < SoftCurrency.Count; ++i)
            {
                SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
                // A null or empty list gives every type a null start point; otherwise the list is
                // indexed by each type's integer value, so it needs an entry for every soft
                // currency type.
                Transform startPoint = (startPoints.IsEmptyOrNull() ? null : startPoints[(Int32)i]);
                CurrencyBurst burst = InitializeSoftCurrencyBurst(softCurrencyType, softCurrency[softCurrencyType], startPoint);
                if (burst != null)
                {
                    bursts.Add(burst);
                }
            }
            return bursts;
        }
        /// <summary>
        /// Uses this type's pool and its status bar icon as end target, and freezes only this one
        /// type's amount.
        /// </summary>
        private CurrencyBurst InitializeSoftCurrencyBurst(SoftCurrencyType softCurrencyType, Int32 softCurrencyCount, Transform startPoint)
        {
            CurrencyBurst burst = null;
            if (softCurrencyCount > 0)
            {
                burst = InitializeCurrencyBurst(_SoftCurrencyIndicatorsHandler[(Int32)softCurrencyType], softCurrencyCount, startPoint, GetTargetForSC(softCurrencyType));
                if (Application.isPlaying) // In edit mode, we don't want to freeze currency
                {
                    burst.FreezeCurrency(softCurrencyType, softCurrencyCount);
                }
            }
            return burst;
        }

        /// <summary>
        /// Same pattern as the currency bursts, with the experience pool, the level icon as target
        /// and the experience indicator frozen instead.
        /// </summary>
        private ExperienceBurst InitializeExperienceBurst(Int32 experienceGained, Transform startPoint)
        {
            ExperienceBurst burst = null;
            if (experienceGained > 0)
            {
                burst = InitializeCurrency(new ExperienceBurst(), _ExperienceIndicatorsHandler, experienceGained, startPoint, GetTargetForExperience()) as ExperienceBurst;
                if (Application.isPlaying) // In edit mode, we don't want to freeze currency
                {
                    burst.FreezeExperiences(experienceGained);
                }
            }
            return burst;
        }

        private CurrencyBurst InitializeCurrencyBurst(CurrencyIndicatorsHandler indicatorHandler, Int32 currencyCount, Transform startTarget, Transform endTarget)
        {
            return InitializeCurrency(new CurrencyBurst(), indicatorHandler, currencyCount, startTarget, endTarget) as CurrencyBurst;
        }

        /// <summary>
        /// Shared setup for every burst. The count is clamped to the handler's _MaxIndicators, so
        /// the number of flying indicators is capped rather than matching the amount. Example: 40
        /// gained with a max of 15 spawns 15 indicators; 0 or less returns null and adds no burst.
        /// </summary>
        private BurstBase InitializeCurrency(BurstBase burstBase, CurrencyIndicatorsHandler indicatorHandler, Int32 currencyCount, Transform startTarget, Transform endTarget)
        {
            BurstBase burst = null;
            currencyCount = Mathf.Clamp(currencyCount, 0, indicatorHandler._MaxIndicators);
            if (currencyCount > 0)
            {
                burst = burstBase;
                // This subscription is how a finished burst removes itself from _IndicatorsBursts.
                burst._OnCurrencyBurstFinished += OnIndicatorsBurstFinished;
                // Drops pool entries whose objects were destroyed before searching for a free one.
                indicatorHandler.PrepareIndicators();
                for (Int32 i = 0; i < currencyCount; ++i)
                {
                    GainedCurrencyAnimIndicator indicator = indicatorHandler.GetIndicator();
                    burst._Indicators.Add(indicator);
                    indicator.gameObject.SetActive(true);
                    indicator.transform.SetParent(_IndicatorsParent, worldPositionStays: false);
                    // Each indicator reports back to its own burst's OnIndicatorAnimationFinished,
                    // which counts arrivals.
                    indicator.Initialize(startTarget, endTarget, burst.OnIndicatorAnimationFinished);
                }

                _IndicatorsBursts.Add(burst);
            }
            return burst;
        }

        /// <summary>
        /// Called by a burst after its last indicator finishes, or at once when it started with
        /// none.
        /// </summary>
        private void OnIndicatorsBurstFinished(BurstBase currencyBurt)
        {
            _IndicatorsBursts.Remove(currencyBurt);
            CheckScreenState();
        }

        /// <summary>
        /// Opens when bursts exist but the screen is neither opened nor opening, and closes when
        /// none exist but it is; when the two agree nothing changes, so repeated calls have no
        /// effect.
        /// </summary>
        private void CheckScreenState()
        {
            Boolean charactersExist = _IndicatorsBursts.Count != 0;
            if (IsOpenedOrOpening != charactersExist)
            {
                if (charactersExist)
                {
                    OpenScreen();
                }
                else
                {
                    CloseScreen();
                }
            }
        }

        [Serializable]
        private class CurrencyIndicatorsHandlerList : ArrayWrapperBase<CurrencyIndicatorsHandler> { }

        /// <summary>
        /// Pool of indicator instances for one currency; an inactive object counts as free, so
        /// deactivating an indicator returns it to the pool.
        /// </summary>
        [Serializable]
        private class CurrencyIndicatorsHandler
        {
            [SerializeField]
            public GainedCurrencyAnimIndicator _IndicatorPrefab;
            [SerializeField]
            public Int32 _MaxIndicators = 15;
            [SerializeField, HideInInspector]
            public List<GainedCurrencyAnimIndicator> _Indicators = new List<GainedCurrencyAnimIndicator>();

            public void PrepareIndicators()
            {
                _Indicators.RemoveAll(i => i == null);
            }
            /// <summary>
            /// Rebuilds the pool to exactly _MaxIndicators. Example: 12 live entries with a max of
            /// 15 instantiates 3 from the prefab; 18 destroys the last 3 immediately.
            /// </summary>
            public void InitializeIndicators(Transform parent)
            {
                _Indicators.RemoveAll(i => i == null);

                _Indicators.ForEach(i => i.gameObject.SetActive(false));
                while (_Indicators.Count < _MaxIndicators)
                {
                    var instance = OurPrefabUtils.Instatiate(_IndicatorPrefab.gameObject) as GameObject;
                    _Indicators.Add(instance.GetComponent<GainedCurrencyAnimIndicator>());
                }
                while (_Indicators.Count > _MaxIndicators)
                {
                    GameObject.DestroyImmediate(_Indicators.Last().gameObject);
                    _Indicators.RemoveLast();
                }
                if (!Application.isPlaying)
                {
                    _Indicators.ForEach(i => i.Initialize(null, null, null));
                }
                _Indicators.ForEach(i => i.transform.SetParent(parent, worldPositionStays: false));
                // Left active outside play mode; in play mode they start inactive and are
                // therefore free for GetIndicator.
                _Indicators.ForEach(i => i.gameObject.SetActive(!Application.isPlaying));
            }
            /// <summary>
            /// Returns the first inactive pooled indicator; when all are in use it instantiates one
            /// more and keeps it, so the pool can grow past _MaxIndicators. The caller activates
            /// it.
            /// </summary>
            public GainedCurrencyAnimIndicator GetIndicator()
            {
                var indicator = _Indicators.Find(i => !i.gameObject.activeSelf);
                if (indicator == null)
                {
                    var instance = OurPrefabUtils.Instatiate(_IndicatorPrefab.gameObject) as GameObject;
                    indicator = instance.GetComponent<GainedCurrencyAnimIndicator>();
                    _Indicators.Add(indicator);
                }
                return indicator;
            }
        }

        /// <summary>
        /// One animation request: it owns its indicators, counts their arrivals, releases the held
        /// amount on the first arrival and reports completion after the last.
        /// </summary>
        private abstract class BurstBase
        {
            public Action<BurstBase> _OnCurrencyBurstFinished;

            public List<GainedCurrencyAnimIndicator> _Indicators = new List<GainedCurrencyAnimIndicator>();
            private Int32 _FinishedAnimations;

            public void StartAnimation()
            {
                _FinishedAnimations = 0;
                _Indicators.ForEach(i => i.AnimateExplode());
                // A burst with no indicators would never get an arrival callback, so it unfreezes
                // and reports itself finished immediately.
                if (_Indicators.Count == 0)
                {
                    UnfreezeCurrency();
                    if (_OnCurrencyBurstFinished != null) _OnCurrencyBurstFinished(this);
                }
            }

            public void OnIndicatorAnimationFinished(GainedCurrencyAnimIndicator icon)
            {
                // Deactivating returns the indicator to its handler's pool.
                icon.gameObject.SetActive(false);
                ++_FinishedAnimations;
                // The held amount is released on the first arrival, not the last. Example: with 15
                // indicators the value is unfrozen at arrival 1 and the burst finishes at arrival
                // 15.
                if (_FinishedAnimations == 1)
                {
                    UnfreezeCurrency();
                }
                if (_FinishedAnimations == _Indicators.Count && _OnCurrencyBurstFinished != null)
                {
                    _OnCurrencyBurstFinished(this);
                }
            }

            protected abstract void UnfreezeCurrency();
        }
        /// <summary>
        /// Passes amounts to every currency value indicator: the burst's own amount for its
        /// currency and zero for the rest; unfreezing passes the same amounts back.
        /// </summary>
        private class CurrencyBurst : BurstBase
        {
            private Int32 _FrozenHardCurrency;
            private SoftCurrency _FrozenSoftCurrency = new SoftCurrency();

            public void FreezeCurrency(Int32 hardCurrency)
            {
                // Resetting both fields limits a burst to one currency, so a later call replaces
                // the held amounts instead of adding to them.
                _FrozenSoftCurrency = new SoftCurrency();
                _FrozenHardCurrency = hardCurrency;

                FreezeCurrency();
            }
            public void FreezeCurrency(SoftCurrencyType softCurrencyType, Int32 softCurrency)
            {
                _FrozenSoftCurrency = new SoftCurrency();
                _FrozenHardCurrency = 0;
                _FrozenSoftCurrency[softCurrencyType] = softCurrency;

                FreezeCurrency();
            }
            private void FreezeCurrency()
            {
                // Every soft type is passed, with zero for the types this burst does not carry.
                GainedCurrencyAnimScreen.GetHCValueIndicator().FreezeValue(_FrozenHardCurrency);
                for (UInt32 i = 0; i < SoftCurrency.Count; ++i)
                {
                    SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
                    GainedCurrencyAnimScreen.GetSCValueIndicator(softCurrencyType).FreezeValue(_FrozenSoftCurrency[softCurrencyType]);
                }
            }

            protected override void UnfreezeCurrency()
            {
                GainedCurrencyAnimScreen.GetHCValueIndicator().UnfreezeValue(_FrozenHardCurrency);
                for (UInt32 i = 0; i < SoftCurrency.Count; ++i)
                {
                    SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
                    GainedCurrencyAnimScreen.GetSCValueIndicator(softCurrencyType).UnfreezeValue(_FrozenSoftCurrency[softCurrencyType]);
                }
            }
        }

        /// <summary>
        /// Holds the gained experience on the experience indicator until the burst's first
        /// indicator arrives.
        /// </summary>
        private class ExperienceBurst : BurstBase
        {
            private Int32 _FrozenExperiences;

            public void FreezeExperiences(Int32 experiences)
            {
                _FrozenExperiences = experiences;

                GainedCurrencyAnimScreen.GetExperienceIndicator().FreezeExperiences(_FrozenExperiences);
            }

            protected override void UnfreezeCurrency()
            {
                GainedCurrencyAnimScreen.GetExperienceIndicator().UnfreezeExperiences(_FrozenExperiences);
                // Cleared after release, so a second unfreeze would pass zero.
                _FrozenExperiences = 0;
            }
        }
    }
}
