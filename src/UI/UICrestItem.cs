/*
 * Displays one crest in the store. Init stores the crest and its icon, then BindView does three
 * things: it colors the neon, gradient and price background from the per-quality settings, picks
 * the badge, price row and frame size from the store state, and can start looping punch tweens on
 * the icon. Clicking the child button hides the current menu and opens the crest info view for
 * this item. A successful purchase makes the crest the user's choice locally and on the PlayFab
 * account, records the spend, closes the menu and marks the item viewed after the next inventory
 * update. Disabling kills the tweens and resets the icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Items;
using UniRx;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Systems;

namespace SyvaNix.SomethingIO.UI
{
    public class UICrestItem : UIStoreBaseItem
    {
        #region Properties
        public CrestItem CrestItem { get { return _crestItem; } }
        #endregion

        #region Fields

        /// <summary>
        /// Bottom offset used when the price row is shown. For example, with a default offsetMin of
        /// (5, 10), the Unlocked state sets it to (5, -20), stretching the frame downward.
        /// </summary>
        [SerializeField] private float _bottomSizeFrameWithPrice = -20f;

        [SerializeField] private Image _crestImage;
        [SerializeField] private Image _neonImage;
        [SerializeField] private UnityEngine.UI.Extensions.Gradient _backGradient;
        [SerializeField] private Image _frameImage;
        [SerializeField] private Image _stateImage;
        [SerializeField] private Sprite _infoSprite;
        [SerializeField] private Sprite _checkSprite;
        [SerializeField] private Color _checkColor;
        [SerializeField] private GameObject _priceElemsHolder;
        [SerializeField] private Image _priceBackImage;
        [SerializeField] private Text _priceText;

        [Header("--=== Tween ===--")]
        [SerializeField] private int _vibrato = 10;
        [SerializeField] private float _elasticity = 1f;
        [SerializeField] private bool _snapping = false;
        [SerializeField] private Vector3 _rotatePunchVector = new Vector3(0f, 0f, 15f);

        private CrestItem _crestItem;
        private Vector2 _defaultSizeFrame;
        private Vector2 _sizeFrameWithPrice;
        /// <summary>
        /// Kept so ResetCrestImage can stop the looping tweens. Both are null until TweenImage
        /// runs.
        /// </summary>
        private Tween _punchTween;
        private Tween _rotateTween;
        #endregion

        #region Methods Unity
        private void Awake()
        {
            // Captured once so every BindView can restore the frame. Awake must run before Init
            // for this value to be valid.
            _defaultSizeFrame = _frameImage.rectTransform.offsetMin;
            _sizeFrameWithPrice = new Vector2(_defaultSizeFrame.x, _bottomSizeFrameWithPrice);
            // GetComponentInChildren also checks this object itself, so the first Button found
            // here or in a child opens the crest info.
            GetComponentInChildren<Button>().onClick.AddListener(OnCrestInfoButtonClick);
        }

        private void OnDisable()
        {
            ResetCrestImage();
        }
        #endregion

        #region Buttons Handlers
        public void OnCrestInfoButtonClick()
        {
            UIManager.HideCurrentMenu.Execute();
            UIManager.CrestInfo.Show.Execute(this);
        }
        #endregion

        #region Other Methods
        public void Init( CrestItem cItem, bool doTween )
        {
            // The base Init runs first. This class then keeps its own typed reference, which the
            // view and purchase code read.
            Init(cItem);

            _crestItem = cItem;
            _crestImage.sprite = _crestItem.Icon;
            BindView(doTween);
        }

        private void BindView(bool doTween)
        {
            // The entry matching the crest's quality supplies the colors. For Gray, only the frame
            // color is still taken from it.
            ItemViewSettingsByQuality viewSettings =
                ItemsData.itemViewSettingsByQuality.Find(c => c.quality == _crestItem.Quality);

            if (_crestItem.Quality == ItemQuality.Gray)
            {
                // Fully transparent white hides the neon, gradient and price background of Gray
                // crests.
                Color nullColor = new Color(1f, 1f, 1f, 0f);
                _neonImage.color = nullColor;
                _backGradient.Vertex1 = _backGradient.Vertex2 
                    = _priceBackImage.color = nullColor;
            } else
            {
                _neonImage.color = viewSettings.neonColor;
                _backGradient.Vertex1 = viewSettings.gradientColor1;
                _backGradient.Vertex2 = viewSettings.gradientColor2;
                _priceBackImage.color = viewSettings.backColor1;
            }

            // Neon starts off on every bind. Only the Opened state turns it back on.
            _neonImage.enabled = false;

            _frameImage.color = viewSettings.frameColor;
            // The frame is reset first so that only the Unlocked case, which shows the price,
            // extends it.
            _frameImage.rectTransform.offsetMin = _defaultSizeFrame;

            // A state not listed here leaves the badge and price row as the previous bind set
            // them.
            switch (_crestItem.State)
            {
                case ItemStoreState.Locked:
                    _stateImage.enabled = true;
                    _stateImage.sprite = _infoSprite;
                    _stateImage.color = Color.white;
                    _priceElemsHolder.SetActive(false);
                    break;
                case ItemStoreState.Unlocked:
                    _stateImage.enabled = false;
                    _frameImage.rectTransform.offsetMin = _sizeFrameWithPrice;
                    _priceElemsHolder.SetActive(true);
                    _priceText.text = _crestItem.Price.ToString();
                    break;
                case ItemStoreState.Opened:
                    _stateImage.enabled = false;
                    _neonImage.enabled = true;
                    _priceElemsHolder.SetActive(false);
                    break;
                case ItemStoreState.Selected:
                    _stateImage.enabled = true;
                    _stateImage.sprite = _checkSprite;
                    _stateImage.color = _checkColor;
                    _priceElemsHolder.SetActive(false);
                    break;
            }

            if ( !doTween ) return;

            TweenImage();
        }

        protected override void OnPurchaseSuccessHandler()
        {
            var userData = App.Common.Resolve<CUserDataManager>();
            // The bought crest becomes the selected crest at once. It is saved locally and sent to
            // the account.
            userData.CrestID.Value = _crestItem.Id;
            userData.SaveUserData.Execute();
            App.Common.Resolve<CPlayFabManager>().Account.UpdateCrestID.Execute(_crestItem.Id);

            SaveSystem.SaveExpenses(_crestItem.Price);
            // Copied into a local so the delayed callback marks this crest even if the item is
            // rebound before the callback fires.
            string itemIdForSetAsViewed = _crestItem.Id;
            // First() reacts to only the next inventory update, and the subscription then
            // completes. The 0.25 s timer delays marking the item as viewed.
            InventoryProvider.InventoryUpdated.First().Subscribe(async _ =>
            {
                await UniRx.Observable.Timer(TimeSpan.FromSeconds(0.25f));
                UIManager.SetItemInstanceAsViewed.Execute(itemIdForSetAsViewed);
            });

            UIManager.CloseCurrentMenu.Execute(true);
        }

        private void TweenImage()
        {
            // Each call draws a random offset (x in 1–2, y in 1–3) and a duration of 0.5–2.5 s, so
            // separate items move differently.
            float rectX = UnityEngine.Random.Range(1f, 2f);
            float rectY = UnityEngine.Random.Range(1f, 3f);
            float duration = UnityEngine.Random.Range(0.5f, 2.5f);

            Vector2 posPunch = new Vector2(rectX, rectY);
            // The integer Range(0, 2) returns 0 or 1. On 0 the rotation sign flips, and the flip
            // is stored back in the field, so the direction can alternate across calls.
            int rotDir = UnityEngine.Random.Range(0, 2);
            _rotatePunchVector = rotDir > 0 ? _rotatePunchVector : _rotatePunchVector * -1f;

            // int.MaxValue Yoyo loops keep both tweens running until ResetCrestImage kills them.
            _punchTween = _crestImage.rectTransform.DOPunchAnchorPos(posPunch, duration, _vibrato, _elasticity, _snapping)
                .SetLoops(int.MaxValue, LoopType.Yoyo);
            _rotateTween = _crestImage.rectTransform.DOPunchRotation(_rotatePunchVector, duration, _vibrato, _elasticity)
                .SetLoops(int.MaxValue, LoopType.Yoyo);

            _punchTween.Play();
            _rotateTween.Play();
        }

        private void ResetCrestImage()
        {
            _punchTween.Kill();
            _rotateTween.Kill();

            _punchTween = null;
            _rotateTween = null;

            // Returning the icon to zero position and identity rotation lets the next TweenImage
            // start from rest.
            _crestImage.rectTransform.anchoredPosition = Vector2.zero;
            _crestImage.rectTransform.localRotation = Quaternion.identity;
        }
        #endregion
    }
}
