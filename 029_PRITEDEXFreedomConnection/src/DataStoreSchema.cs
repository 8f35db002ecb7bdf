using System;
using System.Data.SQLite;
using System.IO;
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;

namespace PRITEDEX.Freedom.Connection
{
	/// <summary>
	/// Creates the stores that are missing from the data directory, each from its schema file
	/// (Schema\&lt;DataType&gt;.sql beside the program). Stores that exist are left as they are.
	/// </summary>
	public static class DataStoreSchema
	{
		public static string SchemaDirectory
		{
			get { return Path.Combine(DatabaseConnector.ApplicationDirectory, "Schema"); }
		}

		public static void CreateMissingStores()
		{
			foreach (DataType dataType in Enum.GetValues(typeof(DataType)))
			{
				CreateStore(dataType, ConnectionSettings.GetDataStorePath(dataType));
			}
		}

		/// <summary>
		/// Creates the store at the path from the schema of its DataType, unless the file exists.
		/// Returns true when a store was created.
		/// </summary>
		public static bool CreateStore(DataType dataType, string path)
		{
			var schemaPath = Path.Combine(SchemaDirectory, dataType + ".sql");
			if (File.Exists(path) || !File.Exists(schemaPath))
			{
				return false;
			}

			try
			{
				using (var connection = new SQLiteConnection(new ConnectionSettings().GetProtectedDbConnectionString(path, true, false, false)))
				{
					connection.Open();
					using (var command = connection.CreateCommand())
					{
						command.CommandText = File.ReadAllText(schemaPath);
						command.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Failed to create the store from its schema", ex, path);
				File.Delete(path);
				return false;
			}

			// The General store is the protected one: where the SQLite library can encrypt, it
			// gets the default password straight away.
			if (dataType == DataType.General && ConnectionSettings.CanEncrypt)
			{
				DatabaseConnector.SetDefaultPassword(path);
			}

			return true;
		}
	}
}
