using System;
using System.Data;
using System.Data.SQLite;

namespace PRITEDEX.Freedom.Connection
{
	/// <summary>
	/// A transaction on one SQLite store, with a second store optionally attached under a schema
	/// name so that statements can move rows between the two. Disposing it without a commit rolls
	/// it back; the connection is closed either way.
	/// </summary>
	public class GarvelinDataTransaction : IDbTransaction
	{
		private readonly SQLiteConnection _connection;
		private readonly SQLiteTransaction _transaction;
		private bool _completed;

		public GarvelinDataTransaction(SQLiteConnection connection, string attachDBName, string attachDBPath)
		{
			_connection = connection;
			_connection.Open();

			if (!string.IsNullOrEmpty(attachDBName))
			{
				using (var attach = _connection.CreateCommand())
				{
					attach.CommandText = "ATTACH DATABASE @path AS \"" + attachDBName.Replace("\"", "\"\"") + "\"";
					attach.Parameters.AddWithValue("@path", attachDBPath);
					attach.ExecuteNonQuery();
				}
			}

			_transaction = _connection.BeginTransaction();
		}

		public IDbConnection Connection
		{
			get { return _connection; }
		}

		public IsolationLevel IsolationLevel
		{
			get { return _transaction.IsolationLevel; }
		}

		public GarvelinDataCommand CreateCommand(string commandText)
		{
			return new GarvelinDataCommand(_connection, commandText, false) { Transaction = _transaction };
		}

		public int ExecuteNonQuery(string commandText)
		{
			using (var command = CreateCommand(commandText))
			{
				return command.ExecuteNonQuery();
			}
		}

		public object ExecuteScalar(string commandText)
		{
			using (var command = CreateCommand(commandText))
			{
				return command.ExecuteScalar();
			}
		}

		public void Commit()
		{
			_transaction.Commit();
			_completed = true;
		}

		public void Rollback()
		{
			_transaction.Rollback();
			_completed = true;
		}

		public void Dispose()
		{
			try
			{
				if (!_completed)
				{
					_transaction.Rollback();
				}
			}
			finally
			{
				_transaction.Dispose();
				_connection.Close();
				_connection.Dispose();
			}
		}
	}
}
