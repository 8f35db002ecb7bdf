/*
 * Keeps a single instance of T in a static field, so every resolver for the same T shares one
 * service until ClearService resets it.
 */
using System;

namespace Garvelin.ThunderCloud.General.DependencyInjection
{
    public class SingletonServiceResolver<T>
    {
        private static T _service = default;
        public SingletonServiceResolver(Func<T> serviceFactory)
        { 
            // The factory only runs while nothing is stored. Factories passed to later
            // constructors are ignored.
            if (_service == null && serviceFactory != null)
            {
                _service = serviceFactory.Invoke();
            }
        }

        public T ResolveService()
        {
            if (_service == null)
            {
                throw new InvalidOperationException("Service has not been initialised.");
            }

            return _service;
        }

        public void ClearService()
        {
            _service = default;
        }
    }
}
