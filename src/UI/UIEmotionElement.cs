/*
 * Turns a button into an emotion sender: each click spawns a pooled copy of the emotion prefab
 * showing this element's sprite and despawns it after the linked timer's value in seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Lean.Pool;
using SyvaNix.SomethingIO.Managers;

namespace SyvaNix.SomethingIO.UI
{
    public class UIEmotionElement : MonoBehaviour
    {
        [SerializeField]
        private GameObject _emotionPrefab;
        [SerializeField]
        private Image _emotionImage;

        public Sprite EmotionSprite => _emotionImage.sprite;

        private Button _emotionButton;
        private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();

        private CUIManager _uiManager;
        private ReactiveProperty<int> _timeLeft;
        private Camera _cam;

        private void Awake()
        {
            _emotionButton = GetComponent<Button>();
        }

        /// <summary>
        /// The click subscription is added only after the UI manager resolves, and OnDisable clears
        /// it, so each enable adds one fresh subscription.
        /// </summary>
        private async void OnEnable()
        {
            _uiManager = await App.Common.ResolveAsync<CUIManager>();

            _emotionButton
                .OnClickAsObservable()
                .Subscribe(_ => OnEmotionButtonClick())
                .AddTo(_lifeTimeDisposables);
        }

        private void OnDisable()
        {
            _lifeTimeDisposables.Clear();
        }

        private void OnEmotionButtonClick()
        {
            // Parented three levels up, so the spawned emotion sits outside this element's own
            // layout.
            var emotion = LeanPool.Spawn(_emotionPrefab, Vector3.zero, Quaternion.identity, transform.parent.parent.parent);
            emotion.GetComponent<Image>().sprite = _emotionImage.sprite;

            // The timer value is read at click time; LinkTimer must have been called first.
            LeanPool.Despawn(emotion, _timeLeft.Value);
        }

        public void LinkTimer(ReactiveProperty<int> time)
        {
            _timeLeft = time;
        }
    }
}
