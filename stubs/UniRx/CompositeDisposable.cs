// Stand-in for UniRx's CompositeDisposable and the AddTo extension: disposes a group of subscriptions together.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();
        private bool _isDisposed;

        /// <summary>
        /// After Dispose, an added item is disposed at once.
        /// </summary>
        public void Add(IDisposable item)
        {
            if (_isDisposed)
            {
                item.Dispose();
                return;
            }

            _items.Add(item);
        }

        public bool Contains(IDisposable item)
        {
            return _items.Contains(item);
        }

        /// <summary>
        /// Disposes every item and stays usable.
        /// </summary>
        public void Clear()
        {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var item in items)
            {
                item.Dispose();
            }
        }

        public void Dispose()
        {
            _isDisposed = true;
            Clear();
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }
}
