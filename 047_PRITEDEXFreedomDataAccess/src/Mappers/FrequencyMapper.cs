/*
 * Reads, replaces and deletes the radio frequencies of one airfield in the aviation data store.
 * Reads create their own command. Writes run on a transaction the caller supplies and owns, since
 * nothing here commits or rolls it back.
 */
using System;
using System.Data;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// The radio frequencies of airfields (Frequency table of the aviation database).
    /// </summary>
    public class FrequencyMapper : MapperBase
    {
        /// <summary>
        /// Ordered by value, so an airfield's frequencies come back lowest first.
        /// </summary>
        private const string SELECT_FOR_AIRFIELD =
            "SELECT freq_type_id, freq_value, freq_comm_unit_id FROM Frequency WHERE freq_arf_id = @arfId ORDER BY freq_value";
        private const string DELETE_FOR_AIRFIELD = "DELETE FROM Frequency WHERE freq_arf_id = @arfId";
        private const string INSERT =
            "INSERT INTO Frequency (freq_arf_id, freq_type_id, freq_value, freq_comm_unit_id) VALUES (@arfId, @typeId, @value, @commUnitId)";

        public FrequencyCollection GetFrequencies(int airfieldId)
        {
            var frequencies = new FrequencyCollection();
            using (var command = DatabaseConnector.CreateCommand(DataType.Airspace_Data, SELECT_FOR_AIRFIELD, false))
            {
                command.AddParameter("@arfId", airfieldId);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Type and communication unit are stored as integers and cast back to
                        // their enums.
                        frequencies.Add(new Frequency((FrequencyType)Convert.ToInt32(reader[0]), Convert.ToDouble(reader[1]),
                                                      (FrequencyCommUnit)Convert.ToInt32(reader[2])));
                    }
                }
            }
            return frequencies;
        }

        /// <summary>
        /// Replaces the stored frequencies of the airfield with its current ones, inside the
        /// transaction. False when a statement fails.
        /// </summary>
        public bool SaveFrequencies(Airfield airfield, IDbTransaction transaction)
        {
            // Every statement below is built by this transaction's CreateCommand, so the caller
            // must pass a GarvelinDataTransaction.
            var dataTransaction = transaction as GarvelinDataTransaction;
            try
            {
                // Deleting first makes the save a full replace: saving two frequencies over three
                // stored ones leaves exactly two rows.
                DeleteFrequencies(airfield.Id, dataTransaction);
                // A null frequency list only clears the airfield's stored rows.
                if (airfield.Frequencies != null)
                {
                    foreach (Frequency frequency in airfield.Frequencies)
                    {
                        // One insert per frequency, each with its own command.
                        using (var command = dataTransaction.CreateCommand(INSERT))
                        {
                            command.AddParameter("@arfId", airfield.Id);
                            command.AddParameter("@typeId", (int)frequency.Type);
                            command.AddParameter("@value", frequency.Value);
                            command.AddParameter("@commUnitId", (int)frequency.CommUnit);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false; rows already changed stay in the
                // caller's transaction until it is committed or rolled back.
                Logging.Instance.LogError("Exception", ex);
                return false;
            }
        }

        public bool DeleteAirfieldFrequencies(int airfieldId, IDbTransaction transaction)
        {
            try
            {
                // True only when at least one row was removed, so an airfield with no stored
                // frequencies also gives false.
                return DeleteFrequencies(airfieldId, transaction as GarvelinDataTransaction) > 0;
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Exception", ex);
                return false;
            }
        }

        private static int DeleteFrequencies(int airfieldId, GarvelinDataTransaction transaction)
        {
            using (var command = transaction.CreateCommand(DELETE_FOR_AIRFIELD))
            {
                command.AddParameter("@arfId", airfieldId);
                return command.ExecuteNonQuery();
            }
        }
    }
}
