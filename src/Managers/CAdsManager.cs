/*
 * Declares the ad endpoints of a Contract: Input commands that request interstitial, rewarded,
 * daily rewarded and banner actions, and Output values that publish rewarded-video state.
 */
using UniRx;
using UnityEngine;
using Common;

namespace SyvaNix.SomethingIO.Managers
{
  public class CAdsManager : Contract<CAdsManager>
  {

    /// <summary>
    /// Unlike the other members, this field is neither readonly nor initialized here, so it is null
    /// until something assigns it.
    /// </summary>
    [Output] public ReadOnlyReactiveProperty<bool> RewardedVideoFinished;

    [Input] public readonly ReactiveCommand TryShowInterstitial = new ReactiveCommand();
    [Input] public readonly ReactiveCommand TryShowRewarded = new ReactiveCommand();
    /// <summary>
    /// Each execution passes an int to subscribers.
    /// </summary>
    [Input] public readonly ReactiveCommand<int> TryShowDailyRewarded = new ReactiveCommand<int>();
    /// <summary>
    /// Starts false.
    /// </summary>
    [Output] public readonly BoolReactiveProperty IsRewardedAvailable = new BoolReactiveProperty();
    [Output] public readonly ReactiveCommand OnRewardedVideoClosed = new ReactiveCommand();
    [Output] public readonly ReactiveCommand OnRewardedVideoFinished = new ReactiveCommand();

    [Input] public readonly ReactiveCommand ShowBanner = new ReactiveCommand();
    [Input] public readonly ReactiveCommand HideBanner = new ReactiveCommand();

  }
}
