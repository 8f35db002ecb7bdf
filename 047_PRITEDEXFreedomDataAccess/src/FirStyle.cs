/*
 * Lists the FirStyle choices; Standard is the only one.
 */
namespace PRITEDEX.Freedom.DataAccess
{
	public enum FirStyle
	{
		Standard
	}
}
