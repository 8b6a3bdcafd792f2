// Stand-in for UniRx's ReadOnlyReactiveProperty<T>: keeps the latest distinct value of a source.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>
    /// Caches the source's latest value, dropping repeats of an equal one, and replays it to new
    /// subscribers once one has arrived; unlike UniRx's, it is not IDisposable.
    /// </summary>
    public class ReadOnlyReactiveProperty<T> : IObservable<T>
    {
        private readonly Subject<T> _changes = new Subject<T>();
        private T _value;
        private bool _hasValue;

        /// <summary>
        /// Subscribes to the source at once, so the value follows it from construction on.
        /// </summary>
        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            source.Subscribe(new Listener(this));
        }

        public T Value
        {
            get { return _value; }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_hasValue)
            {
                observer.OnNext(_value);
            }

            return _changes.Subscribe(observer);
        }

        private void Receive(T value)
        {
            if (_hasValue && EqualityComparer<T>.Default.Equals(_value, value))
            {
                return;
            }

            _value = value;
            _hasValue = true;
            _changes.OnNext(value);
        }

        private sealed class Listener : IObserver<T>
        {
            private readonly ReadOnlyReactiveProperty<T> _owner;

            public Listener(ReadOnlyReactiveProperty<T> owner)
            {
                _owner = owner;
            }

            public void OnNext(T value)
            {
                _owner.Receive(value);
            }

            public void OnError(Exception error)
            {
                _owner._changes.OnError(error);
            }

            public void OnCompleted()
            {
                _owner._changes.OnCompleted();
            }
        }
    }
}
