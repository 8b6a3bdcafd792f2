using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App
{
    /// <summary>
    /// Contracts by type. Register replaces an earlier entry of the type; disposing a registration
    /// removes only that registration. ResolveAsync completes at once for a registered type, else on
    /// the later Register, which runs the waiting continuations before it returns.
    /// </summary>
    internal sealed class Registry
    {
        private readonly Dictionary<Type, (object contract, object token)> _entries = new Dictionary<Type, (object, object)>();
        private readonly Dictionary<Type, object> _waiters = new Dictionary<Type, object>();

        public IDisposable Register<T>(T contract)
        {
            var token = new object();
            _entries[typeof(T)] = (contract, token);
            if (_waiters.TryGetValue(typeof(T), out var waiter))
            {
                _waiters.Remove(typeof(T));
                ((TaskCompletionSource<T>)waiter).SetResult(contract);
            }
            return new Registration(() =>
            {
                if (_entries.TryGetValue(typeof(T), out var entry) && entry.token == token)
                {
                    _entries.Remove(typeof(T));
                }
            });
        }

        public T Resolve<T>() => _entries.TryGetValue(typeof(T), out var entry) ? (T)entry.contract : default;

        public Task<T> ResolveAsync<T>()
        {
            if (_entries.TryGetValue(typeof(T), out var entry))
            {
                return Task.FromResult((T)entry.contract);
            }
            if (!_waiters.TryGetValue(typeof(T), out var waiter))
            {
                waiter = new TaskCompletionSource<T>();
                _waiters[typeof(T)] = waiter;
            }
            return ((TaskCompletionSource<T>)waiter).Task;
        }

        private sealed class Registration : IDisposable
        {
            private Action _remove;

            public Registration(Action remove) => _remove = remove;

            public void Dispose()
            {
                _remove?.Invoke();
                _remove = null;
            }
        }
    }

    /// <summary>Contracts that live as long as the app.</summary>
    public static class Common
    {
        private static readonly Registry Contracts = new Registry();

        public static IDisposable Register<T>(T contract) => Contracts.Register(contract);

        public static T Resolve<T>() => Contracts.Resolve<T>();

        public static Task<T> ResolveAsync<T>() => Contracts.ResolveAsync<T>();
    }

    /// <summary>Contracts that exist only during a match; absent ones resolve to null.</summary>
    public static class IngameVisibleOnly
    {
        private static readonly Registry Contracts = new Registry();

        public static IDisposable Register<T>(T contract) => Contracts.Register(contract);

        public static T Resolve<T>() => Contracts.Resolve<T>();

        public static Task<T> ResolveAsync<T>() => Contracts.ResolveAsync<T>();
    }
}
