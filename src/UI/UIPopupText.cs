/*
 * Shows a floating +N or -N points label that drifts up by _offsetY over _showTime seconds and
 * then returns itself to the Lean pool. The movement runs as a coroutine wrapped in an observable,
 * and its completion triggers the despawn. Disabling the object disposes the subscription, which
 * stops both the movement and the despawn.
 */
using System;
using System.Collections;
using UniRx;
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIPopupText : MonoBehaviour
    {
        [SerializeField] private float _showTime;
        [SerializeField] private float _offsetY;
        [SerializeField] private Color _addPointsColor;
        [SerializeField] private Color _deletePointsColor;
        
        private RectTransform _rectTransform;
        private Text _text;
        private float _currentTime;
        private float _t;
        private IDisposable _waitPopup;

        
        private void Awake()
        {
            _text = GetComponent<Text>();
            _rectTransform = transform as RectTransform;
        }

        private void OnDisable()
        {
            _waitPopup?.Dispose();
        }
        
        public void ShowPointsDiff(int diff)
        {
            // Negative numbers already carry their minus sign, so only positive ones get a prefix.
            // A diff of zero keeps the text and color from the previous use.
            if (diff > 0)
            {
                _text.text = "+" + diff;
                _text.color = _addPointsColor;
            }
            else if (diff < 0)
            {
                _text.text = diff.ToString();
                _text.color = _deletePointsColor;
            }
            
            _waitPopup = Observable
                .FromCoroutine(MoveUp)
                .Subscribe(_ => LeanPool.Despawn(gameObject));
        }

        private IEnumerator MoveUp()
        {
            Vector3 beginPos = _rectTransform.anchoredPosition;
            _currentTime = 0;

            while (_currentTime <= _showTime)
            {
                _currentTime += Time.deltaTime;
                _t = _currentTime / _showTime;
                // Lerp clamps t, so on the last frame, where _currentTime may pass _showTime, the
                // label lands exactly at the top.
                _rectTransform.anchoredPosition = Vector3.Lerp(beginPos, new Vector3(beginPos.x, beginPos.y + _offsetY, beginPos.z), _t);
                yield return null;
            }
        }
    }
}
