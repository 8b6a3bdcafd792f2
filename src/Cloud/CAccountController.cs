/*
 * Declares a reactive contract with no logic of its own: five commands marked Input, carrying
 * values such as a crest ID, a player name or a match result, and five reactive properties marked
 * Output for display name, crest ID, two highscores and the check-in result. Nothing here links
 * commands to properties, so any effect comes from subscribers elsewhere.
 */
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Cloud
{
    public class CAccountController : Contract<CAccountController>
    {
        [Input] public readonly ReactiveCommand<string> UpdateCrestID = new ReactiveCommand<string>();
        [Input] public readonly ReactiveCommand<string> UpdatePlayerName = new ReactiveCommand<string>();
        [Input] public readonly ReactiveCommand CheckIn = new ReactiveCommand();
        [Input] public readonly ReactiveCommand<PF_MatchResult> ExecuteGetMatchReward = new ReactiveCommand<PF_MatchResult>();
        [Input] public readonly ReactiveCommand<bool> ExecuteGetDailyReward = new ReactiveCommand<bool>();

        [Output] public readonly StringReactiveProperty DisplayName = new StringReactiveProperty();
        [Output] public readonly StringReactiveProperty CrestID = new StringReactiveProperty();
        [Output] public readonly IntReactiveProperty Highscore = new IntReactiveProperty();
        [Output] public readonly IntReactiveProperty HighscoreSingle = new IntReactiveProperty();
        
        /// <summary>
        /// Starts at the default value of PF_CheckInResult until something assigns it.
        /// </summary>
        [Output] public readonly ReactiveProperty<PF_CheckInResult> CheckInResult = new ReactiveProperty<PF_CheckInResult>();
    }
}
