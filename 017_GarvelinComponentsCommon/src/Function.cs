/*
 * Generic delegates that return a TRet from one or two parameters.
 */
namespace Garvelin.Components.Common
{
	public delegate TRet Function<TParam0, TRet>(TParam0 param);

	public delegate TRet Function<TParam0, TParam1, TRet>(TParam0 param0, TParam1 param1);
}
