/*
 * Declares a user data contract made only of UniRx reactive fields, with no methods. Fields tagged
 * Contract.Output hold current values such as settings, profile strings, scores, flags and the
 * selected map and mode. Fields tagged Contract.Input are commands and values that other code
 * pushes in by calling Execute or setting Value. This class wires no handlers of its own to any of
 * them.
 */
using UniRx;
using UnityEngine;
using Common;

namespace SyvaNix.SomethingIO.Managers
{
    public class CUserDataManager : Contract<CUserDataManager>
    {
        /// <summary>
        /// Unlike the other outputs, this one is neither readonly nor initialized here, so it holds
        /// null until something assigns it and must not be subscribed to before then.
        /// </summary>
        [Contract.Output] public ReadOnlyReactiveProperty<int> SoftCurrency;
        /// <summary>
        /// Readonly outputs keep one instance for the object's lifetime, so subscriptions stay
        /// attached and every change goes through Value; each starts at its type's default.
        /// </summary>
        [Contract.Output] public readonly IntReactiveProperty SoundSetting = new IntReactiveProperty();
        [Contract.Output] public readonly IntReactiveProperty MusicSetting = new IntReactiveProperty();
        [Contract.Output] public readonly IntReactiveProperty VibrationSetting = new IntReactiveProperty();
        [Contract.Output] public readonly IntReactiveProperty QualitySetting = new IntReactiveProperty();
        [Contract.Output] public readonly StringReactiveProperty CrestID = new StringReactiveProperty();
        [Contract.Output] public readonly StringReactiveProperty PlayerName = new StringReactiveProperty();
        [Contract.Output] public readonly StringReactiveProperty SkinID = new StringReactiveProperty();
        [Contract.Output] public readonly IntReactiveProperty Highscore = new IntReactiveProperty();
        [Contract.Output] public readonly IntReactiveProperty HighscoreSingle = new IntReactiveProperty();
        [Contract.Output] public readonly IntReactiveProperty IndexColorOfFifthDayBox = new IntReactiveProperty();
        [Contract.Output] public readonly BoolReactiveProperty FirstMatchPlayed = new BoolReactiveProperty();
        [Contract.Output] public readonly BoolReactiveProperty InformedAboutDailyReward = new BoolReactiveProperty();
        [Contract.Output] public readonly BoolReactiveProperty InformedAboutGameplay = new BoolReactiveProperty();
        [Contract.Output] public readonly BoolReactiveProperty ComicsViewed = new BoolReactiveProperty();
        [Contract.Output] public readonly StringReactiveProperty Timestamp = new StringReactiveProperty();
        /// <summary>
        /// This is the only output created with a non-default starting value, so it reads true
        /// until something sets it otherwise.
        /// </summary>
        [Contract.Output] public readonly BoolReactiveProperty ShowAds = new BoolReactiveProperty(true);
        [Contract.Output] public readonly BoolReactiveProperty PlayerGaveRating = new BoolReactiveProperty();
        [Contract.Output] public readonly IntReactiveProperty NextRequestAboutRateUs = new IntReactiveProperty();
        [Contract.Output] public readonly BoolReactiveProperty ShowButtonsInMainMenu = new BoolReactiveProperty();
        [Contract.Output] public readonly IntReactiveProperty DifficultyLevel = new IntReactiveProperty();
        [Contract.Output] public readonly ReactiveProperty<Scenes> SelectedMap = new ReactiveProperty<Scenes>();
        [Contract.Output] public readonly ReactiveProperty<GameModes> SelectedMode = new ReactiveProperty<GameModes>();
        /// <summary>
        /// Parameterless commands carry UniRx's Unit, so subscribers learn only that Execute was
        /// called and receive no data.
        /// </summary>
        [Contract.Input] public readonly ReactiveCommand SaveUserData = new ReactiveCommand();
        [Contract.Input] public readonly ReactiveCommand SaveSettings = new ReactiveCommand();
        [Contract.Input] public readonly ReactiveCommand GetBattleReward = new ReactiveCommand();
        [Contract.Input] public readonly ReactiveCommand GetAdIncreasedBattleReward = new ReactiveCommand();
        [Contract.Input] public readonly ReactiveCommand GetDailyReward = new ReactiveCommand();
        [Contract.Input] public readonly ReactiveCommand GetAdIncreasedDailyReward = new ReactiveCommand();
        [Contract.Input] public readonly ReactiveCommand AddVictory = new ReactiveCommand();
        [Contract.Input] public readonly ReactiveCommand AddDefeat = new ReactiveCommand();
        /// <summary>
        /// These commands hand the chosen GameModes or Scenes value to subscribers; SelectedMode
        /// and SelectedMap are separate properties that change only when some code sets their
        /// Value.
        /// </summary>
        [Contract.Input] public readonly ReactiveCommand<GameModes> SelectMode = new ReactiveCommand<GameModes>();
        [Contract.Input] public readonly ReactiveCommand<Scenes> SelectMap = new ReactiveCommand<Scenes>();

        /// <summary>
        /// These inputs hold a value rather than fire an event: a new subscriber gets the current
        /// value at once, and setting an equal value again sends no notification.
        /// </summary>
        [Contract.Input] public readonly IntReactiveProperty addCurrecy = new IntReactiveProperty();
        [Contract.Input] public readonly IntReactiveProperty _userSoftCurrency = new IntReactiveProperty();
    }
}
