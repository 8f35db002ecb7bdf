/*
 * Reads, replaces and deletes the fuel rows linked to an airfield, building each SQL statement as
 * text in the _queryBuilder inherited from MapperBase. Each Queries helper clears that builder
 * before writing to it, and the public methods clear it again once they finish. GetFuels opens its
 * own command. SaveAirfieldFuel and DeleteAirfieldFuel run inside a caller-supplied transaction
 * and report success as a bool instead of throwing. SaveAirfieldFuel calls DeleteAirfieldFuel
 * first and then inserts every fuel the airfield holds.
 */
using System;
using System.Data;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Connection;
using Garvelin.Common;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess
{
    public class AirfieldFuelMapper : MapperBase
    {
        #region Constructor
        public AirfieldFuelMapper()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds a collection with one Fuel per row. A row whose values cannot be converted is
        /// logged and skipped, and the loop goes on with the next row. Errors from creating or
        /// running the command are not caught here and reach the caller.
        /// </summary>
        public FuelCollection GetFuels(int airfieldId)
        {
            FuelCollection fuels = new FuelCollection();
            // For airfield 42 the builder holds "SELECT AFL_FUL_ID, AFL_PRIOR_REQUEST FROM
            // AIRFIELD_FUEL WHERE AFL_ARF_ID = 42".
            Queries.GetAirfieldFuels(_queryBuilder, airfieldId);

            using (IDbCommand cmd = DatabaseConnector.CreateCommand(DataType.ADM, _queryBuilder.ToString(), false))
            {
                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        try
                        {
                            // The integer in the first column is cast to FuelType, and the second
                            // column becomes the prior-request flag.
                            fuels.Add(new Fuel((FuelType)Convert.ToInt32(rdr[Columns.AFL_FUL_ID]), Convert.ToBoolean(rdr[Columns.AFL_PRIOR_REQUEST])));
                        }
                        catch (System.Threading.ThreadAbortException)
                        {
                            // Thread aborts are rethrown here so they are not logged as ordinary
                            // row errors.
                            throw;
                        }
                        catch (Exception exc)
                        {
                            Logging.Instance.LogError("Exception", exc);
                        }
                    }
                }
            }

            // Clears the shared builder so no text from this query stays behind.
            _queryBuilder.Length = 0;
            return fuels;
        }

        /// <summary>
        /// Returns true only if at least one insert affected a row, so an airfield with no fuels
        /// returns false even when the delete worked.
        /// </summary>
        public bool SaveAirfieldFuel(Airfield airfield, IDbTransaction transaction)
        {
            // If the transaction is not an GarvelinDataTransaction this is null, and the first use
            // throws inside the try, which is logged and returns false.
            GarvelinDataTransaction dataTransaction = transaction as GarvelinDataTransaction;
            bool result = false;
            try
            {
                // The old rows are deleted first, and the inserts run whether or not any rows
                // were removed.
                DeleteAirfieldFuel(airfield.Id, transaction);
                {
                    foreach (Fuel fuel in airfield.Fuel)
                    {
                        // LoadInsertFuel clears the builder itself, so each pass sends only the
                        // statement for the current fuel.
                        Queries.LoadInsertFuel(_queryBuilder, fuel, airfield.Id);
                        if (dataTransaction.ExecuteNonQuery(_queryBuilder.ToString()) > 0)
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Exception", ex);
            }

            _queryBuilder.Length = 0;
            return result;
        }

        /// <summary>
        /// Returns true when at least one row was deleted, so an airfield with no fuel rows gives
        /// false without any error. If an exception is thrown, the builder is not cleared here, but
        /// the next Queries helper clears it anyway.
        /// </summary>
        public bool DeleteAirfieldFuel(int airfieldID, IDbTransaction transaction)
        {
            GarvelinDataTransaction dataTransaction = transaction as GarvelinDataTransaction;
            bool result = false;
            try
            {
                Queries.DeleteAirfieldFuels(_queryBuilder, airfieldID);
                result = dataTransaction.ExecuteNonQuery(_queryBuilder.ToString()) > 0;
                _queryBuilder.Length = 0;

            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Exception", ex);
            }

            return result;
        }
        #endregion

        #region Inner class Columns
        /// <summary>
        /// Ordinal positions into the reader, which must match the column order in SELECT_ALL.
        /// </summary>
        private sealed class Columns
        {
            public const int AFL_FUL_ID = 0;
            public const int AFL_PRIOR_REQUEST = 1;
        }
        #endregion

        #region Inner class Queries
        private sealed class Queries
        {
            /// <summary>
            /// The trailing space keeps the FROM clause added by GetAirfieldFuels apart from the
            /// column list.
            /// </summary>
            const string SELECT_ALL =
                "SELECT AFL_FUL_ID, AFL_PRIOR_REQUEST ";


            #region Airfield Fuel
            public static void GetAirfieldFuels(System.Text.StringBuilder builder, int airfieldId)
            {
                builder.Length = 0;
                builder.Append(SELECT_ALL);
                builder.Append("FROM AIRFIELD_FUEL WHERE AFL_ARF_ID = ");
                builder.Append(airfieldId);
            }

            public static void DeleteAirfieldFuels(System.Text.StringBuilder builder, int airfieldId)
            {
                builder.Length = 0;
                builder.Append("DELETE FROM AIRFIELD_FUEL WHERE AFL_ARF_ID = ");
                builder.Append(airfieldId);
            }

            internal static void LoadInsertFuel(System.Text.StringBuilder builder, Fuel fuel, int airfieldId)
            {
                builder.Length = 0;
                // For airfield 7 and a fuel whose type value is 3 with prior request true, the
                // statement becomes "INSERT ... VALUES ( 7, 3, 1)", because Convert.ToInt32 turns
                // true into 1 and false into 0.
                builder.Append("INSERT INTO AIRFIELD_FUEL (AFL_ARF_ID, AFL_FUL_ID, AFL_PRIOR_REQUEST) VALUES ( ");
                builder.Append(airfieldId);
                builder.Append(", ");
                builder.Append(Convert.ToInt32(fuel.Type));
                builder.Append(", ");
                builder.Append(Convert.ToInt32(fuel.PriorRequest));
                builder.Append(")");
            }
            #endregion
        }
        #endregion Inner class Queries
    }
}
