/*
 * Delegate converting a T1 to a T2, contravariant in its input and covariant in its output.
 */
namespace Garvelin.Components.Common
{
	public delegate T2 TypeConvert<in T1, out T2>(T1 t);
}
