/*
 * Keeps the next value of each named sequence in an in-memory table and writes each change back
 * with an UPDATE. The table is loaded once from the SEQUENCE table when the single instance is
 * first created through Instance. The constructor reads every row through LoadSequences before any
 * call can be served. GetNextValue only reads the cache. The two setters change the cache first
 * and then call UpdateDatabase, which builds the statement in one shared StringBuilder through
 * Queries.UpdateRecord.
 */
using System;
using System.Collections;

using System.Data;
using System.Text;

using Garvelin.Common;

using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.DataAccess
{
    internal class SequenceMapper : ISequenceMapper
    {
        #region ' Table Constants '

        internal sealed class Tables
        {
            public const string TBL_SEQUENCE = "SEQUENCE";
        }

        #endregion

        #region ' Column Constants '

        internal sealed class Columns
        {
            /// <summary>
            /// Ordinal positions in the rows of SELECT_SEQUENCES, so they must follow the order of
            /// its column list.
            /// </summary>
            public const int SEQ_TABLE = 0;
            public const int SEQ_NEXT_VALUE = 1;
        }

        #endregion

        #region ' Query Constants '

        internal sealed class Queries
        {
            public const string SELECT_SEQUENCES = "SELECT SEQ_TABLE, SEQ_NEXT_VALUE FROM SEQUENCE";

            /// <summary>
            /// Appends the statement to the builder and doubles single quotes in the name so it
            /// stays inside its literal. For "ORDERS" and 7 it appends UPDATE SEQUENCE SET
            /// SEQ_NEXT_VALUE = 7 WHERE SEQ_TABLE = 'ORDERS'.
            /// </summary>
            public static void UpdateRecord(StringBuilder builder, string tableName, int nextValue)
            {
                builder.Append("UPDATE SEQUENCE SET SEQ_NEXT_VALUE = ");
                builder.Append(nextValue);
                builder.Append(" WHERE SEQ_TABLE = '");
                builder.Append(tableName == null ? null : tableName.Replace("'", "''"));
                builder.Append("'");
            }
        }

        #endregion

        #region ' Fields '

        private static volatile ISequenceMapper _instance;
        /// <summary>
        /// Maps a table name to its boxed int next value. It is filled only by LoadSequences and
        /// changed only by the two setters.
        /// </summary>
        private Hashtable _cache;
        private StringBuilder _queryBuilder;

        #endregion 

        #region ' Properties '

        public static ISequenceMapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    // By using this pattern of a lock block surrounded by a null check
                    // we can achieve thread safety without taking the performance hit 
                    // of locking the object every time we call this method.
                    lock( _lock )
                    {
                        if (_instance == null)
                        {
                            _instance = new SequenceMapper();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region ' Constructor '

        /// <summary>
        /// Reads the sequences at once. A database error here propagates out of Instance, and no
        /// instance is stored.
        /// </summary>
        private SequenceMapper()
        {
            _queryBuilder = new StringBuilder();
            LoadSequences();
        }
        #endregion

        #region ' Public Members '

        public int GetNextValue(string tableName)
        {
            // Returns the cached value without changing it. A name not in the cache yields null,
            // and unboxing that null throws.
            return (int) _cache[tableName];
        }

        /// <summary>
        /// Adds one to the cached value, so a cached 41 becomes 42, which is stored and then
        /// written.
        /// </summary>
        public void SetNextvalue(string tableName)
        {
            int nextValue = (int) _cache[tableName];
            
            nextValue ++;
            
            _cache[tableName] = nextValue;
            
            // The cache is updated before the database. A failed write is logged and rethrown, so
            // the cache and the table can then differ until the next load.
            UpdateDatabase(tableName, nextValue);
        }

        /// <summary>
        /// Overwrites the cached value with no check against the old one, then writes it.
        /// </summary>
        public void SetNextValue(string tableName, int nextValue)
        {
            _cache[tableName] = nextValue;

            UpdateDatabase(tableName, nextValue);
        }

        #endregion

        #region ' Private Members '

        private static object _lock = new object();

        private void LoadSequences()
        {
            _cache = new Hashtable();

            // Create a command
            using (IDbCommand command = DatabaseConnector.CreateCommand(DataType.Application, Queries.SELECT_SEQUENCES, false ))
            {
                // Create a reader
                using (IDataReader reader = command.ExecuteReader())
                {
                    // Iterate through the results
                    while (reader.Read())
                    {
                        // A row whose values will not convert, or whose name is already cached
                        // (Hashtable.Add throws on a duplicate key), is logged and skipped, and
                        // reading goes on with the next row.
                        try
                        {
                            // Add each record as it is found
                            _cache.Add(
                                Convert.ToString(reader[Columns.SEQ_TABLE]),
                                Convert.ToInt32(reader[Columns.SEQ_NEXT_VALUE])
                                );
                        }
                        catch (System.Threading.ThreadAbortException)
                        {
                            // A thread abort is passed on rather than logged as a bad row.
                            throw;
                        }
                        catch(Exception ex)
                        {   
                            Logging.Instance.LogError("Exception", ex);
                        }
                    }
                }
            }
        }

        private void UpdateDatabase(string tableName, int current)
        {
            // Clears whatever the shared builder still holds, such as the text left behind by an
            // earlier failed write.
            _queryBuilder.Length = 0;
            
            try
            {
                Queries.UpdateRecord(_queryBuilder, tableName, current);
                DatabaseConnector.ExecuteNonQuery(DataType.Application, _queryBuilder.ToString(), true);
            }
            catch(System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch(Exception ex)
            {
                Logging.Instance.LogError("Exception", ex);
                // Rethrown after logging, so the clearing below runs only when the write succeeds.
                throw;
            }

            _queryBuilder.Length = 0;
        }

        #endregion
    }
}
