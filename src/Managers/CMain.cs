/*
 * Declares a reactive contract tree. The root contract exposes item and mission data as output
 * properties and two input commands that toggle in-game managers and systems. It also holds three
 * nested contracts, for scene loading, menu scenarios and game scenarios, which Initialize fetches
 * through GetSub and publishes as properties.
 */
using SyvaNix.SomethingIO.Data;
using Common;
using UniRx;


namespace SyvaNix.SomethingIO.Managers
{
    public class CMain : Contract<CMain>
    {
        [Output] public CMenuScenarios MenuScenarios { get; private set; }
        [Output] public CGameScenarios GameScenarios { get; private set; }
        [Output] public CScenes Scenes { get; private set; }

        [Output] public readonly ReactiveProperty<ItemsData> ItemsData = new ReactiveProperty<ItemsData>();

        [Output] public readonly ReactiveProperty<MissionsData> MissionsData = new ReactiveProperty<MissionsData>();

        [Input] public readonly ReactiveCommand<bool> SetIngameManagersActive = new ReactiveCommand<bool>();

        [Input] public readonly ReactiveCommand<bool> SetIngameSystemsActive = new ReactiveCommand<bool>();

        /// <summary>
        /// The three sub-contract properties stay null until this runs, so code that reads Scenes,
        /// MenuScenarios or GameScenarios needs Initialize to have completed first.
        /// </summary>
        protected override void Initialize()
        {
            Scenes = GetSub<CScenes>();
            MenuScenarios = GetSub<CMenuScenarios>();
            GameScenarios = GetSub<CGameScenarios>();
        }

        public class CScenes : Contract<CScenes>
        {
            /// <summary>
            /// Load takes the scene to load as input; OnBeginLoading and OnEndLoading report a
            /// Scenes value, and Progress reports loading progress as a float.
            /// </summary>
            [Input] public readonly ReactiveCommand<Scenes> Load = new ReactiveCommand<Scenes>();
            [Output] public readonly ReactiveCommand<Scenes> OnBeginLoading = new ReactiveCommand<Scenes>();
            [Output] public readonly ReactiveProperty<float> Progress = new ReactiveProperty<float>();
            [Output] public readonly ReactiveCommand<Scenes> OnEndLoading = new ReactiveCommand<Scenes>();
        }

        public class CMenuScenarios : Contract<CMenuScenarios>
        {
            [Input] public readonly ReactiveCommand<LoadMenuReferrer> Load = new ReactiveCommand<LoadMenuReferrer>();
        }

        public class CGameScenarios : Contract<CGameScenarios>
        {
            [Input] public readonly ReactiveCommand LoadGame = new ReactiveCommand();
            [Input] public readonly ReactiveCommand<bool> MatchEnded = new ReactiveCommand<bool>();
        }
    }
}
