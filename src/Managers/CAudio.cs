/*
 * Declares the audio endpoints of a Contract. Each one is a parameterless ReactiveCommand marked
 * Input, and the file holds no logic. A caller runs one by calling Execute, which pushes Unit to
 * every current subscriber. The commands cover music (menu theme, game theme, stop) and cues for
 * interface and gameplay events.
 */
using UniRx;
using UnityEngine;
using Common;

namespace SyvaNix.SomethingIO.Managers
{
  public class CAudio : Contract<CAudio>
  {
    /// <summary>
    /// Each command is created once with the object, and readonly stops the field from being
    /// reassigned, so subscriptions made to it stay attached for the object's lifetime.
    /// </summary>
    [Input] public readonly ReactiveCommand PlayMenuTheme = new ReactiveCommand();
    [Input] public readonly ReactiveCommand PlayGameTheme = new ReactiveCommand();
    /// <summary>
    /// No canExecute source is given, so this command, like the others, can always be executed.
    /// </summary>
    [Input] public readonly ReactiveCommand StopMusic = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnRegularButtonPressed = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnWindowClose = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnGetGoodie = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnBuy = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnNotEnough = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnWindowSelfOpen = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnTabChange = new ReactiveCommand();
    /// <summary>
    /// Each Execute emits once, so every tick needs its own call.
    /// </summary>
    [Input] public readonly ReactiveCommand OnTimerTick = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnEatFood = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnEatPlayer = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnEatBooster = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnEatPoison = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnExplode = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnFire = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnFrize = new ReactiveCommand();
    [Input] public readonly ReactiveCommand OnApocalypseStarted = new ReactiveCommand();
    /// <summary>
    /// Subscribers added after an Execute do not receive that earlier value.
    /// </summary>
    [Input] public readonly ReactiveCommand OnApocalypseTick = new ReactiveCommand();

  }
}
