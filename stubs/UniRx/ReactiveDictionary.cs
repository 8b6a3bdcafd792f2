// Stand-in for UniRx's ReactiveDictionary<TKey, TValue>: the game uses it as a plain dictionary.
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>
    /// Plain Dictionary wrapper; unlike UniRx's, no indexer setter and no change events.
    /// </summary>
    public class ReactiveDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
            get { return _items[key]; }
        }

        public ICollection<TValue> Values
        {
            get { return _items.Values; }
        }

        public void Add(TKey key, TValue value)
        {
            _items.Add(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            return _items.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _items.TryGetValue(key, out value);
        }

        public void Clear()
        {
            _items.Clear();
        }
    }
}
