/*
 * Declares general-purpose delegate types for conversions, for procedures with no argument or one
 * argument, and for one- or two-argument functions.
 */
namespace Garvelin.Components.Common.Extensions
{
    public delegate T2 TypeConvert<T1, T2>(T1 t);

    public delegate void Procedure();

    public delegate void Procedure<T>(T t);

    public delegate TRet Function<TParam0, TRet>(TParam0 param);

    public delegate TRet Function<TParam0, TParam1, TRet>(TParam0 param0, TParam1 param1);
}
