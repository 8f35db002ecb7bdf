using Garvelin.Components.Common.Extensions;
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
            IoCProvider = container ?? new UnityContainer();
        }

        public IUnityContainer IoCProvider { get; }

        protected override TService GetService<TService>()
        {
            // Resolution failures surface as exceptions from the container.
            try
            {
                return IoCProvider.Resolve<TService>();
            }
            catch (ResolutionFailedException e)
            {
                // TalnotixContext.GetService swallows this exception, so its cause (which
                // dependency could not be built, and why) is logged here before it is lost. A
                // failed look-up of the log manager itself is not logged, which would recurse.
                if (typeof(TService) != typeof(ITalnotixLogManager))
                {
                    this.Error("cannot resolve " + typeof(TService).Name, e);
                }

                throw;
            }
        }
    }
}
