// Stand-in for the Supersonic (ironSource) rewarded-video SDK: Supersonic.Agent, SupersonicEvents, SupersonicError, SupersonicPlacement. No ad is ready unless a test provides one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SupersonicError
{
    private readonly int _Code;
    private readonly string _Description;

    public SupersonicError(int code, string description)
    {
        _Code = code;
        _Description = description;
    }

    public int getErrorCode() { return _Code; }
    public string getDescription() { return _Description; }
}

public class SupersonicPlacement
{
    private readonly string _RewardName;
    private readonly int _RewardAmount;

    public SupersonicPlacement(string rewardName, int rewardAmount)
    {
        _RewardName = rewardName;
        _RewardAmount = rewardAmount;
    }

    public string getRewardName() { return _RewardName; }
    public int getRewardAmount() { return _RewardAmount; }
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    internal static void InitSuccess() { onRewardedVideoInitSuccessEvent?.Invoke(); }
    internal static void InitFail(SupersonicError error) { onRewardedVideoInitFailEvent?.Invoke(error); }
    internal static void Opened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void Rewarded(SupersonicPlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    internal static void Closed() { onRewardedVideoAdClosedEvent?.Invoke(); }
}

public class Supersonic
{
    private static Supersonic _Agent = new Supersonic();

    private bool _Started;
    private string _AppKey;
    private readonly Queue<bool> _Ads = new Queue<bool>();

    public static Supersonic Agent { get { return _Agent; } }

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void RegisterReset()
    {
        EngineLoop.Resetting += () => _Agent = new Supersonic();
    }

    /// <summary>The ad network has a video to show; watchedToEnd says whether the viewer sits through it.</summary>
    public void ProvideAd(bool watchedToEnd)
    {
        _Ads.Enqueue(watchedToEnd);
    }

    public void start() { _Started = true; }
    public void validateIntegration() { Debug.Log("Supersonic: integration valid"); }
    public void reportAppStarted() { }
    public void shouldTrackNetworkState(bool track) { }

    public void initRewardedVideo(string appKey, string userId)
    {
        if (!_Started || string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(userId))
        {
            SupersonicEvents.InitFail(new SupersonicError(508, "Init failed: agent not started or app key / user id missing"));
            return;
        }
        _AppKey = appKey;
        SupersonicEvents.InitSuccess();
    }

    public bool isRewardedVideoAvailable()
    {
        return _AppKey != null && _Ads.Count > 0;
    }

    public void showRewardedVideo()
    {
        if (!isRewardedVideoAvailable())
        {
            return;
        }
        bool watchedToEnd = _Ads.Dequeue();
        // Opened, rewarded and closed all fire inside this call, in that order, with a fixed
        // reward of one "Virtual Item", whereas the SDK raises them later as the ad plays, with
        // the placement's own reward.
        SupersonicEvents.Opened();
        if (watchedToEnd)
        {
            SupersonicEvents.Rewarded(new SupersonicPlacement("Virtual Item", 1));
        }
        SupersonicEvents.Closed();
    }
}
