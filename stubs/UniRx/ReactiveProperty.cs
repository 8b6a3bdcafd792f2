// Stand-in for UniRx's ReactiveProperty<T>: a value that notifies its subscribers when it changes.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>
    /// Keeps a value and a Subject created on first use; an equal assignment notifies nothing,
    /// while SetValueAndForceNotify always notifies.
    /// </summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        private T value;

        [NonSerialized]
        private Subject<T> _changes;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }

                SetValueAndForceNotify(value);
            }
        }

        private Subject<T> Changes
        {
            get { return _changes ??= new Subject<T>(); }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            Changes.OnNext(value);
        }

        /// <summary>
        /// The current value goes to the new observer first, then every later change.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return Changes.Subscribe(observer);
        }

        public void Dispose()
        {
            Changes.OnCompleted();
        }

        public override string ToString()
        {
            return value == null ? "null" : value.ToString();
        }
    }
}
