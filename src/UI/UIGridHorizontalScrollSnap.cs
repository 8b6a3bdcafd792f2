/*
 * Pages a horizontally scrolling grid of crest items. Init works out the normalized scroll
 * position where each page starts from the items' sibling indices. The next and previous buttons
 * and the end of a drag set CurrentPage and move the scroll to a page position through a coroutine
 * that lerps over _transitionTime. The CurrentPage setter keeps the buttons' interactable state
 * and the dot toggles in step with the page. Init must run before paging, and DeInit clears the
 * page data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SyvaNix.SomethingIO.UI
{
    public class UIGridHorizontalScrollSnap : MonoBehaviour, IEndDragHandler
    {
        [SerializeField] private GridLayoutGroup _gridLG;
        [SerializeField] private ScrollRect _scrollRect;
        /// <summary>
        /// Columns visible on one page; _cellsInPage is how many items make up a page.
        /// </summary>
        [SerializeField] private int _cellsInRow = 3;
        [SerializeField] private int _cellsInPage = 9;
        [SerializeField] private Button _nextPageButton;
        [SerializeField] private Button _prevPageButton;
        [SerializeField] private Toggle[] _dotToggles;

        [SerializeField]
        private float _transitionTime = 0.5f;

        private List<RectTransform> _items;
        private List<float> _pagesNormalPosX;
        private bool _isInited;
        private float _gridWidth;
        private float _pageWidth;

        /// <summary>
        /// One-based page number. Setting it disables the previous button on page 1 and the next
        /// button on the last page, and turns on the first dot for page 1, the last dot for the
        /// last page and the second dot for any page between.
        /// </summary>
        private int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                _prevPageButton.interactable = _currentPage != 1;
                _nextPageButton.interactable = _currentPage != _pagesNormalPosX?.Count;
                if (CurrentPage == 1)
                    _dotToggles[0].isOn = true;
                else if (CurrentPage == _pagesNormalPosX?.Count)
                    _dotToggles.Last().isOn = true;
                else
                    _dotToggles[1].isOn = true;
            }
        }

        private IDisposable _transition;
        private int _currentPage;

        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        private void OnEnable()
        {
            _nextPageButton.OnClickAsObservable()
                .Subscribe(a => NextPage())
                .AddTo(_lifeTimeDisposables);

            _prevPageButton.OnClickAsObservable()
                .Subscribe(a => PrevPage())
                .AddTo(_lifeTimeDisposables);
        }

        private void OnDisable()
        {
            _transition?.Dispose();
            _lifeTimeDisposables.Clear();
        }

        public void Init(List<UICrestItem> crestItems)
        {
            // Treats constraintCount as the column count. Example: 9 columns of 100 wide give a
            // grid width of 900, 3 visible columns a page width of 300, and offset = 300 / 900 / 2
            // ≈ 0.167.
            _gridWidth = _gridLG.constraintCount * _gridLG.cellSize.x;
            _pageWidth = _cellsInRow * _gridLG.cellSize.x;
            var offset = _pageWidth / _gridWidth / 2f;

            _items = new List<RectTransform>();

            foreach (var crestItem in crestItems)
            {
                _items.Add(crestItem.transform as RectTransform);
            }

            // Page 1 starts at 0. Each item whose sibling index is 9, 18, ... (with _cellsInPage
            // 9) opens a new page at pageWidth / gridWidth × pageNumber + offset; with the numbers
            // above, page 2 sits at 0.333 + 0.167 = 0.5.
            _pagesNormalPosX = new List<float>() { 0f };
            var currentPageIndex = _cellsInPage;
            var numPage = 1;

            foreach (var item in _items)
            {
                if (item.transform.GetSiblingIndex() == currentPageIndex)
                {
                    var normalPosX = _pageWidth / _gridWidth * numPage;
                    _pagesNormalPosX.Add(normalPosX + offset);
                    currentPageIndex += _cellsInPage;
                    numPage += 1;
                }
            }

            CurrentPage = 1;
            _isInited = true;
        }

        public void DeInit()
        {
            _items = null;
            _pagesNormalPosX = null;
            _isInited = false;
        }

        private void NextPage()
        {
            CurrentPage++;
            // The last page scrolls fully right to 1 rather than its computed position.
            CenterToItem(CurrentPage == _pagesNormalPosX.Count ? 1f : _pagesNormalPosX[CurrentPage - 1]);
        }

        private void PrevPage()
        {
            CurrentPage--;
            // Page 1 scrolls fully left to 0.
            CenterToItem(CurrentPage == 1 ? 0f : _pagesNormalPosX[CurrentPage - 1]);
        }

        private void CenterToItem(float normalPos)
        {
            // Disposing the previous subscription stops its coroutine, so only one transition
            // moves the scroll at a time.
            _transition?.Dispose();
            _transition = Observable
                .FromCoroutine(token => TransitionPage(normalPos))
                .Subscribe();
        }

        private void AutoCenterToItem()
        {
            if (!_isInited)
                return;

            var currentNormalPos = _scrollRect.horizontalNormalizedPosition;
            var innerPos = true;

            foreach (var pagesNormalPos in _pagesNormalPosX)
            {
                // A position within 0.01 of any page start counts as already snapped, and the
                // method returns without moving.
                if (Math.Abs(pagesNormalPos - currentNormalPos) < 0.01f)
                    innerPos = false;
            }

            if (!innerPos)
                return;

            // Keeps whichever page position is closest to the current one; on a tie the later one
            // wins. Example: pages at 0, 0.5 and 0.833 with the scroll at 0.3 pick 0.5, so page 2.
            var posX = _pagesNormalPosX.DefaultIfEmpty().Aggregate((x, y) => Mathf.Abs(x - currentNormalPos) < Mathf.Abs(y - currentNormalPos) ? x : y);

            // The first and last pages snap to the scroll ends, 0 and 1, matching PrevPage and
            // NextPage.
            if (Mathf.Abs(posX - (_pagesNormalPosX[0])) < 0.01f)
            {
                CenterToItem(0f);
                CurrentPage = 1;
            }
            else if (Mathf.Abs(posX - _pagesNormalPosX.Last()) < 0.01f)
            {
                CenterToItem(1f);
                CurrentPage = _pagesNormalPosX.Count;
            }
            else
            {
                CenterToItem(posX);
                // IndexOf matches exactly because posX was taken from this same list.
                CurrentPage = _pagesNormalPosX.IndexOf(posX) + 1;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            AutoCenterToItem();
        }

        private System.Collections.IEnumerator TransitionPage(float targetPos)
        {
            var time = 0f;
            var currentPos = _scrollRect.horizontalNormalizedPosition;

            // Lerp clamps t to 1 once time passes _transitionTime, so the scroll reaches the
            // target and the loop ends within 0.01 of it.
            while (Math.Abs(_scrollRect.horizontalNormalizedPosition - targetPos) > 0.01f)
            {
                time += Time.deltaTime;
                var t = time / _transitionTime;
                // Interpolates from the position captured at the start, not the current one, so
                // the motion is linear over _transitionTime.
                _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(currentPos, targetPos, t);

                yield return null;
            }
        }
    }
}
