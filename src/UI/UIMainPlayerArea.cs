/*
 * Sizes the dotted strip under the player name so its width is a whole number of dot sprites,
 * covers the name plus the crest, and is capped at _maxWidth.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIMainPlayerArea : MonoBehaviour
    {
        [SerializeField] private float _maxWidth = 600;    
        [SerializeField] private Text _nameText;
        [SerializeField] private RectTransform _crestTransform;
        [SerializeField] private RectTransform _dotsTransform;
        [SerializeField] private Image _dotImage;

        private float _dotsWidth;
        private float _spriteX;

        public void SetWidthByNameLength()
        {
            float nameWidth = _nameText.preferredWidth;
            // Gives the width of one dot in UI units, which is the sprite's size times its pixels
            // per unit.
            _spriteX = _dotImage.sprite.bounds.size.x * _dotImage.sprite.pixelsPerUnit;
            float modulo = nameWidth % _spriteX;
            // Rounds the name width down to whole dots. For example, a 153-wide name with a
            // 20-wide dot gives 140, adding a 50-wide crest gives 190, and GetClosestMultiple then
            // rounds that up to 200.
            _dotsWidth = Mathf.FloorToInt(nameWidth - modulo);

            _dotsWidth += _crestTransform.sizeDelta.x;
            _dotsWidth = GetClosestMultiple();

            if (_dotsWidth > _maxWidth)
            { 
                _dotsWidth = _maxWidth;
            }

            _dotsTransform.sizeDelta = new Vector2(_dotsWidth, _dotsTransform.sizeDelta.y);
        }

        private float GetClosestMultiple()
        {
            int remainder;
            
            if ((remainder = Mathf.FloorToInt(_dotsWidth % _spriteX)) != 0)
            {
                // A width above -1 that is not already a multiple is raised to the next multiple
                // of the dot width.
                _dotsWidth += _dotsWidth > -1 ? _spriteX - remainder : -remainder;
            }

            return _dotsWidth;
        }
    }
}
