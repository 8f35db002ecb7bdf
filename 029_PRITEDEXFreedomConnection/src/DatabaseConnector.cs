/*
 * Opens SQLite connections, commands and transactions for the application's data stores, and
 * manages those stores as a whole: backup, restore, vacuum, integrity check and password changes.
 * Connection strings come from one shared static settings object, which password changes and
 * restores replace, so every later connection uses the new settings. A static counter pauses new
 * commands and transactions: CloseAllConnections raises it and waits, and ReopenConnections lowers
 * it. Because of this, each store-wide operation brackets its file or password work between those
 * two calls. The per-instance API wraps a single connection for callers that manage its lifetime
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;
using Garvelin.Components.Common;
using SystemSettings = PRITEDEX.Freedom.Settings.SystemSettings;
using ProgressEventArgs = PRITEDEX.Freedom.Domain.ProgressEventArgs;

namespace PRITEDEX.Freedom.Connection
{
	public class DatabaseConnector : IDisposable
	{
		/// <summary>
		/// Shared by every static and instance method to build connection strings. TrySetPassword,
		/// ChangePassword and RestoreDatabase replace it, so it is not fixed after startup.
		/// </summary>
		private static ConnectionSettings _connectionSettings = new();

		public static string ApplicationDirectory { get { return SystemSettings.Current.ApplicationDirectory; } }

		public static string DataDirectory { get { return SystemSettings.Current.DataDirectory; } }

		public static string ImagesDirectory { get { return Path.Combine(ApplicationDirectory, "Images"); } }

		public static string GetDataSourcePath(DataType dataType)
		{
			// Absolute path of the store for this data type. RestoreDatabase uses it to delete and
			// replace the store files.
			return ConnectionSettings.GetDataStorePath(dataType);
		}

		[NotNull]
		public static string GetRelativeDataSourcePath(DataType dataType)
		{
			return ConnectionSettings.GetRelativeDataStorePath(dataType);
		}

		// Fields...
		private readonly SQLiteConnection _connection;
		private readonly bool _isWriteAccessRequired;
		/// <summary>
		/// Pause counter: CloseAllConnections increments it and ReopenConnections decrements it,
		/// clamped at zero. While it is above zero, the static CreateCommand and BeginTransaction
		/// calls spin before opening anything. Calls can nest, for example ChangePassword around
		/// BackupDatabase.
		/// </summary>
		private static volatile int _connectionsClosed = 0;
		/// <summary>
		/// Environment.TickCount deadline, set 30 s ahead by CloseAllConnections. A waiting caller
		/// that sees it has passed clears the pause counter itself.
		/// </summary>
		private static volatile int _lockTimeOut = 0;

		// Public interface...
		public static event ProgressEventHandler QueryProgress;

		/// <summary>
		/// The two flags are passed inverted to the settings object, as isProtected and
		/// writeAccessRequired are in every static overload. The connection is only constructed
		/// here, not opened.
		/// </summary>
		public DatabaseConnector(string databasePath, bool writeAccessRequired, bool isProtected)
		{
			var connectionString = _connectionSettings.GetProtectedDbConnectionString(databasePath, !isProtected, !writeAccessRequired);
			_connection = new(connectionString);
			_isWriteAccessRequired = writeAccessRequired;
		}

		public void Dispose()
		{
			_connection.Dispose();
		}

		public GarvelinDataCommand CreateCommand(string commandText)
		{
			// Each command made here shares this instance's connection, so disposing the connector
			// affects all of them.
			return new(_connection, commandText, _isWriteAccessRequired);
		}

		public IDbConnection Connection
		{
			get { return _connection; }
		}

		public static GarvelinDataCommand CreateCommand(string databasePath, string commandText, bool writeAccessRequired, bool isProtected)
		{
			// Spins until the store-wide pause ends. If the deadline from CloseAllConnections has
			// passed, the counter is forced to zero and an error is logged, so a pause that is
			// never released cannot block callers indefinitely.
			while (_connectionsClosed > 0)
			{
				lock (typeof(DatabaseConnector))
				{
					if (_lockTimeOut < Environment.TickCount)
					{
						_connectionsClosed = 0;

						Logging.Instance.LogError("Thread lock timed out...");
					}
				}

				Thread.Sleep(0);
			}

			var connectionString = _connectionSettings.GetProtectedDbConnectionString(databasePath, !isProtected, !writeAccessRequired);
			SQLiteConnection connection = new(connectionString);
			// A new connection is created for each command, and the command receives it.
			return new(connection, commandText, !writeAccessRequired);
		}

		public static GarvelinDataTransaction BeginTransaction(DataType dataType)
		{
			// The General store is the only data type treated as protected. The same rule appears
			// in every DataType overload below.
			return BeginTransaction(ConnectionSettings.GetDataStorePath(dataType), dataType == DataType.General, null, null);
		}

		public static GarvelinDataTransaction BeginTransaction(DataType dataType, string attachDBName, string attachDBPath)
		{
			return BeginTransaction(ConnectionSettings.GetDataStorePath(dataType), dataType == DataType.General, attachDBName, attachDBPath);
		}

		public static GarvelinDataTransaction BeginTransaction(string databasePath, bool isProtected, string attachDBName,
																 string attachDBPath)
		{
			// The same pause-and-timeout wait as in CreateCommand, so transactions also do not
			// start during a backup, restore or password change.
			while (_connectionsClosed > 0)
			{
				lock (typeof(DatabaseConnector))
				{
					if (_lockTimeOut < Environment.TickCount)
					{
						_connectionsClosed = 0;

						Logging.Instance.LogError("Thread lock timed out...");
					}
				}

				Thread.Sleep(0);
			}

			// The last flag is always false, whatever access the caller needs. attachDBName and
			// attachDBPath go to the transaction unchanged and may be null.
			var connectionString = _connectionSettings.GetProtectedDbConnectionString(databasePath, !isProtected, false);
			SQLiteConnection connection = new(connectionString);
			return new(connection, attachDBName, attachDBPath);
		}

		public static GarvelinDataCommand CreateCommand(DataType dataType, string commandText, bool writeAccessRequired)
		{
			return CreateCommand(ConnectionSettings.GetDataStorePath(dataType), commandText, writeAccessRequired, dataType == DataType.General);
		}

		public static GarvelinDataCommand CreateCommand(DataType dataType, bool writeAccessRequired)
		{
			return CreateCommand(ConnectionSettings.GetDataStorePath(dataType), string.Empty, writeAccessRequired, dataType == DataType.General);
		}

		public static GarvelinDataCommand CreateCommand(string databasePath, bool writeAccessRequired, bool isProtected)
		{
			return CreateCommand(databasePath, string.Empty, writeAccessRequired, isProtected);
		}

		public static bool HasTable(string path, string tableName, bool isProtected)
		{
			// HasDatabase first confirms the file exists and can actually be opened with the
			// current settings. A wrong password therefore makes this return false instead of
			// throwing.
			if (!HasDatabase(path, isProtected))
			{
				return false;
			}

			using var command = CreateCommand(path, false, isProtected);

			// This matches any sqlite_master entry with that name, not only tables.
			command.CommandText = "SELECT name FROM sqlite_master WHERE name=@name";
			command.AddParameter("@name", tableName);
			using var reader = command.ExecuteReader();
			if (reader.Read())
			{
				return true;
			}

			return false;
		}

		public static bool HasDatabase(DataType dataType)
		{
			if (!File.Exists(ConnectionSettings.GetDataStorePath(dataType)))
			{
				return false;
			}

			return HasDatabase(ConnectionSettings.GetDataStorePath(dataType), dataType == DataType.General);
		}

		public static bool HasDatabase(string path, bool isProtected)
		{
			if (!File.Exists(path))
			{
				return false;
			}

			try
			{
				// Opening and closing without a query is enough to prove that the file is readable
				// with the current password. Any failure is logged and reported as false.
				var connectionString = _connectionSettings.GetProtectedDbConnectionString(path, !isProtected, true);
				using var connection = new SQLiteConnection(connectionString);
				connection.Open();
				connection.Close();
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("DatabaseConnector.HasDatabase error", ex, path);
				return false;
			}

			return true;
		}

		public static bool HasTable(DataType dataType, string tableName)
		{
			return HasTable(ConnectionSettings.GetDataStorePath(dataType), tableName, dataType == DataType.General);
		}

		public static bool HasColumn(DataType dataType, string table, string column)
		{
			if (!HasTable(dataType, table))
			{
				return false;
			}

			var sql = string.Format("PRAGMA table_info('{0}');", table.Replace("'", "''"));
			using var command = CreateCommand(dataType, sql, false);
			using var reader = command.ExecuteReader();
			while (reader.Read())
			{
				// The comparison is ordinal and case-sensitive against the name column of
				// table_info.
				if (reader["name"].ToString() == column)
				{
					return true;
				}
			}
			return false;
		}

		public static object ExecuteScalar(DataType dataType, string commandText, bool isWrite)
		{
			using var command = CreateCommand(dataType, isWrite);

			command.CommandText = commandText;

			return command.ExecuteScalar();
		}

		public object ExecuteScalar(string commandText)
		{
			// Uses the raw connection held by this instance instead of the static factory, so the
			// pause counter is not consulted.
			using var command = _connection.CreateCommand();
			command.CommandText = commandText;

			return command.ExecuteScalar();
		}

		public static int ExecuteNonQuery(DataType dataType, string commandText, bool isWrite)
		{
			using var command = CreateCommand(dataType, isWrite);

			command.CommandText = commandText;

			return command.ExecuteNonQuery();
		}

		public static int ExecuteNonQuery(string databasePath, string commandText, bool isWrite, bool isProtected)
		{
			// The command is created empty and the text assigned afterwards, which gives the same
			// result as passing it in directly.
			using var command = CreateCommand(databasePath, string.Empty, isWrite, isProtected);

			command.CommandText = commandText;

			return command.ExecuteNonQuery();
		}

		[NotNull]
		public static IList<T> ExecuteReader<T>(string dbPath, string commandText, bool isWrite, bool isProtected, [NotNull] Function<IDataReader, T> parseFunction)
		{
			using var command = CreateCommand(dbPath, commandText, isWrite, isProtected);

			return command.ReadFromReader(parseFunction);
		}

		[NotNull]
		public static IList<T> ExecuteReader<T>(DataType dataType, string commandText, bool isWrite, [NotNull] Function<IDataReader, T> parseFunction)
		{
			using var command = CreateCommand(dataType, commandText, isWrite);

			return command.ReadFromReader(parseFunction);
		}

		[NotNull]
		public static IList<T> ExecuteReader<T>(DataType dataType, string commandText, bool isWrite,
												   [NotNull] Function<IDataReader, T> parseFunction, int maxResults)
		{
			using var command = CreateCommand(dataType, commandText, isWrite);

			return command.ReadFromReader(parseFunction, maxResults);
		}

		/// <summary>
		/// Pauses all new commands and transactions by raising a shared counter, then waits until
		/// no GarvelinDataCommand instances remain or another thread clears the counter. Every call
		/// must be balanced by ReopenConnections.
		/// </summary>
		public static void CloseAllConnections()
		{
			// The lock is held for the whole wait. As a result, threads that reach the timeout
			// check in CreateCommand or BeginTransaction block on the lock until this method
			// returns.
			lock (typeof(DatabaseConnector))
			{
				_lockTimeOut = Environment.TickCount + 30000;

				_connectionsClosed++;

				do
				{
					Thread.Sleep(0);
					// The deadline is refreshed on every spin, so it only expires 30 s after this
					// method stops waiting.
					_lockTimeOut = Environment.TickCount + 30000;
				} while (GarvelinDataCommand.INSTANCE_COUNT > 0 && _connectionsClosed > 0);

				// Pooled connections would otherwise keep the file open, which would block the
				// copy, delete or rekey operations that follow.
				SQLiteConnection.ClearAllPools();

				Thread.Sleep(0);
			}
		}

		public static void BackupDatabase()
		{
			const int verbosity = 0;

			// Every early return and any exception below still reaches ReopenConnections in the
			// finally block, so the pause is always released.
			CloseAllConnections();

			var databasePath = ConnectionSettings.GetDataStorePath(DataType.General);

			Logging.Instance.LogVerbose("Backing up database...", verbosity);

			// The backup sits beside the store, with the store's full file name followed by a
			// timestamp to the second and .bak.
			var sBackup = string.Format("{0}.{1:yyyyMMddHHmmss}.bak", databasePath, DateTime.Now);

			try
			{
				File.Copy(databasePath, sBackup, true);

				// The copy is rekeyed to the default password, so any backup can later be opened
				// without the user's current password.
				SetDefaultPassword(sBackup);

				// Purge older backups
				var directory = new DirectoryInfo(DataDirectory);

				if (!directory.Exists)
				{
					Logging.Instance.LogError("Data directory does not exist.", directory, verbosity);

					return;
				}

				var files = directory.GetFiles("General.*.bak", SearchOption.TopDirectoryOnly);
				if (files == null || files.Length == 0)
				{
					Logging.Instance.LogError("Data directory contains no backups.", verbosity);

					return;
				}

				// Only one file is removed per backup: the one with the earliest creation time,
				// and only when there are more than ten. With twelve backups, one run leaves
				// eleven.
				if (files.Length > 10)
				{
					var fileToDelete = files[0];
					for (int i = 1, fileCount = files.Length; i < fileCount; i++)
					{
						if (fileToDelete.CreationTimeUtc > files[i].CreationTimeUtc)
						{
							fileToDelete = files[i];
						}
					}

					fileToDelete.Delete();
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError(
					string.Format("Failed to make database backup. May not have write permissions to '{0}'...", sBackup), ex);

				throw;
			}
			finally
			{
				ReopenConnections();
			}
		}

		public static bool RestoreDatabase()
		{
			const int verbosity = 0;

			Logging.Instance.LogInformation("Attempting database restore...", verbosity);

			try
			{
				CloseAllConnections();

				var directory = new DirectoryInfo(DataDirectory);

				if (!directory.Exists)
				{
					Logging.Instance.LogError("Data directory does not exist.", directory, verbosity);
					ReopenConnections();

					return false;
				}

				var files = directory.GetFiles("General.*.bak", SearchOption.TopDirectoryOnly);
				if (files == null || files.Length == 0)
				{
					Logging.Instance.LogError("Data directory contains no backups.", verbosity);
					ReopenConnections();

					return false;
				}

				// Selects the backup with the latest creation time.
				var fileToUse = files[0];
				for (int i = 1, fileCount = files.Length; i < fileCount; i++)
				{
					if (fileToUse.CreationTimeUtc < files[i].CreationTimeUtc)
					{
						fileToUse = files[i];
					}
				}

				if (File.Exists(GetDataSourcePath(DataType.General)))
				{
					File.Delete(GetDataSourcePath(DataType.General));
				}

				// The User store is deleted as well but not restored. Only the General backup is
				// copied back.
				if (File.Exists(GetDataSourcePath(DataType.User)))
				{
					File.Delete(GetDataSourcePath(DataType.User));
				}

				File.Copy(fileToUse.FullName, GetDataSourcePath(DataType.General));

				// Default settings replace the current password, which matches SetDefaultPassword
				// having rekeyed every backup to the default.
				_connectionSettings = new();

				ReopenConnections();

				// An unusable backup is deleted, so the next restore attempt falls back to the
				// next-newest file.
				if (!CanConnect())
				{
					fileToUse.Delete();
				}
			}
			catch (Exception ex)
			{
				// This may run after ReopenConnections has already run in the try block. The clamp
				// in ReopenConnections keeps the counter from going below zero.
				ReopenConnections();

				Logging.Instance.LogError("Failed to restore Database", ex);
			}

			// The result reflects the store's state after restoring, whatever path was taken
			// above.
			return CanConnect();
		}

		public static void ReopenConnections()
		{
			lock (typeof(DatabaseConnector))
			{
				_connectionsClosed--;
				while (_connectionsClosed < 0)
				{
					_connectionsClosed++;
				}

				// After releasing the pause, it waits 200 ms while still holding the lock.
				Thread.Sleep(200);
			}
		}

		public static bool CanConnect()
		{
			// The connection is judged by opening the General store and finding the AIRSPACE table
			// in it.
			return HasTable(DataType.General, "AIRSPACE");
		}

		public static bool TrySetPassword(string password)
		{
			CloseAllConnections();

			// The old settings are kept so they can be put back if the new password does not open
			// the store.
			var settingsCopy = _connectionSettings;

			_connectionSettings = new(password);

			ReopenConnections();

			var result = CanConnect();

			if (!result)
			{
				CloseAllConnections();

				_connectionSettings = settingsCopy;

				ReopenConnections();
			}

			return result;
		}

		public static void CleanDatabases()
		{
			int dataTypeIndex = 0;

			// Values are tried from 0 upward and the loop stops at the first undefined value. For
			// example, if the enum defined 0, 1 and 3, only 0 and 1 would be vacuumed.
			while (Enum.IsDefined(typeof(DataType), dataTypeIndex))
			{
				ExecuteNonQuery((DataType)dataTypeIndex++, "VACUUM", true);
			}
		}

		public static bool IntegrityCheck(string databasePath)
		{
			try
			{
				var connectionString = _connectionSettings.GetProtectedDbConnectionString(databasePath, true, false, false);
				using (var connection = new SQLiteConnection(connectionString))
				{
					connection.Open();

					using (var command = new SQLiteCommand("PRAGMA integrity_check;", connection))
					{
						var integrityCheck = command.ExecuteScalar().ToString();

						Logging.Instance.LogVerbose("Database Integrity Check: " + integrityCheck);
					}

					connection.Close();
					return true;
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Database Corrupted", ex, databasePath);
			}

			return false;
		}

		/// <summary>
		/// This local method is to address a bug whereby the database would be left
		/// unencrypted (but with customized attributes: hiden, system) after first install.
		/// </summary>
		public static bool SetDefaultPassword(string databasePath)
		{
			Exception firstAttemptException = null;
			try
			{
				// The first attempt passes false for the leading flag and the second passes true.
				// The second runs only if the first throws.
				var connectionString = _connectionSettings.GetProtectedDbConnectionString(databasePath, false, false, false);
				using (var connection = new SQLiteConnection(connectionString))
				{
					connection.Open();
					connection.ChangePassword(ConnectionSettings.DEFAULT_PASSWORD);
					connection.Close();
					return true;
				}
			}
			catch (Exception ex)
			{
				firstAttemptException = ex;
			}

			// Second attempt: try assuming the file is encrypted with the default password... 
			try
			{
				var connectionString = _connectionSettings.GetProtectedDbConnectionString(databasePath, true, false, false);
				using (var connection = new SQLiteConnection(connectionString))
				{
					connection.Open();
					connection.ChangePassword(ConnectionSettings.DEFAULT_PASSWORD);
					connection.Close();
					return true;
				}
			}
			catch (Exception ex)
			{
				var info = new FileInfo(databasePath);

				if (!info.Exists)
				{
					if (firstAttemptException != null)
					{
						Logging.Instance.LogError(string.Format("File not found at: '{0}'", databasePath), firstAttemptException);
					}

					Logging.Instance.LogError(string.Format("File not found at: '{0}'", databasePath), ex);
				}
				else if (info.Attributes != FileAttributes.Normal)
				{
					if (firstAttemptException != null)
					{
						Logging.Instance.LogError(string.Format("File at '{0}' has special attributes.", databasePath), firstAttemptException);
					}

					Logging.Instance.LogError(string.Format("File at: '{0}' has special attributes.", databasePath), ex);

					try
					{
						// After the attributes are reset to Normal, the recursive call retries
						// both attempts once. In that call the special-attributes branch no longer
						// applies, which ends the recursion.
						File.SetAttributes(databasePath, FileAttributes.Normal);

						return SetDefaultPassword(databasePath);
					}
					catch (Exception ex2)
					{
						Logging.Instance.LogError(string.Format("Failed to change attributes for '{0}'", databasePath), ex2);
					}
				}
			}

			return false;
		}

		public static bool ChangePassword(string password)
		{
			const int verbosity = 0;

			try
			{
				// This pause plus the nested pause inside BackupDatabase leaves the counter raised
				// until the finally block, so no command runs while the key changes.
				CloseAllConnections();

				var sPath = ConnectionSettings.GetDataStorePath(DataType.General);

				BackupDatabase();

				try
				{
					Logging.Instance.LogVerbose("Unlocking database...", verbosity);
					// On success the shared settings switch to the new password. The return inside
					// using still runs the finally block.
					var connectionString = _connectionSettings.GetProtectedDbConnectionString(sPath, false, false, true, true);
					using (var sql = new SQLiteConnection(connectionString))
					{
						sql.Open();
						sql.ChangePassword(password);
						sql.Close();
						_connectionSettings = new(password);
						return true;
					}
				}
				catch (Exception ex)
				{
					Logging.Instance.LogError("Failed to unlock database...", ex);
				}

				// As a fallback, checks whether the store already opens with the given password.
				// If it does not, the store is replaced from the newest backup.
				var isSuccessful = TrySetPassword(password);

				if (!isSuccessful)
				{
					RestoreDatabase();
				}
				else
				{
					Logging.Instance.LogVerbose("Database unlocked OK...", sPath, verbosity);
				}

				return isSuccessful;
			}
			finally
			{
				ReopenConnections();
			}
		}

		internal static void ReportProgress(UpdateEventArgs e)
		{
			// Delete events report Initial progress and every other event reports DataPartial.
			ProgressType progressType = ProgressType.DataPartial;
			if (e.Event == UpdateEventType.Delete)
			{
				progressType = ProgressType.Initial;
			}

			if (QueryProgress != null)
			{
				// Each subscriber is invoked separately with the row id as both progress values. A
				// throwing handler stops the remaining handlers.
				foreach (var @delegate in QueryProgress.GetInvocationList())
				{
					((ProgressEventHandler)@delegate)(new ProgressEventArgs(e.RowId, e.RowId, progressType, ProgressUnits.DBQueryPer100));
				}
			}
		}
	}
}
