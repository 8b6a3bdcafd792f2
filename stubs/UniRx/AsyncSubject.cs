// Stand-in for UniRx's AsyncSubject<T> as the awaiter of an observable: keeps the last value until completion.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UniRx
{
    /// <summary>
    /// Observes a source and resumes the awaiting code when the source ends. It is its own awaiter,
    /// so both `await source` and `await source.GetAwaiter()` compile. The continuation is posted to
    /// the SynchronizationContext current when the await began, and runs on the call that ends the
    /// source only when there was none.
    /// </summary>
    public class AsyncSubject<T> : IObserver<T>, INotifyCompletion
    {
        private T _lastValue;
        private bool _hasValue;
        private Exception _error;
        private Action _continuations;

        public bool IsCompleted { get; private set; }

        public AsyncSubject<T> GetAwaiter()
        {
            return this;
        }

        public T GetResult()
        {
            if (!IsCompleted)
            {
                throw new InvalidOperationException("The observable has not completed yet.");
            }

            if (_error != null)
            {
                ExceptionDispatchInfo.Capture(_error).Throw();
            }

            if (!_hasValue)
            {
                throw new InvalidOperationException("The observable completed without a value.");
            }

            return _lastValue;
        }

        public void OnCompleted(Action continuation)
        {
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                var resume = continuation;
                continuation = () => context.Post(_ => resume(), null);
            }

            if (IsCompleted)
            {
                continuation();
                return;
            }

            _continuations += continuation;
        }

        public void OnNext(T value)
        {
            if (IsCompleted)
            {
                return;
            }

            _lastValue = value;
            _hasValue = true;
        }

        public void OnError(Exception error)
        {
            if (IsCompleted)
            {
                return;
            }

            _error = error;
            Complete();
        }

        public void OnCompleted()
        {
            if (IsCompleted)
            {
                return;
            }

            Complete();
        }

        private void Complete()
        {
            IsCompleted = true;
            var continuations = _continuations;
            _continuations = null;
            continuations?.Invoke();
        }
    }
}
