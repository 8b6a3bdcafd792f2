/*
 * Shows the local player's level and the progress toward the next level. BindingInfo waits for the
 * player manager, then subscribes to point, level and skin changes. SetLevel sets the point range
 * of the current level, ShowProgress maps points into that range as the bar fill, and
 * ClearDisposables ends the subscriptions.
 */
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIPlayerInfo : MonoBehaviour
    {
        [SerializeField] private Text _playerLevelText;
        [SerializeField] private Image _progressBackImage;
        [SerializeField] private Image _progressFillImage;

        private readonly CompositeDisposable _disposables = new CompositeDisposable(); 
        
        private int _pointsForNextLvl;
        private int _pointsDelta;
        private int _pointsStarted;
        private int _lastPoints;
        private int _level;
        private CConfig _settings;

        /// <summary>
        /// Because this is async void, callers cannot await it, so the subscriptions start only
        /// once the player manager resolves.
        /// </summary>
        public async void BindingInfo()
        {
            PlayerInfoComponent selfPlayer = (await App.Common.ResolveAsync<CPlayerManager>()).SelfPlayer.Value;
            _settings = App.Common.Resolve<CConfig>();

            selfPlayer.Points.Subscribe(ShowProgress).AddTo(_disposables);
            selfPlayer.Level.Subscribe(SetLevel).AddTo(_disposables);
            selfPlayer.SkinType.Subscribe(_ => SetPointsForFirstLvlUp()).AddTo(_disposables);
        }

        public void ClearDisposables()
        {
            _disposables.Clear();
        }

        private void SetPointsToNextLevel(int currentLvlPoints, int nextLvlPoints, bool maxLvl = false)
        {
            if (maxLvl)
            {
                _progressBackImage.enabled = false;
                _progressFillImage.enabled = false;
                return;
            }

            _pointsForNextLvl = nextLvlPoints;
            _pointsStarted = currentLvlPoints;
            _pointsDelta = _pointsForNextLvl - currentLvlPoints;
            _progressFillImage.fillAmount = 0;
        }

        private void ShowProgress(int points)
        {
            // Once the top level has hidden the bar, point changes are ignored.
            if (!_progressFillImage.enabled)
            {
                return;
            }

            int pointsDelta = points - _pointsStarted;

            if (pointsDelta < 0)
            {
                pointsDelta = 0;
            }

            // Computes the fraction of the level's span that has been earned. With a start of 100
            // and a next level of 250, 175 points gives 75 of 150, so the fill is 0.5; points
            // below the start count as 0.
            float progress = (pointsDelta * 100f) / _pointsDelta;
            _progressFillImage.fillAmount = progress / 100f;
        }

        private void SetLevel(int level)
        {
            _level = level;
            // Levels are zero-based in the data but shown one-based.
            _playerLevelText.text = (level + 1).ToString();
            // The last entry in Levels has no next level, so the bar is hidden there.
            if (level < _settings.Core.PlayersConfig.Levels.Length - 1)
            {
                SetPointsToNextLevel(_settings.Core.PlayersConfig.Levels[level].Points, _settings.Core.PlayersConfig.Levels[level + 1].Points);
            }
            else
            {
                SetPointsToNextLevel(0, 0, true);
            }
        }

        private void SetPointsForFirstLvlUp()
        {
            _pointsStarted = 0;
            // After a skin change, progress restarts from zero toward the current level's point
            // value. For example, if 100 points are needed, 40 points gives a fill of 0.4.
            _pointsForNextLvl = _settings.Core.PlayersConfig.Levels[_level].Points;
            _pointsDelta = _pointsForNextLvl;
        }
    }
}
