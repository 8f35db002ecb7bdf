/*
 * Contract for a per-table next value: reading it, setting it without an argument, or setting it
 * to a given number.
 */
using System.Diagnostics.CodeAnalysis;

namespace PRITEDEX.Freedom.DataAccess
{
	[SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces", Justification = "This interface marks acceptable objects for some methods.")]
	public interface ISequenceMapper
	{
		int GetNextValue(string tableName);

		void SetNextvalue(string tableName);

		void SetNextValue(string tableName, int nextValue);
	}
}
