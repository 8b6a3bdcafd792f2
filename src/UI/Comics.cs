/*
 * Plays a sequence of comic panels across two pages. Each panel is shown in turn, and a UniRx
 * timer schedules the next one, with its delay read from the config's per-panel interval list.
 * ShowFirstPage hides every panel, resets to panel 0 and starts the chain. AutoShowNext then
 * advances the shared index, switches to the second page when the index reaches the configured
 * panel number, and closes the comics once the index passes the last panel. The next and skip
 * buttons dispose the pending timer before changing the index, and skipping also plays a rewind
 * animation while the panels are shown quickly.
 */
using System;
using System.Collections.Generic;
using App;
using SyvaNix.SomethingIO.Managers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class Comics : MonoBehaviour
    {
        [SerializeField]
        private Button _skipButton;
        [SerializeField]
        private Button _nextComicsButton;

        [SerializeField]
        private GameObject _filmRewindPanel;
        [SerializeField]
        private Animation _filmRewindAnim;

        [SerializeField]
        private GameObject _firstPage;
        [SerializeField]
        private GameObject _secondPage;
        /// <summary>
        /// Index of the current panel, shared by the timer chain and both button handlers; it can
        /// reach _comicsElems.Count once every panel has been shown.
        /// </summary>
        private int _currentComics;

        [SerializeField] 
        private List<UIBase> _comicsElems;
        [SerializeField] 
        private int _comicsNumberForSecondPage = 5;

        public Button NextComicsButton => _nextComicsButton;
        public Button SkipPageButton => _skipButton;

        private CUIManager _uiManager;
        private CConfig _config;
        /// <summary>
        /// Pending timer that will call AutoShowNext; each handler disposes it before scheduling a
        /// new one or closing.
        /// </summary>
        private IDisposable _timer;
        /// <summary>
        /// Set when _currentComics already points at the panel to show next, so the following
        /// AutoShowNext call skips its increment once.
        /// </summary>
        private bool _dontIncrement;

        
        private async void OnEnable()
        {
            _uiManager = await App.Common.ResolveAsync<CUIManager>();
            _config = await App.Common.ResolveAsync<CConfig>();
        }

        private async void AutoShowNext()
        {
            // Example: after a skip on the first page, the index is already 5 with this flag set,
            // so this call shows panel 5 rather than 6.
            if (!_dontIncrement)
                _currentComics++;
            else
                _dontIncrement = false;

            // Exact equality means the page switch happens only on the step that lands on this
            // index.
            if (_currentComics == _comicsNumberForSecondPage)
            {
                HideFilmRewind();
                _firstPage.SetActive(false);
                _secondPage.SetActive(true);
            }

            if (_currentComics >= _comicsElems.Count)
            {
                CloseComics();
                return;
            }
            
            await _comicsElems[_currentComics].Show();
            // The interval index matches the panel just shown, so IntervalsBetweenComics needs an
            // entry for each panel index reached.
            _timer = Observable.Timer(TimeSpan.FromSeconds(_config.Core.IntervalsBetweenComics[_currentComics]))
                .Subscribe((a) => AutoShowNext());
        }

        public void OnNextComicsButton()
        {
            _timer?.Dispose();
            // On the last panel (index Count - 1) a press closes the comics instead of advancing.
            if (_currentComics >= _comicsElems.Count - 1)
            {
                CloseComics();
                return;
            }
            AutoShowNext();
        }

        public async void OnSkipButton()
        {
            _timer?.Dispose();
            _filmRewindPanel.SetActive(true);
            _filmRewindAnim.Play();
            
            // Three cases: still on the first page, exactly at the page boundary, or partway
            // through the second page.
            if (_currentComics < _comicsNumberForSecondPage)
            {
                // SkipComics is async void and is not awaited, so the panels appear in the
                // background while the timer below is already scheduled. The timer's delay is the
                // interval of panel _comicsNumberForSecondPage - 1.
                SkipComics(0, _comicsNumberForSecondPage);
                _currentComics = _comicsNumberForSecondPage;
                _dontIncrement = true;
                
                _timer = Observable.Timer(TimeSpan.FromSeconds(
                        _config.Core.IntervalsBetweenComics[(_currentComics - 1)]))
                    .Subscribe((a) => AutoShowNext());
                return;
            }

            // Reached when the index already sits on the boundary, for example when a first skip
            // set it to 5 before its timer fired. Panel 5 is shown here, the index moves to 6, and
            // the flag makes the timer's call show panel 6.
            if (_currentComics == _comicsNumberForSecondPage)
            {
                HideFilmRewind();
                _firstPage.SetActive(false);
                _secondPage.SetActive(true);
                await _comicsElems[_currentComics].Show();
                _currentComics++;
                _dontIncrement = true;
                _timer = Observable.Timer(TimeSpan.FromSeconds(_config.Core.IntervalsBetweenComics[_currentComics]))
                    .Subscribe((a) => AutoShowNext());
                return;
            }

            // Setting the index to Count makes the timer's AutoShowNext close the comics; the
            // delay uses the last configured interval.
            if (_currentComics > _comicsNumberForSecondPage && _currentComics < _comicsElems.Count)
            {
                SkipComics(_currentComics, _comicsElems.Count);
                _currentComics = _comicsElems.Count;

                _timer = Observable.Timer(TimeSpan.FromSeconds(
                        _config.Core.IntervalsBetweenComics[(_config.Core.IntervalsBetweenComics.Length - 1)]))
                    .Subscribe((a) => AutoShowNext());
            }
            else
            {
                // The index is already at or past Count, so the comics close at once.
                CloseComics();
            }
        }

        /// <summary>
        /// Hides each panel in sequence, awaiting each one, before restarting from panel 0 on the
        /// first page.
        /// </summary>
        public async void ShowFirstPage()
        {
            foreach (var comics in _comicsElems)
            {
                await comics.Hide();
            }

            _firstPage.SetActive(true);
            _secondPage.SetActive(false);
            _currentComics = 0;

            await _comicsElems[_currentComics].Show();

            _timer = Observable.Timer(TimeSpan.FromSeconds(_config.Core.IntervalsBetweenComics[0]))
                .Subscribe((a) => AutoShowNext());
        }

        private void CloseComics()
        {
            _timer?.Dispose();
            _uiManager.Comics.Hide.Execute();
            _uiManager.ShowMenu.Execute(Menus.MainMenu);
        }

        /// <summary>
        /// Shows the panels in [from, to) one by one, waiting SkipIntervalBetweenComics before
        /// each. Panels already shown or showing are left as they are. Show is not awaited, so only
        /// the fixed delay spaces the panels.
        /// </summary>
        private async void SkipComics(int from, int to)
        {
            for (var i = from; i < to; i++)
            {
                if (_comicsElems[i].State == VisbilityStates.Shown
                    || _comicsElems[i].State == VisbilityStates.Showing)
                    continue;

                await Observable.Timer(TimeSpan.FromSeconds(_config.Core.SkipIntervalBetweenComics));
                _comicsElems[i].Show();
                
                // Hides the rewind when the last panel of the range is being shown.
                if (i == (to - 1))
                    HideFilmRewind();
            }
        }

        private void HideFilmRewind()
        {
            // Returns early when the panel is missing or already inactive, so repeated calls do
            // nothing.
            if (_filmRewindPanel == null || !_filmRewindPanel.activeInHierarchy)
                return;

            _filmRewindAnim.Stop();
            _filmRewindPanel.SetActive(false);
        }
    }
}
