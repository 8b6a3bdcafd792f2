// Stand-in for UniRx's frame- and time-based Observable sources, driven by the stand-in engine's frame loop and clock.
using System;
using System.Collections;
using UnityEngine;
using BooleanDisposable = System.Reactive.Disposables.BooleanDisposable;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public enum FrameCountType
    {
        Update
    }

    public static partial class Observable
    {
        // Time.time is a float summed frame by frame; this keeps a due time of, say, 1 s from
        // slipping to the next frame because of rounding.
        private const double ClockTolerance = 0.0001;

        /// <summary>
        /// Emits 0, 1, 2... once per frame after every Update, from the next frame on.
        /// </summary>
        public static IObservable<long> EveryUpdate()
        {
            return RxObservable.Create<long>(observer =>
            {
                var count = 0L;
                return FrameLoop.OnUpdate(() =>
                {
                    observer.OnNext(count++);
                    return true;
                });
            });
        }

        /// <summary>
        /// Emits 0, 1, 2... once per frame after every LateUpdate, from the next frame on.
        /// </summary>
        public static IObservable<long> EveryLateUpdate()
        {
            return RxObservable.Create<long>(observer =>
            {
                var count = 0L;
                return FrameLoop.OnLateUpdate(() =>
                {
                    observer.OnNext(count++);
                    return true;
                });
            });
        }

        /// <summary>
        /// Emits 0, 1, 2... every intervalFrameCount frames (at least every frame), the first time
        /// intervalFrameCount frames after subscribing.
        /// </summary>
        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            var period = Math.Max(1, intervalFrameCount);
            return RxObservable.Create<long>(observer =>
            {
                var frames = 0;
                var index = 0L;
                return FrameLoop.OnUpdate(() =>
                {
                    frames++;
                    if (frames % period == 0)
                    {
                        observer.OnNext(index++);
                    }

                    return true;
                });
            });
        }

        /// <summary>
        /// Emits 0 and completes once dueTime of engine time (Time.time) has passed.
        /// </summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return RxObservable.Create<long>(observer =>
            {
                var due = Time.time + dueTime.TotalSeconds;
                return FrameLoop.OnUpdate(() =>
                {
                    if (Time.time + ClockTolerance < due)
                    {
                        return true;
                    }

                    observer.OnNext(0L);
                    observer.OnCompleted();
                    return false;
                });
            });
        }

        /// <summary>
        /// Emits 0, 1, 2... each time period of engine time (Time.time) has passed, at most once
        /// per frame; periods missed by a long frame are skipped.
        /// </summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return RxObservable.Create<long>(observer =>
            {
                var seconds = period.TotalSeconds;
                var due = Time.time + seconds;
                var index = 0L;
                return FrameLoop.OnUpdate(() =>
                {
                    var now = Time.time;
                    if (now + ClockTolerance < due)
                    {
                        return true;
                    }

                    due += seconds;
                    if (due <= now)
                    {
                        due = now + seconds;
                    }

                    observer.OnNext(index++);
                    return true;
                });
            });
        }

        /// <summary>
        /// Runs the coroutine on the engine when subscribed; emits one Unit and completes when it
        /// ends. Disposing the subscription stops it at its next step.
        /// </summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return RxObservable.Create<Unit>(observer =>
            {
                var cancel = new BooleanDisposable();
                Engine.StartCoroutine(RunCoroutine(coroutine(), observer, cancel));
                return cancel;
            });
        }

        /// <summary>The form whose coroutine takes a token; the token is cancelled when the subscription ends.</summary>
        public static IObservable<Unit> FromCoroutine(Func<System.Threading.CancellationToken, IEnumerator> coroutine)
        {
            return RxObservable.Create<Unit>(observer =>
            {
                var cancel = new System.Threading.CancellationTokenSource();
                var stop = new BooleanDisposable();
                Engine.StartCoroutine(RunCoroutine(coroutine(cancel.Token), observer, stop));
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    stop.Dispose();
                    cancel.Cancel();
                });
            });
        }

        /// <summary>
        /// Reports the operation's progress every frame until it is done, then the final progress,
        /// then emits the operation and completes.
        /// </summary>
        public static IObservable<AsyncOperation> AsAsyncOperationObservable(this AsyncOperation operation, IProgress<float> progress = null)
        {
            return RxObservable.Create<AsyncOperation>(observer =>
            {
                var cancel = new BooleanDisposable();
                Engine.StartCoroutine(RunAsyncOperation(operation, progress, observer, cancel));
                return cancel;
            });
        }

        private static IEnumerator RunCoroutine(IEnumerator routine, IObserver<Unit> observer, BooleanDisposable cancel)
        {
            while (!cancel.IsDisposed && routine.MoveNext())
            {
                yield return routine.Current;
            }

            if (cancel.IsDisposed)
            {
                yield break;
            }

            observer.OnNext(default(Unit));
            observer.OnCompleted();
        }

        private static IEnumerator RunAsyncOperation(AsyncOperation operation, IProgress<float> progress, IObserver<AsyncOperation> observer, BooleanDisposable cancel)
        {
            while (!operation.isDone)
            {
                progress?.Report(operation.progress);
                yield return null;
                if (cancel.IsDisposed)
                {
                    yield break;
                }
            }

            progress?.Report(operation.progress);
            observer.OnNext(operation);
            observer.OnCompleted();
        }
    }
}
