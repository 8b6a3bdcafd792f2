/*
 * Fills one leaderboard row, either as a ranked entry or as a separator. SetElement writes the
 * place, name, crest and points and turns those parts back on. SetAsDelimiter hides them and shows
 * only the delimiter text, so one row object can switch roles in either direction. SetGradient
 * picks the frame from the place and whether the row is the local player, and the crest sprite
 * comes from the shared items data.
 */
using SyvaNix.SomethingIO.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UILeaderboardElement : MonoBehaviour
    {
        [SerializeField] private Image _playerFrame;
        [SerializeField] private Text _numberText;
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _pointsText;
        [SerializeField] private Text _delimiterText;
        [SerializeField] private Image _glyphImage;
        [SerializeField] private Sprite _goldGradient;
        [SerializeField] private Sprite _silverGradient;
        [SerializeField] private Sprite _bronzeGradient;
        [SerializeField] private Sprite _defaultFrame;
        [SerializeField] private Color _selfPlayerFrameColor;
        [SerializeField] private Image _strokeImage;

        /// <summary>
        /// Holds the place last passed to SetElement; SetAsDelimiter leaves it unchanged.
        /// </summary>
        public int EntryPosition { get; private set; }

        public void SetElement(int place, string pName, int points, string crestId, bool isPlayer = false)
        {
            _delimiterText.enabled = false;
            _strokeImage.enabled = true;
            // The frame is the only part not re-enabled directly here, because SetGradient decides
            // whether it shows.
            SetGradient(place, isPlayer);
            _numberText.enabled = true;
            _numberText.text = place.ToString();
            EntryPosition = place;
            _nameText.enabled = true;
            // The local player is shown as YOU instead of a name.
            _nameText.text = isPlayer ? "YOU" : App.Miscellaneous.CorrectPlayerName(pName);
            _glyphImage.enabled = true;
            _glyphImage.sprite = GetCrestSprite(crestId);
            _pointsText.enabled = true;
            _pointsText.text = points.ToString();
        }

        public void SetAsDelimiter()
        {
            _delimiterText.enabled = true;
            _playerFrame.enabled = false;
            _numberText.enabled = false;
            _nameText.enabled = false;
            _pointsText.enabled = false;
            _glyphImage.enabled = false;
            _strokeImage.enabled = false;
        }

        public void OffStroke()
        {
            _strokeImage.enabled = false; 
        }

        private void SetGradient(int place, bool isPlayer)
        {
            // Other players below third place get no frame, while the local player gets one at any
            // place.
            if (place > 3 && !isPlayer)
            {
                _playerFrame.enabled = false;
                return;
            }
            
            _playerFrame.enabled = true;

            if (isPlayer)
            {
                _playerFrame.sprite = _defaultFrame;
                _playerFrame.color = _selfPlayerFrameColor;
                return;
            }
 
            // Medal sprites are drawn untinted, and this white reset also undoes the self color
            // from an earlier use of the row. A non-player place below 1 reaches here and keeps
            // whatever sprite was set before.
            _playerFrame.color = Color.white;
            
            switch (place)
            {
                case 1:
                    _playerFrame.sprite = _goldGradient;
                    break;
                case 2:
                    _playerFrame.sprite = _silverGradient;
                    break;
                case 3:
                    _playerFrame.sprite = _bronzeGradient;
                    break;
            }
        }

        private Sprite GetCrestSprite(string id)
        {
            return App.Common.Resolve<CMain>().ItemsData.Value.GetCrestSpriteById(id);
        }
    }
}
