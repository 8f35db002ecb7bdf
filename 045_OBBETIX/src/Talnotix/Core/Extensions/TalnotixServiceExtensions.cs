using Garvelin.Components.Common;
using Renmeza.ServiceInterface;
using System;

namespace Talnotix.Core.Extensions
{
	/// <summary>
	/// Lookups of the Renmeza services that Garvelin.Components.Common.Extensions does not know.
	/// </summary>
	public static class TalnotixServiceExtensions
	{
		/// <summary>
		/// Returns the registered Renmeza.ServiceInterface.ITalnotixTcClient implementation
		/// </summary>
		public static ITalnotixTcClient GetTcClient( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixTcClient>();
		}

		/// <summary>
		/// Returns the registered Renmeza.ServiceInterface.ITalnotixDiscoveryManager implementation
		/// </summary>
		[Obsolete( "Will be removed soon." )]
		public static ITalnotixDiscoveryManager GetDiscoveryManager( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixDiscoveryManager>();
		}
	}
}
