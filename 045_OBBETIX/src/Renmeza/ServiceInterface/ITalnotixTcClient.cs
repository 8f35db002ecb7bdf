/*
 * Exchanges a username and password for a TalnotixGetTokenResponse.
 */
namespace Renmeza.ServiceInterface
{
	public interface ITalnotixTcClient
	{
		TalnotixGetTokenResponse GetToken( string username, string password );
	}
}
