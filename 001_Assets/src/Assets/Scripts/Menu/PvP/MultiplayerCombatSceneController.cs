/*
 * Runs a PvP combat scene either as an attack on a matchmade opponent's defenses or, when
 * GameController holds no matchmaking player, as an evaluation of the player's own defenses. For
 * real attacks, OnMissionEnd reports the outcome and battle stats to CloudMultiplayer, and
 * TriggerGameEnd holds back the result screen until the server's battle result arrives when
 * playing online. Callers raise the lootable emplacement counters through the two public methods,
 * and both counts are sent with the result.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace Our
{
public class MultiplayerCombatSceneController : CombatSceneController
{
    public CloudMultiplayer.BattleResult ServerBattleResult
    {
        get
        {
            return _ServerResponse;
        }        
    }

    public bool IsEvaluationOnly
    {
        get
        {
            return _IsEvaluationOnly;
        }
    }
    
    int _LootableEmplacementObjectsCount;
    int _DestroyedLootableEmplacementObjectsCount;
    CloudMultiplayer.BattleResult _ServerResponse;
    /// <summary>
    /// Defaults to true; Start sets the final value from whether a matchmaking player is present.
    /// </summary>
    protected bool _IsEvaluationOnly = true;
    
    public static MultiplayerCombatSceneController Get()
    {
        return (_Instance as MultiplayerCombatSceneController);
    }

    public static bool IsDefenseEvaluation()
    {
        MultiplayerCombatSceneController controller = (_Instance as MultiplayerCombatSceneController);
        if(controller != null && controller.IsEvaluationOnly)
        {
            return true;
        }
        return false;
    }

    protected override void Start()
    {
        base.Start();

        var matchamkingPlayer = GameController.Get().CurrentMatchmakingPlayer;
        if(matchamkingPlayer != null)
        {
            _IsEvaluationOnly = false;
            DefenseGrid.LoadDefenses(
                matchamkingPlayer.DefenseGrid, 
                matchamkingPlayer.EmplacementLevels);
        }
        else
        {
            _IsEvaluationOnly = true;
            DefenseGrid.LoadPlayerDefenses();
        }
    }

    void OnDestroy()
    {
        // Clearing the opponent makes the next load of this scene an evaluation unless a new
        // opponent is set.
        GameController.Get().CurrentMatchmakingPlayer = null;
    }
    
    protected override void OnMissionEnd(MissionEndAction action)
    {
        base.OnMissionEnd(action);

        if(IsEvaluationOnly)
        { 
            return;
        }

        bool isPlayerVictory = action.Result.EndState == EndGameResult.EndGameState.PlayerWon;
        // Reset so TriggerGameEnd waits for this battle's response rather than an earlier value.
        _ServerResponse = null; 
        
        JObject data = new JObject(
            new JProperty("objcount", _LootableEmplacementObjectsCount),
            new JProperty("dstrcount", _DestroyedLootableEmplacementObjectsCount),
            new JProperty("gatedmg", (int)(DestroyGateObjective.Get().GetRelativeDamage()*100f)),
            new JProperty("time", GetCurrentMissionTimeSeconds())
        );

        if (GameSaveController.Get().UseOfflineSave == true)
        {
             CloudMultiplayer.Get().EndGame(
                isPlayerVictory ? CloudMultiplayer.Result.Win : CloudMultiplayer.Result.Lost, 
                data,
                (code, raw) => { });
        }
        else
        {
            CloudMultiplayer.Get().EndGame(
                isPlayerVictory ? CloudMultiplayer.Result.Win : CloudMultiplayer.Result.Lost, 
                data, 
                (code, raw) =>
                {
                    if (code == DalviVex.GCRetCode.Success)
                    {
                        _ServerResponse = CloudMultiplayer.BattleResult.CreateFromJSON(raw as JObject);
                    }
                    else
                    { //in this case block everything and show connection issue message
                    // On failure the global event handler is enabled just long enough to report
                    // the code, then restored to its previous state.
                    bool eventsEnabled = Cloud.Get().GlobalEventHandlerEnabled;
                    if(eventsEnabled != true)
                    {
                        Cloud.Get().GlobalEventHandlerEnabled = true;
                    }
                    Cloud.Get().GlobalEventHandler(code, true);
                    Cloud.Get().GlobalEventHandlerEnabled = eventsEnabled;
                }
            });            
        }
    }
    
    protected override IEnumerator TriggerGameEnd()
    {
        if(GameSaveController.Get().UseOfflineSave == false && IsEvaluationOnly == false)
        {
            //wait until we get the response back from cloud
            while (_ServerResponse == null)
            {
                // Polls once per frame until the EndGame callback stores a parsed battle result.
                yield return null;
            }    
        }
        
        UI.GameplayScreen.Get().CloseScreen();
        UI.ResultScreen.Get().OpenScreen();
        // The vault-looted event is logged only for a server result of three or more stars.
        if (_ServerResponse != null && _ServerResponse.stars > 2)
        {
            GameplayEventLogger.Get().SendVaultLooted();
        }
    }

    public void OnLootableEmplacementObjectAdded()
    {
        _LootableEmplacementObjectsCount++;
    }
    public void OnLootableEmplacementObjectDestroyed()
    {
        _DestroyedLootableEmplacementObjectsCount++;
    }	
}
}
