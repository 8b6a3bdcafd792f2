/*
 * Sets up one daily reward tile to look ready to collect, blocked or collected, by switching its
 * images, colours and texts. Each call sets the same shared elements in every state, so the tile's
 * look depends only on the last state given. A tile marked as the fifth day never has its coin
 * position, count text or check mark changed, and hides its back and trapezium when blocked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIDailyRewardElement : MonoBehaviour
    {
        [SerializeField]
        private Image _neonImage;
        [SerializeField]
        private Image _backImage;
        /// <summary>
        /// Back tint for the Blocked and Collected states; ReadyToCollect tints the back white
        /// instead.
        /// </summary>
        [SerializeField]
        private Color _backImageColor;
        [SerializeField]
        private UnityEngine.UI.Extensions.Gradient _backGradient;
        [SerializeField]
        private Image _trapeziumImage;
        [SerializeField]
        private Text _dayNumberText;
        [SerializeField]
        private Color _dayNumberReadyToCollectColor;

        [SerializeField]
        private Image _coinImage;
        /// <summary>
        /// Local coin position for ReadyToCollect and Blocked; Collected moves the coin to
        /// _coinPosWhenCollected.
        /// </summary>
        [SerializeField]
        private Vector3 _coinPos;
        [SerializeField]
        private Vector3 _coinPosWhenCollected;
        [SerializeField]
        private Text _rewardCountText;
        [SerializeField]
        private Image _checkImage;

        [SerializeField]
        private Image _frameImage;
        [SerializeField]
        private Color _frameColor;
        [SerializeField]
        private Color _readyToCollectFrameColor;

        /// <summary>
        /// Marks the fifth-day tile, whose coin, count and check layout is set up in the scene and
        /// never moved here.
        /// </summary>
        [SerializeField]
        private bool _isDay5;

        public Image CoinImage
            => _coinImage;

        public bool IsFifthDay
            => _isDay5;

        /// <summary>
        /// Each case writes neon, back, gradient, day-number colour, trapezium and frame, so
        /// switching states in any order leaves no leftover look from an earlier state.
        /// </summary>
        public void SetupByState(DailyRewardState state)
        {
            switch (state)
            {
                case DailyRewardState.ReadyToCollect:
                    _neonImage.enabled = true;
                    _backImage.enabled = true;
                    _backImage.color = Color.white;
                    _backGradient.enabled = true;
                    _dayNumberText.color = _dayNumberReadyToCollectColor;
                    _trapeziumImage.enabled = true;
                    _frameImage.color = _readyToCollectFrameColor;

                    // Non-fifth-day tiles show the coin in place with the count text and no check
                    // mark.
                    if (!_isDay5)
                    {
                        _coinImage.transform.localPosition = _coinPos;
                        _rewardCountText.enabled = true;
                        _checkImage.enabled = false;
                    }
                    break;
                case DailyRewardState.Blocked:
                    _neonImage.enabled = false;
                    // Blocked hides the back and trapezium only on the fifth day; other tiles keep
                    // them with _backImageColor.
                    _backImage.enabled = !_isDay5;
                    _backImage.color = _backImageColor;
                    _backGradient.enabled = false;
                    // Half-transparent white dims the day number in both Blocked and Collected.
                    _dayNumberText.color = new Color(1f, 1f, 1f, 0.5f);
                    _trapeziumImage.enabled = !_isDay5;
                    _frameImage.color = _frameColor;

                    if (!_isDay5)
                    {
                        _coinImage.transform.localPosition = _coinPos;
                        _rewardCountText.enabled = true;
                        _checkImage.enabled = false;
                    }
                    break;
                case DailyRewardState.Collected:
                    _neonImage.enabled = false;
                    _backImage.enabled = false;
                    _backImage.color = _backImageColor;
                    _backGradient.enabled = false;
                    _dayNumberText.color = new Color(1f, 1f, 1f, 0.5f);
                    _trapeziumImage.enabled = false;
                    _frameImage.color = _frameColor;

                    if (!_isDay5)
                    {
                        // Collected shifts the coin and replaces the count text with the check
                        // mark.
                        _coinImage.transform.localPosition = _coinPosWhenCollected;
                        _rewardCountText.enabled = false;
                        _checkImage.enabled = true;
                    }
                    break;
                default:
                    // Any value outside the three handled states throws instead of leaving the
                    // tile partly set.
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
    }
}
