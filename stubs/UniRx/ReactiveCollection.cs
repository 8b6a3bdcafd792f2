// Stand-in for UniRx's ReactiveCollection<T>: a list that reports the items added to it.
using System;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public CollectionAddEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }

        public T Value { get; }
    }

    public class ReactiveCollection<T> : Collection<T>
    {
        private readonly Subject<CollectionAddEvent<T>> _adds = new Subject<CollectionAddEvent<T>>();

        /// <summary>
        /// Emits each later addition; items already in the collection are not replayed.
        /// </summary>
        public IObservable<CollectionAddEvent<T>> ObserveAdd()
        {
            return _adds;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _adds.OnNext(new CollectionAddEvent<T>(index, item));
        }
    }
}
