using System;
using System.Data.SQLite;

namespace PRITEDEX.Freedom.Connection
{
	/// <summary>
	/// SQRT(x) for the SQL of the stores (nearest airfield and town queries); SQLite builds without
	/// the math functions lack it. Null or negative input gives null.
	/// </summary>
	[SQLiteFunction(Name = "SQRT", Arguments = 1, FuncType = FunctionType.Scalar)]
	public class SqrtFunction : SQLiteFunction
	{
		public override object Invoke(object[] args)
		{
			if (args[0] == null || args[0] is DBNull)
			{
				return null;
			}

			double value = Convert.ToDouble(args[0]);
			return value < 0 ? null : (object)Math.Sqrt(value);
		}
	}
}
