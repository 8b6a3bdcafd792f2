/*
 * Declares the player contract. Its input commands set up a player from a GameObject, create bots
 * by type or from an array of difficulties, signal the end of a match and set the last match
 * result. Its outputs expose the latest result, the local player's info component and a reactive
 * collection of bot AI components.
 */
using UnityEngine;
using UniRx;
using Common;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Cloud;
using UnityEngine.Networking;

namespace SyvaNix.SomethingIO.Managers
{
public class CPlayerManager : Contract<CPlayerManager>
{
    /// <summary>
    /// Unlike the other members, this has no initializer, so it stays null until something assigns
    /// it.
    /// </summary>
    [Output]
    public ReadOnlyReactiveProperty<PlayerMatchResult> LastMatchResults;

    [Input]
    public readonly ReactiveCommand<GameObject> InitPlayer = new ReactiveCommand<GameObject>();
    [Input]
    public readonly ReactiveCommand<BotTypeData> CreateBotPlayersByType = new ReactiveCommand<BotTypeData>();
    [Input]
    public readonly ReactiveCommand<BotDifficulty[]> CreateBotsByDifficulties = new ReactiveCommand<BotDifficulty[]>();
    [Input]
    public readonly ReactiveCommand OnMatchEnded = new ReactiveCommand();
    [Input]
    public readonly ReactiveCommand<PlayerMatchResult> SetLastMatchResult = new ReactiveCommand<PlayerMatchResult>();

    [Output]
    public readonly ReactiveProperty<PlayerInfoComponent> SelfPlayer = new ReactiveProperty<PlayerInfoComponent>();
    [Output]
    public readonly ReactiveCollection<BotAiComponent> AllBots = new ReactiveCollection<BotAiComponent>();
}
}
