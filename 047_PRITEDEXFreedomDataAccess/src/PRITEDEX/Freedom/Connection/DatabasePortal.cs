/*
 * A public static entry point that forwards each member to DatabaseConnector, so results, side
 * effects and behaviour on bad input are those of DatabaseConnector.
 */
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Connection
{
	public static class DatabasePortal
	{
		public static string ApplicationDirectory
		{
			get { return DatabaseConnector.ApplicationDirectory; }
		}

		public static bool CanConnect()
		{
			return DatabaseConnector.CanConnect();
		}

		public static bool SetPassword(string password)
		{
			return DatabaseConnector.TrySetPassword(password);
		}

		public static void CleanDatabases()
		{
			DatabaseConnector.CleanDatabases(); 
		}

		public static bool ChangePassword(string newPassword)
		{
			return DatabaseConnector.ChangePassword(newPassword);
		}

		public static bool SetDefaultPassword(string databasePath)
		{
			return DatabaseConnector.SetDefaultPassword(databasePath);
		}

		public static string GetDataSourcePath(DataType type)
		{
			return DatabaseConnector.GetDataSourcePath(type);
		}

		[NotNull]
		public static string GetRelativeDataSourcePath(DataType type)
		{
			return DatabaseConnector.GetRelativeDataSourcePath(type);
		}

		public static bool ConnectionsClosed
		{
			// A write-only switch: true calls CloseAllConnections and false calls
			// ReopenConnections. No state is stored, so there is no getter to read it back.
			set
			{
				if (value)
					DatabaseConnector.CloseAllConnections();
				else
					DatabaseConnector.ReopenConnections();
			}
		}

		public static bool IntegrityCheck(string databasePath)
		{
			return DatabaseConnector.IntegrityCheck(databasePath);
		}
	}
}
