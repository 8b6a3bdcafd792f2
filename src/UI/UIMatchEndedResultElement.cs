/*
 * Fills one row of the end-of-match results and plays a scale shake on it. Awake caches the
 * RectTransform, so Init must run after the object has awoken.
 */
using SyvaNix.SomethingIO.Managers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIMatchEndedResultElement : MonoBehaviour
    {
        [SerializeField] private Text _placeText;
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _pointsText;
        [SerializeField] private Text _rewardText;
        [SerializeField] private Image _playerFrame;
        [SerializeField] private Image _strokeImage;
        [SerializeField] private Image _crestImage;
        [Tooltip("Number after which stroke will be OFF")]
        [SerializeField] private int _capacityOnScreen = 6;

        private RectTransform _rectTrans;
        
        private void Awake()
        {
            _rectTrans = GetComponent<RectTransform>();
        }

        public void Init(PlayerMatchResult data, CUIManager uiManager)
        {
            // Only the local player's row shows the frame, and its name reads YOU.
            _playerFrame.enabled = data.IsSelf;
            _placeText.text = data.Place.ToString();
            _nameText.text = data.IsSelf ? "YOU" : data.Name;
            _crestImage.sprite = App.Common.Resolve<CMain>().ItemsData.Value.GetCrestSpriteById(data.CrestId);
            _pointsText.text = data.Points.ToString();
            _rewardText.text = data.Reward.ToString();
            // The stroke shows for places below _capacityOnScreen. With the default of 6, places 1
            // to 5 get it and places 6 onward do not.
            _strokeImage.enabled = data.Place < _capacityOnScreen;

            var fxSettings = uiManager.FxSettings.Value.matchEndedElemFxSettings;
            // Reads the shake duration, strength, vibrato, randomness and fade from the UI
            // manager's effect settings each time Init runs.
            _rectTrans.DOShakeScale(fxSettings.duration, fxSettings.strength, fxSettings.vibrato, fxSettings.randomness, fxSettings.fadeOut);
        }
    }
}
