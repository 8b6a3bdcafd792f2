/*
 * Each frame, compares every alive player's points with the level thresholds in config and moves
 * the player up or down one level, raising the shared level-changed event on each change. The loop
 * starts only after the match manager has resolved. A player far past a threshold climbs one level
 * per frame.
 */
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    using Components;

    public class LevelUpSystem : MonoBehaviour
    {
        private CConfig _config;
        private CompositeDisposable _disposables = new CompositeDisposable();
        private CMatchManager       _match;

        private async void OnEnable()
        {
            _config = App.Common.Resolve<CConfig>();
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            
            Observable.EveryUpdate().Subscribe(a => CheckLevels()).AddTo(_disposables);
        }

        private void OnDisable()
        {
            _disposables.Clear();
        }
        
        private void CheckLevels()
        {
            foreach (var item in _match.AllPlayers)
            {
                if(!item.IsAlive.Value) continue;
                
                // The length check keeps the top level from reading past the array. With
                // thresholds [0, 100, 250], a level 0 player with 260 points reaches level 1 this
                // frame and level 2 on the next.
                if(item.Level.Value < _config.Core.PlayersConfig.Levels.Length - 1 
                && item.Points.Value >= _config.Core.PlayersConfig.Levels[item.Level.Value + 1].Points)
                    MakeLevelUp(item);
                else if(item.Points.Value < _config.Core.PlayersConfig.Levels[item.Level.Value].Points
                     && item.Level.Value > 0)
                    MakeLevelDown(item);
            }
        }

        private void MakeLevelUp(PlayerInfoComponent player)
        {
            player.Level.Value += 1;
            App.SharedEvents.OnAnyPlayerLevelChanged.Execute();
        }

        private void MakeLevelDown(PlayerInfoComponent player)
        {
            player.Level.Value -= 1;
            App.SharedEvents.OnAnyPlayerLevelChanged.Execute();
        }
    }
}
