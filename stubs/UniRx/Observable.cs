// Stand-in for UniRx's Observable operators, Subscribe and await support: each operator hands on to System.Reactive.
using System;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return System.ObservableExtensions.Subscribe(source);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return System.ObservableExtensions.Subscribe(source, onNext);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.Where(source, predicate);
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return RxObservable.Select(source, selector);
        }

        /// <summary>
        /// The first value, then completion; an error if the source ends empty.
        /// </summary>
        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return RxObservable.FirstAsync(source);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return RxObservable.Take(source, count);
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.TakeWhile(source, predicate);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return RxObservable.Do(source, _ => { }, onCompleted);
        }

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(
            this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return RxObservable.CombineLatest(left, right, selector);
        }

        /// <summary>
        /// A task with the last value, finished when the source completes.
        /// </summary>
        public static Task<T> ToTask<T>(this IObservable<T> source)
        {
            return TaskObservableExtensions.ToTask(source);
        }

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
        {
            return new ReadOnlyReactiveProperty<T>(source);
        }

        /// <summary>
        /// Makes an observable awaitable: the await ends with its last value when it completes.
        /// </summary>
        public static AsyncSubject<T> GetAwaiter<T>(this IObservable<T> source)
        {
            var awaiter = new AsyncSubject<T>();
            source.Subscribe(awaiter);
            return awaiter;
        }

        /// <summary>
        /// Makes a TimeSpan awaitable: the await ends once that much engine time has passed.
        /// </summary>
        public static AsyncSubject<long> GetAwaiter(this TimeSpan dueTime)
        {
            return Timer(dueTime).GetAwaiter();
        }
    }
}
