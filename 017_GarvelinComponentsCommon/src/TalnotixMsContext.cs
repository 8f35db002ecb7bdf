/*
 * Backs the context's service lookup with Microsoft.Extensions.DependencyInjection: registration
 * methods add descriptors to the IServiceCollection and return this for chaining, and GetService
 * resolves through the Lazy provider, built on first lookup and returning null for unregistered
 * types.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Garvelin.Components.Common
{
    public class TalnotixMsContext : TalnotixContext
    {
        private readonly Lazy<IServiceProvider> _serviceProvider;
        private readonly IServiceCollection _serviceCollection;
        public IServiceCollection ServiceCollection => _serviceCollection;

        public TalnotixMsContext RegisterInstance<TType>(TType instance)
        {
            // Registers under TType, the static type, so the object resolves by that type rather
            // than its runtime type.
            _serviceCollection.AddSingleton(typeof(TType), (object)instance);
            return this;
        }

        public TalnotixMsContext RegisterSingleton<TInterface, TImplementation>()
        {
            _serviceCollection.AddSingleton(typeof(TInterface), typeof(TImplementation));
            return this;
        }

        /// <summary>
        /// With asSingleton false, each resolve builds a new TImplementation; true delegates to
        /// RegisterSingleton.
        /// </summary>
        public TalnotixMsContext RegisterType<TInterface, TImplementation>(bool asSingleton = false)
        {
            if (asSingleton)
            {
                return RegisterSingleton<TInterface, TImplementation>();
            }

            _serviceCollection.AddTransient(typeof(TInterface), typeof(TImplementation));
            return this;
        }

        public TalnotixMsContext RegisterFactory<TType>(Func<IServiceProvider, TType> factory, bool asSingleton = false)
        {
            if (asSingleton)
            {
                // The factory receives the resolving provider, so it can fetch other registered
                // services.
                _serviceCollection.AddSingleton(typeof(TType), serviceProvider => factory(serviceProvider));
            }
            else
            {
                _serviceCollection.AddTransient(typeof(TType), serviceProvider => factory(serviceProvider));
            }

            return this;
        }

        protected override TService GetService<TService>()
        {
            return _serviceProvider.Value.GetService<TService>();
        }
    }
}
