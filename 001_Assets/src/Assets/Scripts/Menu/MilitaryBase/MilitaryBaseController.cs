/*
 * Switches the military base scene between its modes behind a fade. Assigning BaseMode fades out,
 * or proceeds at once if already faded, clears grid emplacements, waits 0.1 seconds, then either
 * raises OnBaseModeChanged or, for an opponent preview with no opponents queued, first asks
 * CloudMultiplayer for opponents. BaseModeChanged, subscribed in Awake, opens and closes the
 * screens for the new mode and fades back in. Opponents from matchmaking are kept in a list and
 * taken one at a time from its front. Start also decides whether to show the rate-us and gratitude
 * popups.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
/// <summary> Overall controller handling the base/defense modes. </summary>
public class MilitaryBaseController : MonoBehaviour
{
    /// <summary> The various modes of the military base. </summary>
    public enum MilitaryBaseMode
    {
        MilitaryBase,
        BaseDefense,
        OpponentDefensePreview
    }

    /// <summary> Callback delegate for when the base mode changes. </summary>
    public delegate void OnBaseModeChangedDelegate(MilitaryBaseMode newMode);
    /// <summary> Callback delegate for when matchmaking finishes. </summary>
    public delegate void OnMatchmakingFinishedDelegate(DalviVex.GCRetCode result);

    /// <summary> Set the base mode (will fade first). </summary>
    public MilitaryBaseMode BaseMode
    {
        get { return _BaseMode; }

        // The mode is stored before the fade starts because the later handlers read _BaseMode to
        // decide what to show.
        set
        {
            _BaseMode = value;
            StartBaseModeChangeFade();
        }
    }

    /// <summary> Callback when the base mode changes. </summary>
    public OnBaseModeChangedDelegate OnBaseModeChanged = delegate {};
    /// <summary> Callback when matchmaking finishes. </summary>
    public OnMatchmakingFinishedDelegate OnMatchmakingFinished = delegate {};

    private const string TAG = "MilitaryBaseController: ";

    private const string _SaveKeyGrattitudeRewardClaimed = "GrattitudeRewardClaimed";

    private MilitaryBaseMode _BaseMode;
    /// <summary>
    /// Opponents left from the last successful matchmaking; emptied on entering the base or defense
    /// modes, so the next preview matches again.
    /// </summary>
    private List<CloudMatchmakingPlayer> _MatchmakingOpponents = new List<CloudMatchmakingPlayer>();
    private CloudMatchmakingPlayer _CurrentMatchmakingOpponent;

    private static MilitaryBaseController _Instance;

    /// <summary> Get the instance of this controller. </summary>
    public static MilitaryBaseController Get()
    {
        return _Instance;
    }

    private void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
        }
        else
        {
            Debug.LogError(TAG + "Instance already exists!");
            return;
        }
            
        // Hooks the screen switching to its own event, so every mode change reaches
        // BaseModeChanged as well as outside listeners.
        OnBaseModeChanged += BaseModeChanged;

        if (CloudGameController.Get() != null)
        {
            CloudGameController.Get().KeepSessionAlive(false);
        }

        GameSaveController.Get().SetWriteToCloudStorageEnabled(true);
        GameSaveController.Get().StartSaveTimer();
    }

    private void Start()
    {
        if (RateApplicationController.Get().ShouldDisplayRateMeScreen)
        {
            UI.RateUsPopupScreen.Get().OpenScreen();
        }

        CheckShowGrattiduePopup();
    }

    private void BaseModeChanged(MilitaryBaseMode newMode)
    {
        if (newMode == MilitaryBaseMode.MilitaryBase)
        {
            UI.MilitaryBaseControllScreen.Get().OpenScreen();
            UI.MilitaryBaseActionButtonsScreen.Get().OpenScreen();
            UI.DefenseEditorStatusBarScreen.Get().CloseScreen();
            UI.PlayerStatusBarScreen.Get().OpenScreen();
            UI.DefenseEditorEditScreen.Get().CloseScreen();
            UI.DefenseEditorPreviewOpponentScreen.Get().CloseScreen();

            // Dropping the current and queued opponents here means a later switch to the preview
            // starts a fresh matchmaking request.
            _CurrentMatchmakingOpponent = null;
            _MatchmakingOpponents.Clear();
        }
        else if (newMode == MilitaryBaseMode.BaseDefense)
        {
            UI.MilitaryBaseControllScreen.Get().OpenScreen();
            UI.PlayerStatusBarScreen.Get().CloseScreen();
            UI.DefenseEditorStatusBarScreen.Get().OpenScreen();
            UI.DefenseEditorEditScreen.Get().OpenScreen();
            UI.DefenseEditorPreviewOpponentScreen.Get().CloseScreen();

            _CurrentMatchmakingOpponent = null;
            _MatchmakingOpponents.Clear();
        }
        else if (newMode == MilitaryBaseMode.OpponentDefensePreview)
        {
            // The preview screen receives the opponent picked by OnMatchmakingOpponentFound before
            // this event was raised.
            UI.DefenseEditorPreviewOpponentScreen.Get().OpenScreen(_CurrentMatchmakingOpponent);
            UI.DefenseEditorStatusBarScreen.Get().CloseScreen();
            UI.PlayerStatusBarScreen.Get().CloseScreen();
            UI.DefenseEditorEditScreen.Get().CloseScreen();
            UI.MilitaryBaseControllScreen.Get().CloseScreen();
            UI.SettingsScreen.Get().CloseScreen();
        }

        // deactivate building selection UI if any
        MilitaryBaseBuildingBase.DeactivateBuildingUI();

        // fade back in after mode is ready
        UI.FadeScreen.StartFadeIn(null, true);
        GameController.Get().ClearUnusedAssets();
    }

    private void StartBaseModeChangeFade()
    {
        // When the screen is already faded out the mode change runs at once instead of waiting for
        // a fade callback.
        if (UI.FadeScreen.IsFadedOut)
        {
            OnBaseModeFadeOutFinished();
        }
        else
        {
            UI.FadeScreen.FadeDelegates fadeResult = new UI.FadeScreen.FadeDelegates();
            fadeResult.OnFadeOut += OnBaseModeFadeOutFinished;

            UI.FadeScreen.StartFadeOut(fadeResult, true);
        }
    }

    private void OnBaseModeFadeOutFinished()
    {
        DefenseGrid.ClearGridEmplacements();
        // Invoke calls the method by its string name after 0.1 seconds, so renaming
        // OnBaseModeReadyToModeChange would stop mode changes from completing.
        Invoke("OnBaseModeReadyToModeChange", 0.1f);
    }

    private void OnBaseModeReadyToModeChange()
    {
        if (_BaseMode == MilitaryBaseMode.OpponentDefensePreview)
        {
            // With opponents still queued from an earlier search the next one is used without
            // another cloud request; otherwise the mode event waits for
            // MatchmakingFindOpponentsResponse.
            if (_MatchmakingOpponents.Count < 1)
            {
                Debug.Log(TAG + "Looking for matchmaking opponents...");

                CloudMultiplayer.Get().FindOpponents(MatchmakingFindOpponentsResponse);
            }
            else
            {
                OnMatchmakingOpponentFound();
                OnBaseModeChanged(MilitaryBaseController.Get()._BaseMode);
            }
        }
        else
        {
            OnBaseModeChanged(MilitaryBaseController.Get()._BaseMode);
        }
    }

    void RefundMatchmakingPrice()
    {
        // Gives back the next-opponent coin price as soft currency, reading NextOpponentPriceCoins
        // at refund time.
        int refundPrice = GameData.Get().PlayerDataHandler.NextOpponentPriceCoins;
        GameData.Get().PlayerDataHandler.AddSoftCurrency(new SoftCurrency(refundPrice, 0));
    }

    private void MatchmakingFindOpponentsResponse(
        DalviVex.GCRetCode code,
        List<CloudMatchmakingPlayer> players
    )
    {
        // On a failed request or an empty result the player sees a warning, the mode is set back
        // to BaseDefense, which runs a new fade cycle, and the price is refunded;
        // OnMatchmakingFinished is raised only on success.
        if (code != DalviVex.GCRetCode.Success)
        {
            UI.MessageBoxScreen.ShowMessage(
                Localisation.Get().GetString("MATCHMAKING_FAILED"),
                Our.UI.MessageBoxScreen.MessageIconType.Warning
            );

            Debug.LogError(TAG + "Matchmaking failed!");
            BaseMode = MilitaryBaseMode.BaseDefense;
            RefundMatchmakingPrice();
        }
        else
        {
            if (players.Count == 0)
            {
                UI.MessageBoxScreen.ShowMessage(
                    Localisation.Get().GetString("NO_OPPONENT_FOUND_TRY_LATER"),
                    Our.UI.MessageBoxScreen.MessageIconType.Warning
                );

                BaseMode = MilitaryBaseMode.BaseDefense;
                RefundMatchmakingPrice();
            }
            else
            {
                // The returned list itself is kept and consumed from its front.
                _MatchmakingOpponents = players;

                OnMatchmakingOpponentFound();

                // inform about finish
                OnMatchmakingFinished(code);
                // inform about mode change
                OnBaseModeChanged(MilitaryBaseController.Get()._BaseMode);
            }
        }
    }

    void OnMatchmakingOpponentFound()
    {
        // Moves the first queued opponent into _CurrentMatchmakingOpponent; both callers only
        // reach this with at least one opponent queued.
        _CurrentMatchmakingOpponent = _MatchmakingOpponents[0];
        _MatchmakingOpponents.RemoveAt(0);
        Debug.Log(TAG + "Matchmaking succeeded!");
    }

    private void OnDestroy()
    {
        OnBaseModeChanged -= BaseModeChanged;

        _CurrentMatchmakingOpponent = null;
        _MatchmakingOpponents = null;
    }

    void CheckShowGrattiduePopup()
    {
        // The popup shows only when game data is initialized, mission "1.4" exists with a star
        // result above zero, the save is ready, and the flag under _SaveKeyGrattitudeRewardClaimed
        // is still 0.
        if (GameData.Get().DataInitialized)
        {
            var mission = GameData.Get().MissionDatabaseHandler.FindMissionData("1.4");
            if (mission != null)
            {
                if (mission.GetPlayerStarResult() > 0 && GameSaveController.Get().IsGameSaveReady)
                {
                    int claimed = GameSaveController.Get().GetInt(_SaveKeyGrattitudeRewardClaimed, 0);
                    if (claimed == 0)
                    {
                        UI.GrattitudePopupScreen.Get().OpenScreen();
                        UI.GrattitudePopupScreen.Get().ClaimReward += ClaimGrattitudeReward;
                    }
                }
            }
        }
    }

    void ClaimGrattitudeReward()
    {
        // Unsubscribes first so one claim grants the reward once, then adds the configured coins,
        // resources and hard currency and saves the flag as 1 so the popup is not offered again.
        Our.UI.GrattitudePopupScreen.Get().ClaimReward -= ClaimGrattitudeReward;
        PlayerDataHandler dataHandler = GameData.Get().PlayerDataHandler;
        dataHandler.AddCoins(dataHandler._GrattitudeReward._Coins);
        dataHandler.AddResources(dataHandler._GrattitudeReward._Resources);
        dataHandler.AddHardCurrency(dataHandler._GrattitudeReward._HardCurrency);

        GameSaveController.Get().SetInt(_SaveKeyGrattitudeRewardClaimed, 1);
    }
}
}
