using System;
using System.Collections.Generic;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC
{
    /// <summary>
    /// A small container: each service type maps to a factory, either called on every Get
    /// (transient) or once, its result then kept (singleton).
    /// </summary>
    public class Resolver : IResolver
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public Resolver Transient<T>(Func<IResolver, T> factory)
        {
            _factories[typeof(T)] = () => factory(this);
            return this;
        }

        public Resolver Singleton<T>(Func<IResolver, T> factory)
        {
            var instance = new Lazy<T>(() => factory(this));
            _factories[typeof(T)] = () => instance.Value;
            return this;
        }

        public T Get<T>()
        {
            if (!_factories.TryGetValue(typeof(T), out var factory))
            {
                throw new InvalidOperationException($"No registration for {typeof(T).Name}");
            }
            return (T)factory();
        }
    }
}
