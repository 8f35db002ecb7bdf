/*
 * Keeps a type-keyed registry of service instances, guarded by one lock for registration and
 * lookup, and serves it through the GetService override. UseService checks that each instance is
 * assignable to its key type; looking up an unregistered type returns default. It also tracks a
 * one-way terminating flag.
 */
using Garvelin.Components.Common.Extensions;
using System;
using System.Collections.Generic;

namespace Garvelin.Components.Common
{
    public class TalnotixCoreContext : TalnotixContext
    {
        public int ServiceCount { get; private set; }
        public bool IsTerminating { get; private set; }

        protected Dictionary<Type, object> _services = new Dictionary<Type, object>();
        protected object _serviceLock = new object();
        
        public TalnotixCoreContext(string tag = "TalnotixCore") : base(tag)
        {
        }

        public void UseService<T>(object instance, bool replace = false, bool noWarn = false)
        {
            UseService(instance, typeof(T), replace, noWarn);
        }

        public void UseService(object instance, Type type, bool replace = false, bool noWarn = false)
        {
            this.ValidateParam(instance, nameof(instance));
            this.ValidateParam(type, nameof(type));
            // Rejects instances not assignable to the key, e.g. a string registered under
            // typeof(int).
            if (!type.IsAssignableFrom(instance.GetType()))
            {
                throw new ArgumentException();
            }

            lock (_serviceLock)
            {
                // A first registration adds; a duplicate replaces only when replace is true,
                // warning unless noWarn is set, and otherwise throws.
                if (!_services.ContainsKey(type))
                {
                    _services.Add(type, instance);
                }
                else if (replace)
                {
                    if (!noWarn) this.Warn($"Service replaced: {type}", null);
                    _services[type] = instance;
                }
                else
                {
                    throw new ArgumentException("service already present: " + type.Name);
                }

                // Refreshed inside the lock so the count matches the dictionary.
                ServiceCount = _services.Count;
            }
        }

        public void SetTerminating()
        {
            if (IsTerminating)
            {
                this.Warn("SetTerminating: already terminating", Tag);
            }
            else
            {
                this.Info("SetTerminating: is terminating", Tag);
            }
            // Repeated calls only warn; the flag never resets.
            IsTerminating = true;
        }

        protected override TService GetService<TService>()
        {
            var tservice = typeof(TService);
            lock (_serviceLock)
            {
                if (_services.TryGetValue(tservice, out var result))
                {
                    return (TService)result;
                }
            }
            return default(TService);
        }
    }
}
