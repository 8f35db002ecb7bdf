using System;
using System.Data.SQLite;
using System.IO;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.DataAccess
{
    /// <summary>
    /// Points the data, vector, chart, user and flight log folders of SystemSettings.Current at a
    /// temporary folder, where the stores are created from their schema, and puts them back afterwards.
    /// </summary>
    public class DataStoreFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "i12-data-" + Guid.NewGuid().ToString("N"));
        private readonly string _data, _vector, _charts, _user, _flightLogs, _flightLogsSummary;

        public DataStoreFixture()
        {
            var settings = SystemSettings.Current;
            _data = settings.DataDirectory;
            _vector = settings.VectorDataDirectory;
            _charts = settings.ChartsDirectory;
            _user = settings.UserDirectory;
            _flightLogs = settings.FlightLogsDirectory;
            _flightLogsSummary = settings.FlightLogsSummaryFile;
            settings.UserDirectory = Path.Combine(Folder, "User");
            settings.FlightLogsDirectory = Path.Combine(Folder, "User", "FlightLogs");
            settings.FlightLogsSummaryFile = Path.Combine(Folder, "User", "FlightLogs", "Summary.abfls");
            settings.DataDirectory = settings.VectorDataDirectory = Path.Combine(Folder, "Data");
            settings.ChartsDirectory = Path.Combine(Folder, "Charts");
            DataStoreSchema.CreateMissingStores();
            Service.AviationServicesTests.InsertPlaces();
        }

        /// <summary>Runs one statement on a store, with its values as @p0, @p1, ...</summary>
        public static void Execute(DataType store, string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection("Data Source=" + ConnectionSettings.GetDataStorePath(store)))
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            var settings = SystemSettings.Current;
            settings.DataDirectory = _data;
            settings.VectorDataDirectory = _vector;
            settings.ChartsDirectory = _charts;
            settings.UserDirectory = _user;
            settings.FlightLogsDirectory = _flightLogs;
            settings.FlightLogsSummaryFile = _flightLogsSummary;
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The data-access tests share SystemSettings.Current and the stores: they run alone, after
    /// the others.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class DataStoreCollection : ICollectionFixture<DataStoreFixture>
    {
        public const string Name = "data stores";
    }
}
