/*
 * A process-wide registry of factories keyed by type and name. The application calls Register
 * before anything calls Resolve. Each Resolve runs the factory again, so callers never share an
 * object through the container.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Zensaro.Core.Common
{
    /// <summary>
    /// The application registers its components under keys; each Resolve creates a new object.
    /// </summary>
    public static class DIContainer
    {
        private static readonly ConcurrentDictionary<Tuple<Type, string>, Func<object>> _factories =
            new ConcurrentDictionary<Tuple<Type, string>, Func<object>>();

        public static void Register<T>(string key, Func<T> create)
        {
            // Registering the same type and key again replaces the earlier factory.
            _factories[Tuple.Create(typeof(T), key)] = () => create();
        }

        public static T Resolve<T>(string key)
        {
            Func<object> create;
            // The lookup uses exactly T: a factory registered as ILogger is not found by a Resolve
            // for TextLogger.
            if (!_factories.TryGetValue(Tuple.Create(typeof(T), key), out create))
            {
                throw new KeyNotFoundException(String.Format("Nothing is registered as {0} under the key {1}.",
                                                             typeof(T).Name, key));
            }
            return (T)create();
        }
    }
}
