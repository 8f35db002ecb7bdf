/*
 * Wraps one SQLiteCommand behind IDbCommand and passes most members straight through to it, while
 * each execute path first calls Open. Open and Dispose share the _openedConnection flag, so a
 * connection that was already open stays open for whoever opened it. INSTANCE_COUNT rises in the
 * constructor and falls once in Dispose, so every command must be disposed for the count to return
 * to zero. ReadFromReader runs the query and maps each row through the caller's parse function.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Connection
{
	/// <summary>
	/// A command on one SQLite store. It opens its connection when first run and closes it again
	/// when disposed, if it was the one that opened it. Commands that may write report the rows
	/// they change through DatabaseConnector.QueryProgress.
	/// </summary>
	public class GarvelinDataCommand : IDbCommand
	{
		/// <summary>
		/// The number of commands not yet disposed; CloseAllConnections waits for it to reach zero.
		/// </summary>
		public static volatile int INSTANCE_COUNT;

		private readonly SQLiteConnection _connection;
		private readonly SQLiteCommand _command;
		private readonly bool _isReadOnly;
		private bool _openedConnection;
		private bool _disposed;

		public GarvelinDataCommand(SQLiteConnection connection, string commandText, bool isReadOnly)
		{
			_connection = connection;
			_command = connection.CreateCommand();
			_command.CommandText = commandText;
			_isReadOnly = isReadOnly;

			Interlocked.Increment(ref INSTANCE_COUNT);
		}

		public IDbConnection Connection
		{
			get { return _connection; }
			set { throw new NotSupportedException("The connection of a command cannot be changed."); }
		}

		public IDbTransaction Transaction
		{
			get { return _command.Transaction; }
			// Only an SQLiteTransaction can be set; any other IDbTransaction throws
			// InvalidCastException here.
			set { _command.Transaction = (SQLiteTransaction)value; }
		}

		public string CommandText
		{
			get { return _command.CommandText; }
			set { _command.CommandText = value; }
		}

		public int CommandTimeout
		{
			get { return _command.CommandTimeout; }
			set { _command.CommandTimeout = value; }
		}

		public CommandType CommandType
		{
			get { return _command.CommandType; }
			set { _command.CommandType = value; }
		}

		public IDataParameterCollection Parameters
		{
			get { return _command.Parameters; }
		}

		public UpdateRowSource UpdatedRowSource
		{
			get { return _command.UpdatedRowSource; }
			set { _command.UpdatedRowSource = value; }
		}

		public void AddParameter(string name, object value)
		{
			// A null value is bound as DBNull.Value, so it reaches SQLite as NULL.
			_command.Parameters.AddWithValue(name, value ?? DBNull.Value);
		}

		public void Cancel()
		{
			_command.Cancel();
		}

		public IDbDataParameter CreateParameter()
		{
			return _command.CreateParameter();
		}

		public void Prepare()
		{
			Open();
			_command.Prepare();
		}

		public int ExecuteNonQuery()
		{
			Open();
			return _command.ExecuteNonQuery();
		}

		public IDataReader ExecuteReader()
		{
			Open();
			return _command.ExecuteReader();
		}

		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			Open();
			return _command.ExecuteReader(behavior);
		}

		public object ExecuteScalar()
		{
			Open();
			return _command.ExecuteScalar();
		}

		[NotNull]
		public IList<T> ReadFromReader<T>([NotNull] Function<IDataReader, T> parseFunction)
		{
			return ReadFromReader(parseFunction, int.MaxValue);
		}

		[NotNull]
		public IList<T> ReadFromReader<T>([NotNull] Function<IDataReader, T> parseFunction, int maxResults)
		{
			var results = new List<T>();
			using (var reader = ExecuteReader())
			{
				// The count is checked before Read, so with maxResults of 2 the reader is never
				// moved to a third row; zero or a negative value gives an empty list.
				while (results.Count < maxResults && reader.Read())
				{
					results.Add(parseFunction(reader));
				}
			}
			return results;
		}

		public void Dispose()
		{
			// A second Dispose returns here, so INSTANCE_COUNT is not lowered twice.
			if (_disposed)
			{
				return;
			}
			_disposed = true;

			_command.Dispose();
			if (_openedConnection)
			{
				// Detaches the handler that Open attached for writable commands before the
				// connection closes.
				_connection.Update -= OnUpdate;
				_connection.Close();
			}

			Interlocked.Decrement(ref INSTANCE_COUNT);
		}

		private void Open()
		{
			// An already open connection is used as it is, and _openedConnection stays false, so
			// Dispose will not close it.
			if (_connection.State == ConnectionState.Open)
			{
				return;
			}

			_connection.Open();
			_openedConnection = true;
			// Only writable commands hook Update, which SQLite raises for each row an insert,
			// update or delete changes.
			if (!_isReadOnly)
			{
				_connection.Update += OnUpdate;
			}
		}

		private static void OnUpdate(object sender, UpdateEventArgs e)
		{
			DatabaseConnector.ReportProgress(e);
		}
	}
}
