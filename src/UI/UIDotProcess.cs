/*
 * Animates a loading label by cycling its starting text through zero to three trailing dots while
 * the object is enabled. OnEnable starts the coroutine through UniRx, and OnDisable disposes it,
 * so each enable restarts the cycle from the bare text.
 */
using System;
using System.Collections;

using UniRx;

using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.UI
{
    public class UIDotProcess : MonoBehaviour
    {
        [SerializeField] private Text _loadingText;

        private string _loading;
        private readonly CompositeDisposable _showTimeDisposables = new CompositeDisposable();

        private IDisposable _dotProcess;

        private void Awake()
        {
            // Captured once, before the first enable, so the dots are always added to the label's
            // original text and never to text that already has dots.
            _loading = _loadingText.text;
        }

        private void OnEnable()
        {
            _dotProcess = Observable.FromCoroutine(DotProcess).Subscribe().AddTo(_showTimeDisposables);
        }

        private void OnDisable()
        {
            _dotProcess?.Dispose();
            _showTimeDisposables.Clear();
        }

        private IEnumerator DotProcess()
        {
            while (true)
            {
                _loadingText.text = _loading;
                // Each step lasts 0.2 seconds, so one full cycle of text, text., text. . and text.
                // . . takes 0.8 seconds.
                yield return new WaitForSeconds(.2f);
                _loadingText.text = _loading + ".";
                yield return new WaitForSeconds(.2f);
                _loadingText.text = _loading + ". .";
                yield return new WaitForSeconds(.2f);
                _loadingText.text = _loading + ". . .";
                yield return new WaitForSeconds(.2f);
            }
        }
    }
}
