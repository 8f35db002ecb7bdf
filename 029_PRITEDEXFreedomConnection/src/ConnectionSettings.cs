using System;
using System.Data.SQLite;
using System.IO;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using SystemSettings = PRITEDEX.Freedom.Settings.SystemSettings;

namespace PRITEDEX.Freedom.Connection
{
	/// <summary>
	/// Where each SQLite store lives (one file per DataType in the data directory) and how its
	/// connection string is built, including the password of the protected stores.
	/// </summary>
	public class ConnectionSettings
	{
		/// <summary>
		/// The password the protected stores ship with and backups are re-keyed to.
		/// </summary>
		public const string DEFAULT_PASSWORD = "Garvelin";

		/// <summary>
		/// A password is only put into a connection string when the SQLite library can encrypt.
		/// The library built for Linux has no codec, so there every store is a plain file.
		/// </summary>
		public static readonly bool CanEncrypt = HasCodec();

		private readonly string _password;

		static ConnectionSettings()
		{
			SQLiteFunction.RegisterFunction(typeof(SqrtFunction));
		}

		public ConnectionSettings() : this(DEFAULT_PASSWORD)
		{
		}

		public ConnectionSettings(string password)
		{
			_password = password;
		}

		[NotNull]
		public static string GetDataStorePath(DataType dataType)
		{
			return Path.Combine(SystemSettings.Current.DataDirectory, GetRelativeDataStorePath(dataType));
		}

		[NotNull]
		public static string GetRelativeDataStorePath(DataType dataType)
		{
			return dataType + ".db";
		}

		public string GetProtectedDbConnectionString(string path, bool notProtected, bool readOnly)
		{
			return GetProtectedDbConnectionString(path, notProtected, readOnly, true, false);
		}

		public string GetProtectedDbConnectionString(string path, bool notProtected, bool readOnly, bool pooling)
		{
			return GetProtectedDbConnectionString(path, notProtected, readOnly, pooling, false);
		}

		public string GetProtectedDbConnectionString(string path, bool notProtected, bool readOnly, bool pooling, bool failIfMissing)
		{
			var builder = new SQLiteConnectionStringBuilder
			{
				DataSource = path,
				Version = 3,
				ReadOnly = readOnly,
				Pooling = pooling,
				FailIfMissing = failIfMissing
			};

			if (!notProtected && CanEncrypt)
			{
				builder.Password = _password;
			}

			return builder.ToString();
		}

		private static bool HasCodec()
		{
			try
			{
				return (SQLiteConnection.InteropCompileOptions ?? string.Empty).Contains("HAS_CODEC");
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
