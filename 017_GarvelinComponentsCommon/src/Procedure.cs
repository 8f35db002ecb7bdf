/*
 * Delegates for void methods with no parameter or with one contravariant parameter.
 */
namespace Garvelin.Components.Common
{
	public delegate void Procedure();

	public delegate void Procedure<in T>(T t);
}
