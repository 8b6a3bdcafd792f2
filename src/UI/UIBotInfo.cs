using SyvaNix.SomethingIO.Components;
using Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// Marker for another player in the match HUD: its name, shown only while that player is off
    /// screen, slid along the top edge below the top panel toward the side where it is, seen from
    /// the local player.
    /// </summary>
    public class UIBotInfo : MonoBehaviour
    {
        [SerializeField] private Text _nameText;

        private PlayerInfoComponent _bot;
        private Transform _player;
        private float _topOffset;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public void BindingInfo(PlayerInfoComponent bot, Transform player, float topOffset)
        {
            _bot = bot;
            _player = player;
            _topOffset = topOffset;

            bot.Name.SubscribeToText(_nameText).AddTo(_disposables);
            bot.IsVisible.Subscribe(visible => gameObject.SetActive(!visible)).AddTo(_disposables);
        }

        private void LateUpdate()
        {
            // A player straight to the right puts the marker at the holder's right edge, one
            // straight ahead or behind at its middle.
            var direction = (_bot.transform.position - _player.position).GetX0Z().normalized;
            var halfWidth = ((RectTransform)transform.parent).rect.width / 2;
            ((RectTransform)transform).anchoredPosition = new Vector2(direction.x * halfWidth, -_topOffset);
        }

        private void OnDestroy()
        {
            _disposables.Dispose();
        }
    }
}
