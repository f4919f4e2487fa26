using System;

namespace Mobile.Core.Helpers
{
    /// <summary>
    /// Dependency container keyed by the static generic type. A registration is a lazy singleton
    /// and registering the same type again replaces it. An unregistered interface or abstract type
    /// resolves to null; an unregistered concrete class with a parameterless constructor is built
    /// on each call.
    /// </summary>
    public static class MobileUnity
    {
        private static class Registration<T>
        {
            public static Lazy<T> Value;
        }

        public static void RegisterType<TFrom, TTo>() where TTo : TFrom, new()
        {
            Registration<TFrom>.Value = new Lazy<TFrom>(() => new TTo());
        }

        public static void RegisterType<T>(Func<T> factory)
        {
            Registration<T>.Value = new Lazy<T>(factory);
        }

        public static void RegisterInstance<T>(T instance)
        {
            Registration<T>.Value = new Lazy<T>(() => instance);
        }

        public static T Resolve<T>()
        {
            var registration = Registration<T>.Value;
            if (registration != null)
                return registration.Value;

            var type = typeof(T);
            if (type.IsInterface || type.IsAbstract || type.IsValueType || type.GetConstructor(Type.EmptyTypes) == null)
                return default(T);
            return (T)Activator.CreateInstance(type);
        }
    }
}
