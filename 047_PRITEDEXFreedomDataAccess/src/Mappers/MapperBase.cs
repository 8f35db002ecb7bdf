using System;
using System.Security.Cryptography;
using System.Text;
using Garvelin.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
	/// <summary>
	/// Base of the mappers that build their SQL as text: one query builder per mapper, the string
	/// escaping that text needs, and the table sequences that hand out new ids.
	/// </summary>
	public abstract class MapperBase
	{
		protected readonly StringBuilder _queryBuilder = new StringBuilder();

		protected static Logging Logger
		{
			get { return Logging.Instance; }
		}

		protected static ISequenceMapper Sequences
		{
			get { return SequenceMapper.Instance; }
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside an SQL string literal; null gives "".
		/// </summary>
		public static string EscapeString(string value)
		{
			return value == null ? string.Empty : value.Replace("'", "''");
		}

		/// <summary>
		/// The MD5 hash of the UTF-8 text as lower-case hex.
		/// </summary>
		public static string MD5Hash(string value)
		{
			using (var md5 = MD5.Create())
			{
				var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
				var builder = new StringBuilder(hash.Length * 2);
				foreach (var b in hash)
				{
					builder.Append(b.ToString("x2"));
				}
				return builder.ToString();
			}
		}
	}
}
