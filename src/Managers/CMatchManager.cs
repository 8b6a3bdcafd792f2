/*
 * Declares the match's shared state as a contract. It has per-key storages and flat collections of
 * players and foods, match results, the match state and a reactive tick counter. It also has a
 * nested stats sub-contract that Initialize fetches through GetSub.
 */
using SyvaNix.SomethingIO.Components;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class CMatchManager : Contract<CMatchManager>
    {
        /// <summary>
        /// A plain array, unlike the reactive members, so assigning or changing it raises no
        /// notifications.
        /// </summary>
        public FoodInfoComponent[] AllFoodsCached;

        /// <summary>
        /// This stays null until Initialize runs, because it is only set there.
        /// </summary>
        public CMatchStats MatchStats { get; private set; }

        protected override void Initialize()
        {
            MatchStats = GetSub<CMatchStats>();
        }

        public class CMatchStats : Contract<CMatchStats>
        {
            /// <summary>
            /// These counters are plain auto-properties, so updates to them are not observable the
            /// way the reactive members are.
            /// </summary>
            public int EatenByEnemy { get; set; }
            public int EatenEnemies { get; set; }

            public int HitFire { get; set; }
            public int HitFreeze { get; set; }
            public int HitBomb { get; set; }
            public int HitPoison { get; set; }
            public int FellHole { get; set; }
            public int EatEnergy { get; set; }
        }

        [Input] public readonly ReactiveCommand InitEntitiesStorage = new ReactiveCommand();

        [Output]
        public readonly ReactiveDictionary<int, ReactiveCollection<PlayerInfoComponent>> PlayersStorage =
            new ReactiveDictionary<int, ReactiveCollection<PlayerInfoComponent>>();

        [Output]
        public readonly ReactiveDictionary<int, ReactiveCollection<FoodInfoComponent>> FoodStorage =
            new ReactiveDictionary<int, ReactiveCollection<FoodInfoComponent>>();

        [Output] public readonly ReactiveCollection<PlayerInfoComponent> AllPlayers =
            new ReactiveCollection<PlayerInfoComponent>();

        [Output] public readonly ReactiveCollection<FoodInfoComponent> AllFoods =
            new ReactiveCollection<FoodInfoComponent>();

        [Output] public readonly ReactiveCollection<PlayerMatchResult> MatchResults =
            new ReactiveCollection<PlayerMatchResult>();

        /// <summary>
        /// Holds a single result in contrast to the MatchResults collection, and it notifies
        /// subscribers when it is replaced.
        /// </summary>
        [Output] public readonly ReactiveProperty<PlayerMatchResult> SelfMatchResults =
            new ReactiveProperty<PlayerMatchResult>();

        [Input] public readonly ReactiveCommand RunMatch = new ReactiveCommand();

        [Output] public readonly ReactiveProperty<MatchState> State = new ReactiveProperty<MatchState>();
        /// <summary>
        /// This is an int tick count, not seconds.
        /// </summary>
        [Output] public readonly ReactiveProperty<int> RemainingTicks = new ReactiveProperty<int>();
    }
}
