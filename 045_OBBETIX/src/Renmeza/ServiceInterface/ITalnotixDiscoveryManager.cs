using Garvelin.Components.Common;
using System;
using System.Collections.Specialized;

namespace Renmeza.ServiceInterface
{
	/// <summary>
	/// Kept for existing callers; the attribute's false flag makes use a warning, not an error.
	/// </summary>
	[Obsolete( "Will be removed soon. Use Garvelin.Components.Microservice.IDiscoveryService instead.", false )]
	public interface ITalnotixDiscoveryManager
	{
		// [Init]...

		/// <summary>Ensures this interface is initialized and ready for use</summary>
		void EnsureInit();

		/// <summary>True when this interface is fully Initialized.</summary>
		bool IsReady { get; }

		/// <summary>For one time use, called when ever IsReady transitions from false -> true</summary>
		Action OnReady { get; set; }



		// [Routing]...

		/// <summary>Returns the url of a service at the given endpoint. EnsurInit() MUST be called and have completed before call this method.</summary>
		string GetAddress( string microserviceKey, string endpointName, NameValueCollection endpointParams = null );

		/// <summary> Returns an TalnotixAuthHolder instance with TalnotixAuthKind set to TalnotixAuthKind.Bearer and the token from local security or ThirdParty cas server</summary>
		TalnotixAuthHolder GetAuth( bool reauthentiate = false );
	}
}
