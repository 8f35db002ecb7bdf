using Unity;

namespace Garvelin.Components.Common.IoC.Unity
{
    public class TalnotixUnityContext : TalnotixContext
    {
        public TalnotixUnityContext() : this(null) { }

        public TalnotixUnityContext(IUnityContainer container) : base(nameof(TalnotixUnityContext))
        {
            // A null container is replaced by a new UnityContainer, so IoCProvider is never null
            // after construction.
            IoCProvider = container ?? (container = new UnityContainer());
        }

        public IUnityContainer IoCProvider { get; }

        protected override TService GetService<TService>()
        {
            // Resolution failures surface as exceptions from the container.
            return IoCProvider.Resolve<TService>();
        }
    }
}
