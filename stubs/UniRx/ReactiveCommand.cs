// Stand-in for UniRx's ReactiveCommand and ReactiveCommand<T>: Execute pushes a value to the subscribers.
using System;
using System.Reactive.Subjects;

namespace UniRx
{
    public class ReactiveCommand<T> : IObservable<T>
    {
        private readonly Subject<T> _executions = new Subject<T>();

        public void Execute(T parameter)
        {
            _executions.OnNext(parameter);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return _executions.Subscribe(observer);
        }
    }

    public class ReactiveCommand : ReactiveCommand<Unit>
    {
        public void Execute()
        {
            Execute(default(Unit));
        }
    }
}
