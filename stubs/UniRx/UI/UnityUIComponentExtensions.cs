// Stand-in for UniRx's uGUI bindings (UnityUIComponentExtensions): events of Button, Toggle and InputField as observables, and SubscribeToText.
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using RxDisposable = System.Reactive.Disposables.Disposable;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// Each bridge adds a listener to the UnityEvent on subscribe and removes it on dispose; the
    /// Toggle and InputField value streams send the current state first, as UniRx's do.
    /// </summary>
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return RxObservable.Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(default(Unit));
                button.onClick.AddListener(call);
                return RxDisposable.Create(() => button.onClick.RemoveListener(call));
            });
        }

        /// <summary>The current isOn first, then every change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return RxObservable.Create<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                return Listen(toggle.onValueChanged, observer);
            });
        }

        /// <summary>The current text first, then every change.</summary>
        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField)
        {
            return RxObservable.Create<string>(observer =>
            {
                observer.OnNext(inputField.text);
                return Listen(inputField.onValueChanged, observer);
            });
        }

        public static IObservable<string> OnEndEditAsObservable(this InputField inputField)
        {
            return RxObservable.Create<string>(observer => Listen(inputField.onEndEdit, observer));
        }

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
        {
            return source.Subscribe(x => text.text = x?.ToString());
        }

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector)
        {
            return source.Subscribe(x => text.text = selector(x));
        }

        private static IDisposable Listen<T>(UnityEvent<T> unityEvent, IObserver<T> observer)
        {
            UnityAction<T> call = observer.OnNext;
            unityEvent.AddListener(call);
            return RxDisposable.Create(() => unityEvent.RemoveListener(call));
        }
    }
}
