// Stand-in for the PubSub package: an in-process hub, keyed by message type, delivering synchronously
// to subscribers that are held weakly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PubSub.Extension
{
    public static class PubSubExtensions
    {
        private static readonly object _lock = new object();
        private static readonly List<WeakReference> _subscribers = new List<WeakReference>();

        /// <summary>A subscriber's handlers live only as long as it does, even when they capture it.</summary>
        private static readonly ConditionalWeakTable<object, List<(Type Type, Delegate Handler)>> _handlers =
            new ConditionalWeakTable<object, List<(Type Type, Delegate Handler)>>();

        public static void Publish<T>(this object obj) => obj.Publish(default(T));

        public static void Publish<T>(this object obj, T data)
        {
            var snapshot = new List<Action<T>>();
            lock (_lock)
            {
                _subscribers.RemoveAll(s => !s.IsAlive);
                foreach (var subscriber in _subscribers.Select(s => s.Target))
                {
                    if (subscriber != null && _handlers.TryGetValue(subscriber, out var handlers))
                    {
                        // Only handlers subscribed for exactly T match, so one subscribed for a
                        // base type or interface of T is not called, whereas PubSub's hub delivers
                        // to handlers whose type is assignable from T.
                        snapshot.AddRange(handlers.Where(h => h.Type == typeof(T)).Select(h => (Action<T>)h.Handler));
                    }
                }
            }
            foreach (var handler in snapshot)
            {
                handler(data);
            }
        }

        public static void Subscribe<T>(this object subscriber, Action<T> handler)
        {
            lock (_lock)
            {
                _handlers.GetValue(subscriber, s =>
                {
                    _subscribers.Add(new WeakReference(s));
                    return new List<(Type Type, Delegate Handler)>();
                }).Add((typeof(T), handler));
            }
        }

        public static void Unsubscribe<T>(this object subscriber)
        {
            lock (_lock)
            {
                if (_handlers.TryGetValue(subscriber, out var handlers))
                {
                    handlers.RemoveAll(h => h.Type == typeof(T));
                }
            }
        }
    }
}
