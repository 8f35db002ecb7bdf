/*
 * Keeps a single User table in the Combined database and reads the stored user from it. On first
 * use of the class, the static constructor builds the column names and SQL text and then checks
 * the table. It creates the table if it is missing; if the table exists without the password
 * column, it rebuilds it with that column while keeping existing rows. GetUser turns the first row
 * returned into a User through DomainFactory, and returns null when there is no row or its values
 * cannot be converted.
 */
using System;
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    public static class UserMapper
    {
        #region Members

        private static readonly string TABLE_USER;

        private static readonly string USER_USERID;
        private static readonly string USER_EMAIL;
        private static readonly string USER_TEL;
        private static readonly string USER_LOGGEDIN;
        private static readonly string USER_LANG;
        private static readonly string USER_FIRSTNAME;
        private static readonly string USER_LASTNAME;
        private static readonly string USER_REGKEY;
        private static readonly string USER_IV;
        private static readonly string USER_SYNCREQ;
        private static readonly string USER_PASSWORD;

        private static readonly string SelectAll;
        private static readonly string CreateTableUser;
        private static readonly string AlterDeviceTableUser;
        private static readonly string AlterTableDeviceCleanup;

        #endregion //members

        #region Constructors

        static UserMapper()
        {
            TABLE_USER = "User";

            USER_USERID = "userId";
            USER_EMAIL = "email";
            USER_TEL = "telephone";
            USER_LOGGEDIN = "loggedIn";
            USER_LANG = "langCode";
            USER_FIRSTNAME = "firstname";
            USER_LASTNAME = "lastname";
            USER_REGKEY = "registrationKey";
            USER_IV = "IV";
            USER_SYNCREQ = "syncRequired";
            USER_PASSWORD = "password";

            SelectAll = string.Format(@"SELECT
                 {0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}
              FROM
                 {11} "
                , USER_USERID
                , USER_EMAIL
                , USER_TEL
                , USER_LOGGEDIN
                , USER_LANG
                , USER_FIRSTNAME
                , USER_LASTNAME
                , USER_REGKEY
                , USER_IV
                , USER_SYNCREQ
                , USER_PASSWORD
                , TABLE_USER);

            // The table name is argument 11, so the column arguments keep the same positions 0 to
            // 10 as in SelectAll.
            CreateTableUser = string.Format(@"CREATE TABLE {11}
        (
            {0} INTEGER PRIMARY KEY,
            {1} VARCHAR,
            {2} VARCHAR,
            {3} BOOL,
            {4} INTEGER,
            {5} VARCHAR,
            {6} VARCHAR,
            {7} VARCHAR,
            {8} VARCHAR,
            {9} BOOL,
            {10} VARCHAR
        );
            "
                , USER_USERID
                , USER_EMAIL
                , USER_TEL
                , USER_LOGGEDIN
                , USER_LANG
                , USER_FIRSTNAME
                , USER_LASTNAME
                , USER_REGKEY
                , USER_IV
                , USER_SYNCREQ
                , USER_PASSWORD
                , TABLE_USER);

            // The migration script drops any leftover UserALTER table, renames the current table
            // to UserALTER, creates the new table and copies the rows across. Arguments 2 to 11
            // are the ten older columns, and the literal '' fills the password column; argument 12
            // is not referenced.
            AlterDeviceTableUser = string.Format(@" DROP TABLE IF EXISTS {0}ALTER;
              ALTER TABLE {0} RENAME TO {0}ALTER;
              {1}
              INSERT INTO {0} 
              SELECT {2},{3},{4},{5},{6},{7},{8},{9},{10},{11},'' 
              FROM {0}ALTER;
              "
                , TABLE_USER
                , CreateTableUser
                , USER_USERID
                , USER_EMAIL
                , USER_TEL
                , USER_LOGGEDIN
                , USER_LANG
                , USER_FIRSTNAME
                , USER_LASTNAME
                , USER_REGKEY
                , USER_IV
                , USER_SYNCREQ
                , USER_PASSWORD);

            // Run after the migration script to remove the renamed table that holds the old rows.
            AlterTableDeviceCleanup = string.Format("DROP TABLE {0}ALTER;", TABLE_USER);

            // This runs once, when the class is first used. An exception here surfaces as a
            // TypeInitializationException on every later use of UserMapper.
            if (!Connection.DatabaseConnector.HasTable(DataType.Combined, TABLE_USER))
            {
                Connection.DatabaseConnector.ExecuteNonQuery(DataType.Combined, CreateTableUser, true);
            }
            else
            {
                // The password column marks the current schema: a table without it is rebuilt, and
                // a table with it is left alone.
                if (!Connection.DatabaseConnector.HasColumn(DataType.Combined, TABLE_USER, USER_PASSWORD))
                {
                    Connection.DatabaseConnector.ExecuteNonQuery(DataType.Combined, AlterDeviceTableUser, true);
                    Connection.DatabaseConnector.ExecuteNonQuery(DataType.Combined, AlterTableDeviceCleanup, true);
                }
            }
        }

        #endregion //constructors

        public static User GetUser()
        {
            User result = null;

            using (System.Data.IDbCommand command = Connection.DatabaseConnector.CreateCommand(DataType.Combined, SelectAll, false))
            {
                using (System.Data.IDataReader reader = command.ExecuteReader())
                {
                    // Only the first row is read; any further rows are ignored.
                    if (reader.Read())
                    {
                        try
                        {
                            var syncRequiredRow = reader[USER_SYNCREQ];
                            var syncRequired = false;
                            // A NULL syncRequired becomes false. NULL in other columns behaves as
                            // Convert does: string columns give an empty string, while userId and
                            // loggedIn throw, which the catch below turns into a null result.
                            if (syncRequiredRow != DBNull.Value)
                            {
                                syncRequired = Convert.ToBoolean(syncRequiredRow);
                            }
                            // The IV is stored as text and passed on as its UTF-8 bytes.
                            result = DomainFactory.GetUser(
                                    Convert.ToInt32(reader[USER_USERID])
                                , Convert.ToString(reader[USER_EMAIL])
                                , Convert.ToString(reader[USER_TEL])
                                , Convert.ToBoolean(reader[USER_LOGGEDIN])
                                , Convert.ToString(reader[USER_LANG])
                                , Convert.ToString(reader[USER_FIRSTNAME])
                                , Convert.ToString(reader[USER_LASTNAME])
                                , Convert.ToString(reader[USER_REGKEY])
                                , System.Text.UTF8Encoding.UTF8.GetBytes(Convert.ToString(reader[USER_IV]))
                                , syncRequired
                                , Convert.ToString(reader[USER_PASSWORD])
                                );
                        }
                        catch (System.Threading.ThreadAbortException)
                        {
                            // Thread aborts are rethrown before the general handler below, so only
                            // other failures are logged and swallowed.
                            throw;
                        }
                        catch (Exception error)
                        {
                            Logging.Instance.LogError("Exception",
                                  error);
                        }
                    }
                }
            }

            // Null when the table has no rows or the row could not be converted.
            return result;
        }
    }
}
