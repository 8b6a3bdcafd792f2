/*
 * Spreads bot AI checks over frames. On enable, bots are split into contiguous groups, one set for
 * food checks and one for player checks. Two coroutines then handle one group per frame each,
 * cycling through the groups. Group arrays are sized in Awake from the serialized counts, and the
 * counts are clamped to the bot total before filling. The coroutines start after a one-second
 * wait. Disabling empties the groups and the shared bot collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class BotSystem : MonoBehaviour
    {
        /// <summary>
        /// Number of food-check groups; a full pass over all bots takes this many frames.
        /// </summary>
        [SerializeField]
        private int FoodStatsUpdatePortionsCount = 5;
        [SerializeField]
        private int PlayerStatsUpdatePortionsCount = 2;

        private ReactiveCollection<BotAiComponent> _bots;
        private List<BotAiComponent>[] _foodStatsUpdatePortions;
        private List<BotAiComponent>[] _playerStatsUpdatePortions;

        private void Awake()
        {
            // Arrays are sized from the unclamped counts, and the loops later use only the clamped
            // count.
            _foodStatsUpdatePortions   = new List<BotAiComponent>[FoodStatsUpdatePortionsCount];
            _playerStatsUpdatePortions = new List<BotAiComponent>[PlayerStatsUpdatePortionsCount];
            for (var i = 0; i < _foodStatsUpdatePortions.Length; i++)
            {
                _foodStatsUpdatePortions[i] = new List<BotAiComponent>();
            }

            for (var i = 0; i < _playerStatsUpdatePortions.Length; i++)
            {
                _playerStatsUpdatePortions[i] = new List<BotAiComponent>();
            }
        }

        private async void OnEnable()
        {
            _bots = App.Common.Resolve<CPlayerManager>().AllBots;

            // With no bots, nothing is grouped and no coroutine starts.
            if (_bots.Count == 0)
            {
                return;
            }

            // Clamping shortens a pass but does not guarantee every group is filled. Example: 6
            // bots in 5 groups gives a group size of 2, filling groups 0 to 2 and leaving groups 3
            // and 4 empty.
            if (FoodStatsUpdatePortionsCount > _bots.Count)
            {
                FoodStatsUpdatePortionsCount = _bots.Count;
                Debug.LogWarning("FoodStatsUpdatePortionsCount cant be more than bots total count");
            }

            if (PlayerStatsUpdatePortionsCount > _bots.Count)
            {
                PlayerStatsUpdatePortionsCount = _bots.Count;
                Debug.LogWarning("PlayerStatsUpdatePortionsCount cant be more than bots total count");
            }

            // Example: 10 bots in 3 groups gives size 4, so bots 0 to 3 go to group 0, bots 4 to 7
            // to group 1 and bots 8 to 9 to group 2. The index i / size always stays below the
            // group count.
            var foodUpdatePortionSize   = Mathf.CeilToInt((float) _bots.Count / FoodStatsUpdatePortionsCount);
            var playerUpdatePortionSize = Mathf.CeilToInt((float) _bots.Count / PlayerStatsUpdatePortionsCount);
            _bots.For((b, i) => {
                _foodStatsUpdatePortions[i / foodUpdatePortionSize].Add(b);
                _playerStatsUpdatePortions[i / playerUpdatePortionSize].Add(b);
            });

            // The coroutines start only after this one-second wait resumes.
            await TimeSpan.FromSeconds(1);
            StartCoroutine("DispatchFoodStatsUpdate");
            StartCoroutine("DispatchPlayerStatsUpdate");
        }

        /// <summary>
        /// Clears AllBots itself, the same collection held in _bots. A later OnEnable therefore
        /// finds no bots and starts nothing unless that collection is refilled.
        /// </summary>
        private void OnDisable()
        {
            _foodStatsUpdatePortions.ForEach(portion => {
                portion.Clear();
            });

            _playerStatsUpdatePortions.ForEach(portion => {
                portion.Clear();
            });

            App.Common.Resolve<CPlayerManager>().AllBots.Clear();
        }

        private IEnumerator DispatchFoodStatsUpdate()
        {
            // enabled is checked only after a full pass over all groups.
            while (enabled)
            {
                for (var i = 0; i < FoodStatsUpdatePortionsCount; i++)
                {
                    _foodStatsUpdatePortions[i].ForEach(b => {
                        b.CheckFoodInRadius();
                    });
                    // Waits one frame between groups.
                    yield return null;
                }
            }
        }

        private IEnumerator DispatchPlayerStatsUpdate()
        {
            while (enabled)
            {
                for (var i = 0; i < PlayerStatsUpdatePortionsCount; i++)
                {
                    _playerStatsUpdatePortions[i].ForEach(b => {
                        b.CheckPlayersInRadius();
                    });
                    yield return null;
                }
            }
        }
    }
}
