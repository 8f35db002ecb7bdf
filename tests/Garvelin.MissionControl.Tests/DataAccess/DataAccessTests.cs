/*
 * Integration tests over the program's data stores and the files built from them, run against
 * stores supplied by a shared DataStoreFixture. Most tests seed rows with
 * DataStoreFixture.Execute, run an importer that writes an archive into the vector data directory,
 * then read it back through the matching reader and check the fields. Others cover pausing
 * connections, backup and restore, chart tiles and keyed archives, SVG shapes, a small elevation
 * tile and a NOTAM update. Settings such as the data or image directory are changed only inside
 * try/finally, because SystemSettings.Current is a static setting that other tests also read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.Security.ArchiveReader;
using Garvelin.Vector.Compilation;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.DataAccess;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.Airspace;
using PRITEDEX.Freedom.DataAccess.Charts;
using PRITEDEX.Freedom.DataAccess.DetailedAirfields;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.DataAccess.Navaids;
using PRITEDEX.Freedom.DataAccess.Notams;
using PRITEDEX.Freedom.DataAccess.Runways;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Xunit;
using RectangleF = PRITEDEX.Freedom.Drawing.RectangleF;

namespace Garvelin.MissionControl.Tests.DataAccess
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these tests, which write shared
    /// stores and static settings, do not interleave.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class DataAccessTests
    {
        /// <summary>
        /// The fixture's Folder is the scratch directory that tests write their files into.
        /// </summary>
        private readonly DataStoreFixture _stores;

        public DataAccessTests(DataStoreFixture stores)
        {
            _stores = stores;
            // xUnit creates a new instance for each test, so missing stores are created before
            // every test.
            DataStoreSchema.CreateMissingStores();
        }

        /// <summary>
        /// This is evaluated on each access, so it follows any change to the setting.
        /// </summary>
        private static string VectorDirectory => SystemSettings.Current.VectorDataDirectory;

        [Fact]
        public void StoresMissingAtFirstStartAreCreatedFromTheirSchemaAndExistingOnesAreKept()
        {
            Assert.True(DatabaseConnector.CanConnect());
            Assert.True(DatabaseConnector.HasColumn(DataType.Desktop, "UserWaypoint", "latitude"));
            // The schema seeds the MAP sequence so that its next value is 1.
            Assert.Equal(1L, DatabaseConnector.ExecuteScalar(DataType.Application, "SELECT SEQ_NEXT_VALUE FROM SEQUENCE WHERE SEQ_TABLE = 'MAP'", false));

            // A row added to an existing store must survive a second CreateMissingStores call,
            // which shows that existing stores are left as they are.
            DataStoreFixture.Execute(DataType.DEVICE, "INSERT INTO SystemSettings (key, value) VALUES ('COM_PORT', 'COM2')");
            DataStoreSchema.CreateMissingStores();
            Assert.Equal("COM2", DatabaseConnector.ExecuteScalar(DataType.DEVICE, "SELECT value FROM SystemSettings", false));
        }

        [Fact]
        public async Task ACommandAskedForWhileConnectionsArePausedWaitsUntilTheyReopen()
        {
            // With connections closed, CreateCommand is called on a pool thread so the test can
            // watch whether it returns.
            DatabaseConnector.CloseAllConnections();
            var command = Task.Run(() => DatabaseConnector.CreateCommand(DataType.Desktop, "SELECT 1", false));
            // WhenAny returning the delay means the command did not complete within a second.
            // ReopenConnections is in finally so a failed assertion does not leave connections
            // closed for later tests.
            try { Assert.NotSame(command, await Task.WhenAny(command, Task.Delay(1000))); }
            finally { DatabaseConnector.ReopenConnections(); }
            // After reopening, the waiting call has to finish within ten seconds.
            Assert.Same(command, await Task.WhenAny(command, Task.Delay(10000)));
            (await command).Dispose();
        }

        [Fact]
        public void ABackupThatFailsLeavesConnectionsOpen()
        {
            var data = SystemSettings.Current.DataDirectory;
            // A folder that does not exist under the fixture folder makes BackupDatabase fail with
            // an IOException. The real setting is put back in finally.
            SystemSettings.Current.DataDirectory = Path.Combine(_stores.Folder, "NoData");
            try { Assert.ThrowsAny<IOException>(() => DatabaseConnector.BackupDatabase()); }
            finally { SystemSettings.Current.DataDirectory = data; }
            // CanConnect runs on a pool thread and Wait(5000) returns false if it blocks, so
            // connections left paused fail the assertion instead of hanging the test.
            Assert.True(Task.Run(() => DatabaseConnector.CanConnect()).Wait(5000));
        }

        [Fact]
        public void ARestoreWithNoBackupsLeavesConnectionsOpen()
        {
            // With no backup present, RestoreDatabase reports false.
            Assert.False(DatabaseConnector.RestoreDatabase());
            Assert.True(Task.Run(() => DatabaseConnector.CanConnect()).Wait(5000));
        }

        [Fact]
        public void AirfieldAndRunwayReadersReadWhatTheirImportersBuiltFromTheAviationDatabase()
        {
            // Airfield 7 is at Oxford. The frequency, fuel and runway rows all refer to that id,
            // and the parameters pass the enum values as ints.
            DataStoreFixture.Execute(DataType.Airspace_Data, "INSERT INTO AIRFIELD (ARF_ID, ARF_NAME, ARF_LATITUDE, ARF_LONGITUDE, ARF_ALTITUDE, " +
                "ARF_AIRPORT_CODE, ARF_PMI_ID, ARF_PATTERN_ALT) VALUES (7, 'Oxford', 51.837, -1.32, 82, 'EGTK', 'P', 1200)");
            DataStoreFixture.Execute(DataType.Airspace_Data, "INSERT INTO FREQUENCY VALUES (7, @p0, 133.425, @p1)", (int)FrequencyType.Tower, (int)FrequencyCommUnit.HighFrequency);
            DataStoreFixture.Execute(DataType.Airspace_Data, "INSERT INTO AIRFIELD_FUEL VALUES (7, @p0, 0)", (int)FuelType.Avgas100LL);
            DataStoreFixture.Execute(DataType.Airspace_Data, "INSERT INTO RUNWAY VALUES ('R1', 7, 30, 1552, '1552x30', 'Asphalt', 10, '01', '19', 51.837, -1.32)");

            // The importer writes the airfields into the vector directory and is disposed before
            // the readers are created.
            using (var importer = new AirfieldVectorDataImporter(VectorDirectory))
                importer.Import();
            new RunwayImporter(VectorDirectory).Import();

            // The search point 51.8, -1.3 lies near the only airfield, so that airfield is the
            // closest.
            var airfield = new AirfieldReader(false, AirfieldFilters.Create()).GetClosestAirfield(new Location(51.8, -1.3, 0));
            // The name was stored as 'Oxford' and comes back upper-cased.
            Assert.Equal("OXFORD", airfield.Name);
            // Trimming NULs and spaces lets the check pass if the code comes back padded.
            Assert.Equal("EGTK", airfield.Icao.Trim('\0', ' '));
            Assert.Equal(FuelType.Avgas100LL, airfield.AirfieldDefinition.FuelTypes);
            var frequency = Assert.Single(airfield.Frequencies);
            Assert.Equal(133.425, frequency.Value);
            Assert.Equal(FrequencyType.Tower, frequency.Type);

            // Runways are looked up by the airfield id as a string. The description joins the two
            // end designators, '01' and '19'.
            var runway = Assert.Single(new RunwayReader(false).GetAirfieldRunways("7")).WrappedEntity;
            Assert.Equal("01/19", runway.GetDescription());
            Assert.Equal(RunwaySurface.Asphalt, runway.Surface);
            Assert.Equal((short)1552, runway.Length);
        }

        [Fact]
        public void AirspaceReaderReadsTheAirspaceItsImporterBuiltFromTheStoreWhereTheArchiveWasMissing()
        {
            // The zone is now in the General store and its archive has been built. Deleting the
            // archive leaves only the store to read from.
            BuildAirspaceArchive();
            // a machine with no airspace data installed: the reader builds its archive from the store
            File.Delete(AirspaceVectorDataImporter.GetOutputPath(VectorDirectory));

            var found = new AirspaceInfoCollection();
            // The queried box, 51.5 to 52 by -2 to -1, overlaps the zone's bounds of 51.65 to
            // 51.85 by -1.75 to -1.45.
            new AirspaceReader(false, AirspaceFilters.Create()).GetAirspaceInRange(51.5f, 52f, -2f, -1f, 3000f, 0f, found,
                new EnumWrapper(typeof(AirspaceClass), false));

            var airspace = Assert.Single(found);
            Assert.Equal("BRIZE NORTON CTR", airspace.Name);
            Assert.Equal(AirspaceClass.D, airspace.Class);
            // A precision of 0 compares the top altitude rounded to whole metres.
            Assert.Equal(1066, airspace.TopAltitudeMetres, 0);
            // There are four points, one for each corner inserted by BuildAirspaceArchive.
            Assert.Equal(4, airspace.Points.Count);
        }

        /// <summary>One control zone in the General store, and the airspace archive built from it.</summary>
        private static void BuildAirspaceArchive()
        {
            // Rows are inserted only when the table is empty, so tests calling this on the same
            // store do not add the zone twice. The archive is rebuilt on every call.
            if (Convert.ToInt32(DatabaseConnector.ExecuteScalar(DataType.General, "SELECT COUNT(*) FROM AIRSPACE", false)) == 0)
            {
                DataStoreFixture.Execute(DataType.General, "INSERT INTO AIRSPACE VALUES (3, 'BRIZE NORTON CTR', 'Control zone', @p0, 0, 1066, 0, 0, " +
                    "'EG', 'EGVN', 'H24', 'RAF', -1.75, -1.45, 51.85, 51.65)", (int)AirspaceClass.D);
                // The corners are latitude/longitude pairs that match the bounds in the AIRSPACE
                // row. Each point row holds zone id 3, the loop index and the pair.
                var corners = new[] { (51.85, -1.75), (51.85, -1.45), (51.65, -1.45), (51.65, -1.75) };
                for (int i = 0; i < corners.Length; i++)
                    DataStoreFixture.Execute(DataType.General, "INSERT INTO AIRSPACE_POINT VALUES (3, @p0, @p1, @p2)", i, corners[i].Item1, corners[i].Item2);
            }
            new AirspaceVectorDataImporter(VectorDirectory).Import(ConnectionSettings.GetDataStorePath(DataType.General), true);
        }

        [Fact]
        public void NavaidReaderReadsTheNavaidItsImporterBuiltFromTheStore()
        {
            // Navaid 12 is at 52.18, -1.11. The frequency unit and navaid type go in as enum ints.
            DataStoreFixture.Execute(DataType.Airspace_Data, "INSERT INTO NAVAID VALUES (12, 'DAVENTRY', 'DTY', 116.4, 52.18, -1.11, @p0, 'EG', @p1)",
                (int)FrequencyUnit.mHz, (int)NAVAIDType.VOR_DME);

            using (var importer = new NavaidVectorDataImporter(VectorDirectory))
                importer.Import();

            // The bounds 53, 52, -1 and -2 enclose the navaid's position.
            var navaid = Assert.Single(new NavaidReader(false).GetNavaids(53f, 52f, -1f, -2f));
            Assert.Equal("DAVENTRY", navaid.Name);
            Assert.Equal("DTY", navaid.Identifier);
            // The frequency comes back as the decimal 116.4.
            Assert.Equal(116.4m, navaid.Frequency);
            Assert.Equal(NAVAIDType.VOR_DME, navaid.NavaidType);
        }

        [Fact]
        public void DetailedAirfieldLayerIsReadFromItsFileOnceInstalled()
        {
            // no layer while no file is installed
            Assert.Null(DetailedAirfieldReader.Default);

            // an apron at Oxford, as the layer's file holds it
            var io = new StructEntityReader<DetailedAirfieldObjectDefinition>(new DetailedAirfieldObjectDefinition().GetStyleMappings());
            // The builder writes the layer into the vector directory and is disposed before the
            // reader opens it.
            using (var builder = new VectorArchiveBuilder<DetailedAirfieldObjectDefinition>(VectorDirectory, io))
                builder.AddShape(new DetailedAirfieldObjectDefinition(), new List<Location> { new Location(51.836, -1.321, 0), new Location(51.838, -1.319, 0) });

            // The rectangle starts at -1.33, 51.83 and spans 0.02 each way, which encloses both
            // apron points. The second point's latitude is compared to five decimals.
            var apron = Assert.Single(new DetailedAirfieldReader(false).GetData(new RectangleF(-1.33f, 51.83f, 0.02f, 0.02f), null));
            Assert.Equal(51.838, apron.GetAllPoints()[1].Latitude, 5);
        }

        [Fact]
        public void NotamReaderShowsOnlyTheNotamsItsFiltersLetThrough()
        {
            // Notams 1 and 2 start today and notam 3 starts ten days later. InsertNotam makes each
            // one last a single day.
            var from = DateTime.Today;
            InsertNotam(1, "WULW", "UAS FLYING", from);
            InsertNotam(2, "OBCE", "CRANE ERECTED", from);
            InsertNotam(3, "WPLW", "PJE", from.AddDays(10));

            new NotamVectorDataImporter(VectorDirectory).Import();
            // NotamFilters reads the airspace filters, so the airspace archive must be there.
            BuildAirspaceArchive();

            var reader = new NotamReader(false);
            // The filters show map notams without shaped ones, over a window from today to
            // tomorrow. Notam 3 falls outside that window, and notam 2 is left out by the filters
            // as well.
            var filters = NotamFilters.Create();
            filters.ShowOnMap = true;
            filters.ShapedNotams = false;
            filters.StartDate = from;
            filters.EndDate = from.AddDays(1);
            reader.Filters = filters;

            var shown = new List<VectorWrapper<NotamDefinition>>();
            // The box starting at -3, 50 and spanning four degrees each way holds the notams'
            // position, 51.8, -1.3.
            reader.GetData(new RectangleF(-3f, 50f, 4f, 4f), reader.Filters, shown);

            // Only notam 1 is shown, and it is read back with the id A1/24.
            Assert.Equal(new[] { "A1/24" }, shown.Select(n => n.WrappedEntity.NotamId));
        }

        [Fact]
        public void ANotamsCentreIconIsReadBackAsItWasWritten()
        {
            var driver = new NotamDriver();
            var notam = new NotamDefinition { NOF = "EGGN", NotamId = "A9/24", FIR = "EGTT", Code = "WPLW", Location = "EGTK", Description = "PJE",
                CentreIcon = NotamCentreIcon.Parachute };

            // WriteOutEntity and ReadInEntity form a round trip, so the icon set before writing
            // must come back unchanged.
            Assert.Equal(NotamCentreIcon.Parachute, driver.ReadInEntity(driver.WriteOutEntity(notam)).CentreIcon);
        }

        [Fact]
        public void ANotamWithoutAFirIsReadBackWithTheFieldsThatFollowIt()
        {
            var driver = new NotamDriver();
            // FIR is left unset, yet each field written after it must still come back in its own
            // property.
            var notam = new NotamDefinition { NOF = "EGGN", NotamId = "A9/24", Code = "WPLW", Location = "EGTK", Description = "PJE" };

            var read = driver.ReadInEntity(driver.WriteOutEntity(notam));
            Assert.Equal("A9/24", read.NotamId);
            Assert.Equal("WPLW", read.Code);
            Assert.Equal("EGTK", read.Location);
            Assert.Equal("PJE", read.Description);
        }

        private static void InsertNotam(int id, string code, string text, DateTime from)
        {
            // @p0 supplies both the id and the notam number. The position 51.8, -1.3 and radius 2
            // are the same for every notam.
            DataStoreFixture.Execute(DataType.General, "INSERT INTO NOTAM (NTM_ID, NTM_NOF, NTM_SERIES, NTM_NUMBER, NTM_YEAR, NTM_TYPE, NTM_FIR, " +
                "NTM_CODE, NTM_TRAFFIC, NTM_PURPOSE, NTM_SCOPE, NTM_LOCATION, NTM_FROM, NTM_TO, NTM_BOTTOM_FT, NTM_TOP_FT, NTM_DESCRIPTION, NTM_READ, " +
                "NTM_LATITUDE, NTM_LONGITUDE, NTM_RADIUS) VALUES (@p0, 'EGGN', 1, @p0, 24, @p1, 'EGTT', @p2, @p3, @p4, @p5, 'EGTK', @p6, @p7, 0, 2000, " +
                "@p8, 0, 51.8, -1.3, 2)",
                id, (int)NOTAMType.N, code, (int)NOTAMTraffic.V, (int)NOTAMPurpose.Operational, (int)NOTAMScope.W, from, from.AddDays(1),
                text);
        }

        [Fact]
        public void ATownAndAUserWaypointSavedAreFoundAgain()
        {
            // Both towns carry 44, the value stored for AFC in DISPLAY_OPTIONS.
            DataStoreFixture.Execute(DataType.Garvelin, "INSERT INTO DISPLAY_OPTIONS VALUES ('AFC', 44)");
            DataStoreFixture.Execute(DataType.Garvelin, "INSERT INTO TOWN VALUES (5, 'Banbury', 52.06, -1.34, 44)");
            DataStoreFixture.Execute(DataType.Garvelin, "INSERT INTO TOWN VALUES (6, 'Bicester', 51.9, -1.15, 44)");

            // Banbury, at 52.06, -1.34, lies nearer to 52.0, -1.3 than Bicester, at 51.9, -1.15,
            // does.
            Assert.Equal("Banbury", new TownMapper().GetTownsNear(new Location(52.0, -1.3, 0)).Name);

            // Save is given id -1 and returns the id the row was stored under, which the lookup
            // then uses.
            int id = UserDefinedMapper.Save(new UserWaypoint(-1, "FARM STRIP", "FST", 129.825m, 51.95, -1.41, 120f, 0));
            var saved = UserDefinedMapper.GetUserDefinedWaypoint(id);
            Assert.Equal("FARM STRIP", saved.Name);
            Assert.Equal(51.95, saved.Location.Latitude, 6);
            // Searching for FARM finds exactly the saved waypoint.
            Assert.Equal("FARM STRIP", Assert.Single(new UserDefinedMapper().Search("FARM", 5)).Name);
        }

        [Fact]
        public void ChartProviderReturnsTheTilesOfASmallMapSeries()
        {
            // Group 5 belongs to series 901. Its info is saved below as 5.bin, named after the
            // group id, in a folder named after the series code TST.
            var group = new MapGroup(5, 10, 10, 1, "Z1", "", 901);
            var series = new MapSeries(901, new Location(52, -2, 0), new Location(51, -1, 0), false, 1, DateTime.MaxValue, "TST", "Test", "1:500k", 1)
            {
                ZoomLevels = new MapGroupList(901) { group },
                ChartProvider = ChartProviderType.MapFormatV1
            };
            var root = Directory.CreateDirectory(Path.Combine(SystemSettings.Current.ChartsDirectory, "TST")).FullName;
            // The 2 by 2 grid holds the tile indexes 1, 2 and 3 and one 0.
            new MapGroupInfoV1(2, 2, 256, new PrecisionPoint(0, 5120), new SizeF(10, -10), new[] { new[] { 1, 2 }, new[] { 3, 0 } })
                .Save(Path.Combine(root, "5.bin"));

            var tiles = ChartProviderFactory.GetChartProvider(series, null).GetTiles(10, new PrecisionRectangle(0, 5120, 5120, 0));

            // Only the three non-zero indexes come back, and each points at TST.abxa in the series
            // folder.
            Assert.Equal(new long[] { 1, 2, 3 }, tiles.Select(t => t.Index).OrderBy(i => i));
            Assert.All(tiles, t => Assert.Equal(Path.Combine(root, "TST.abxa"), t.Filename));
        }

        [Fact]
        public void DeletingUnusedMapTilesKeepsTheTilesOfTheSeriesWhoseChartFolderIsInstalled()
        {
            // Only TST-Kept has a chart folder.
            Directory.CreateDirectory(Path.Combine(SystemSettings.Current.ChartsDirectory, "TST-Kept"));
            // Each series has one group and each group has one map, linked through MAP_GROUP_MAP.
            DataStoreFixture.Execute(DataType.System, "INSERT INTO MAP_SERIES VALUES (71, 'TST-Kept'), (72, 'TST-Gone')");
            DataStoreFixture.Execute(DataType.System, "INSERT INTO MAP_GROUP (MPG_GROUP_ID, MPG_MPS_ID) VALUES (81, 71), (82, 72)");
            DataStoreFixture.Execute(DataType.System, "INSERT INTO MAP (MAP_Map_Id, MAP_File_Path) VALUES (91, 'TST-Kept\\1.bmp'), (92, 'TST-Gone\\1.bmp')");
            DataStoreFixture.Execute(DataType.System, "INSERT INTO MAP_GROUP_MAP VALUES (81, 91), (82, 92)");

            TileMapper.DeleteUnusedMapTiles(null);

            // group_concat joins the remaining ids, so "91" means map 92 was deleted and map 91
            // was kept. The same holds for the links of groups 82 and 81.
            Assert.Equal("91", DatabaseConnector.ExecuteScalar(DataType.System, "SELECT group_concat(MAP_Map_Id) FROM MAP WHERE MAP_Map_Id IN (91, 92)", false));
            Assert.Equal("81", DatabaseConnector.ExecuteScalar(DataType.System, "SELECT group_concat(MGM_MPG_GROUP_ID) FROM MAP_GROUP_MAP WHERE MGM_MAP_ID IN (91, 92)", false));
        }

        [Fact]
        public void AChartArchiveBuiltInTheOrderOfItsKeysReadsEachTileBackUnderItsOwnKey()
        {
            // two by two tiles at zoom 8, each holding its own column and row
            var keys = new ChartArchiveKeyProvider();
            // This extent yields the four keys of the two by two block.
            keys.SetupZoomExtents(new List<ZoomExtent> { new ZoomExtent(8, 126, 84, 127, 85) });
            var path = Path.Combine(_stores.Folder, "keys.abxa");
            // Tiles are added in UnorderedKeys order. Each tile's two bytes are its own X and Y,
            // so a tile read under the wrong key shows other numbers.
            using (var archive = SecuredArchiveFactory.CreateKeyedArchive(path, keys))
                foreach (var key in keys.UnorderedKeys)
                    archive.AddBytes(key, new[] { (byte)key.X, (byte)key.Y });

            // The archive is opened with a fresh key provider, and the tile at 127, 84 must return
            // bytes 127 and 84.
            using (var archive = SecuredArchiveFactory.OpenKeyedArchive(path, new ChartArchiveKeyProvider()))
                Assert.Equal(new byte[] { 127, 84 }, archive.GetStream(new OsmIndex(8, 127, 84)).GetBytes());
        }

        [Fact]
        public void TheShapesOfAnSvgImageIncludeItsPaths()
        {
            // In a 20 by 20 image, points come back shifted by -10 on both axes and the closing Z
            // adds no point. So M0 0 L10 0 L10 10 gives (-10,-10), (0,-10) and (0,0).
            var shape = Assert.Single(SvgShapes("<path d=\"M0 0 L10 0 L10 10 Z\" fill=\"red\" />"));
            Assert.Equal(new[] { new PointF(-10, -10), new PointF(0, -10), new PointF(0, 0) }, shape.Points);
        }

        [Fact]
        public void AVerticalLineInAnSvgPathMovesDownNotAcross()
        {
            // V10 moves from (0,0) to (0,10), which becomes (-10,0) after the shift.
            var shape = Assert.Single(SvgShapes("<path d=\"M0 0 V10 L10 10 Z\" fill=\"red\" />"));
            Assert.Equal(new[] { new PointF(-10, -10), new PointF(-10, 0), new PointF(0, 0) }, shape.Points);
        }

        [Fact]
        public void ASmoothCurveInAnSvgPathDrawsAsTheCubicCurveItStandsFor()
        {
            // after a curve: its last control point mirrored about the current point; after none: the current point
            Assert.Equal(Assert.Single(SvgShapes("<path d=\"M0 0 C0 10 10 10 10 0 C10 -10 20 -10 20 0\" fill=\"red\" />")).Points,
                Assert.Single(SvgShapes("<path d=\"M0 0 C0 10 10 10 10 0 S20 -10 20 0\" fill=\"red\" />")).Points);
            // With no curve before it, S takes the current point 0,0 as its first control point,
            // which matches C0 0.
            Assert.Equal(Assert.Single(SvgShapes("<path d=\"M0 0 C0 0 10 10 20 0\" fill=\"red\" />")).Points,
                Assert.Single(SvgShapes("<path d=\"M0 0 S10 10 20 0\" fill=\"red\" />")).Points);
        }

        [Fact]
        public void ARelativeQuadraticCurveInAnSvgPathEndsWhereItsOffsetLeadsFromTheCurrentPoint()
        {
            // From (10,0), q5 5 0 10 ends at (10,10), which reads as (0,0) after the shift.
            var shape = Assert.Single(SvgShapes("<path d=\"M0 0 L10 0 q5 5 0 10 Z\" fill=\"red\" />"));
            Assert.Equal(new[] { new PointF(-10, -10), new PointF(0, -10), new PointF(0, 0) }, shape.Points);
        }

        [Fact]
        public void AnArcInAnSvgPathTakesItsSevenValuesAndEndsAtTheLastPair()
        {
            // The radii, rotation and two flags are consumed as part of the seven values, so only
            // 10 10 sets the end point.
            var shape = Assert.Single(SvgShapes("<path d=\"M0 0 L10 0 A5 5 0 0 1 10 10 Z\" fill=\"red\" />"));
            Assert.Equal(new[] { new PointF(-10, -10), new PointF(0, -10), new PointF(0, 0) }, shape.Points);
        }

        [Fact]
        public void ARelativeArcInAnSvgPathEndsWhereItsOffsetLeadsFromTheCurrentPoint()
        {
            // From (10,0), the offset 0 10 ends the arc at (10,10).
            var shape = Assert.Single(SvgShapes("<path d=\"M0 0 L10 0 a5 5 0 0 1 0 10 Z\" fill=\"red\" />"));
            Assert.Equal(new[] { new PointF(-10, -10), new PointF(0, -10), new PointF(0, 0) }, shape.Points);
        }

        [Fact]
        public void EachClassRuleInAnSvgStyleElementStylesItsOwnClass()
        {
            // Class .a gives red and class .b gives blue, in document order.
            var shapes = SvgShapes("<style>.a{fill:red}.b{fill:blue}</style> <path class=\"a\" d=\"M0 0 L10 0 L10 10 Z\" /> <path class=\"b\" d=\"M0 0 L10 0 L10 10 Z\" />");
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb() }, shapes.Select(x => x.Fill.ToArgb()));
        }

        [Fact]
        public void AnSvgElementRightAfterTheStyleElementTakesItsClassStyle()
        {
            // Here no whitespace separates </style> from the path.
            var shape = Assert.Single(SvgShapes("<style>.a{fill:red}</style><path class=\"a\" d=\"M0 0 L10 0 L10 10 Z\" />"));
            Assert.Equal(Color.Red.ToArgb(), shape.Fill.ToArgb());
        }

        [Fact]
        public void AnSvgPathStartingWithARelativeMoveStartsAtItsCoordinates()
        {
            // A leading m10 10 starts at (10,10), which shifts to (0,0).
            var shape = Assert.Single(SvgShapes("<path d=\"m10 10 L10 0 L0 0 Z\" fill=\"red\" />"));
            Assert.Equal(new[] { new PointF(0, 0), new PointF(0, -10), new PointF(-10, -10) }, shape.Points);
        }

        [Fact]
        public void PairsAfterAMoveInAnSvgPathAreLines()
        {
            // The pairs 10 0 and 10 10 after M are read as line points.
            var shape = Assert.Single(SvgShapes("<path d=\"M0 0 10 0 10 10 Z\" fill=\"red\" />"));
            Assert.Equal(new[] { new PointF(-10, -10), new PointF(0, -10), new PointF(0, 0) }, shape.Points);
        }

        [Fact]
        public void SvgDecimalsAreReadWithAPointAlsoWhereTheCultureWritesAComma()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The culture is put back in finally.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The circle spans x from 10 to 15 and y from 7.5 to 12.5. Less 10, this gives the
                // corners (0,-2.5) and (5,2.5).
                var shape = Assert.Single(SvgShapes("<circle cx=\"12.5\" cy=\"10\" r=\"2.5\" fill=\"red\" />"));
                Assert.Equal(new[] { new PointF(0, -2.5f), new PointF(5, 2.5f) }, shape.Points);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnSvgImageSizedInPercentStillGivesItsShapes()
        {
            // With a percentage size, the points come back unshifted.
            var shape = Assert.Single(SvgShapes("<path d=\"M0 0 L10 0 L10 10 Z\" fill=\"red\" />", "width=\"100%\" height=\"100%\""));
            Assert.Equal(new[] { new PointF(0, 0), new PointF(10, 0), new PointF(10, 10) }, shape.Points);
        }

        /// <summary>The shapes SvgMapper reads from an image in the images folder of the given size (20 by 20 unless told) holding the given elements.</summary>
        private IList<ISvgShape> SvgShapes(string elements, string size = "width=\"20\" height=\"20\"")
        {
            var images = SystemSettings.Current.ImageDirectory;
            // The image directory points at an Images folder inside the fixture folder only for
            // this read, and is restored in finally even if GetShapes throws.
            SystemSettings.Current.ImageDirectory = Directory.CreateDirectory(Path.Combine(_stores.Folder, "Images")).FullName;
            try
            {
                File.WriteAllText(Path.Combine(SystemSettings.Current.ImageDirectory, "shape.svg"), "<svg " + size + ">" + elements + "</svg>");
                // The image is requested by its file name without the .svg extension.
                return SvgMapper.Instance.GetShapes("shape");
            }
            finally
            {
                SystemSettings.Current.ImageDirectory = images;
            }
        }

        [Fact]
        public void TerrainProfileHoldsItsEndPointAlsoOnTheTilesEastEdge()
        {
            // a 2 x 2 elevation tile from 52N 2W, a degree a pixel: rows 100 200 and 300 900
            var path = Path.Combine(_stores.Folder, "terrain.tif");
            // The file is written field by field. The six tag entries each take two ushorts and
            // two uints, and the last loop writes the four heights in row order.
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write((short)0x4949); w.Write((short)42); w.Write(8u); w.Write((short)6);
                foreach (var tag in new[] { new uint[] { 256, 4, 1, 2 }, new uint[] { 257, 4, 1, 2 }, new uint[] { 273, 4, 2, 86 },
                    new uint[] { 34735, 3, 4, 94 }, new uint[] { 33922, 12, 6, 102 }, new uint[] { 33550, 12, 3, 150 } })
                {
                    w.Write((ushort)tag[0]); w.Write((ushort)tag[1]); w.Write(tag[2]); w.Write(tag[3]);
                }
                w.Write(0u); w.Write(174u); w.Write(178u);
                foreach (var key in new ushort[] { 1, 1, 0, 0 }) w.Write(key);
                foreach (var value in new double[] { 0, 0, 0, -2, 52, 0, 1, 1, 0 }) w.Write(value);
                foreach (var height in new short[] { 100, 200, 300, 900 }) w.Write(height);
            }
            var tile = new GeoTiff(path);

            // Latitude 51 falls on the second row, so the profile from -2 to -1 gives 300 and 900,
            // with the end point included.
            Assert.Equal(new short[] { 300, 900 }, tile.Profile(new Location(51, -2), new Location(51, -1)));
            // Longitude 0 lies on the tile's east edge, and the profile up to it still reaches the
            // 900.
            Assert.Equal(900, tile.Profile(new Location(51, -2), new Location(51, 0)).Max());
        }

        [Fact]
        public void NotamDisplayRunsAgainAfterAnUpdateThatFailedWhileSwappingItsFiles()
        {
            // The NOTAM and airspace archives exist and the NOTAM display is running before the
            // update.
            new NotamVectorDataImporter(VectorDirectory).Import();
            BuildAirspaceArchive();
            NotamHolder.Start();
            // a finished download: the new data, notices with long texts, and its control file, zipped
            var download = Directory.CreateDirectory(Path.Combine(_stores.Folder, "download")).FullName;
            // A seeded Random makes the 40 descriptions, 65535 characters each, identical on every
            // run.
            var random = new Random(1);
            using (var builder = new NotamArchiveBuilder(download))
                for (int i = 0; i < 40; i++)
                    builder.AddShape(new NotamDefinition { NOF = "EGGN", NotamId = "A" + (i + 4) + "/24", FIR = "EGTT", Code = "WULW", Location = "EGTK",
                        Description = new string(Enumerable.Range(0, 65535).Select(c => (char)('A' + random.Next(26))).ToArray()) },
                        new List<Location> { new Location(51.8, -1.3), new Location(51.9, -1.2) });
            // The control file goes into the zip beside the archive. The zip is placed in the
            // vector directory, which is where the update step below looks.
            File.WriteAllText(Path.Combine(download, "NotamDefinition.control"), "00000002");
            GarvelinZipper.Deflate(new[] { NotamVectorDataImporter.GetOutputPath(download), Path.Combine(download, "NotamDefinition.control") },
                Path.Combine(VectorDirectory, "NotamDefinition.zip"));

            // the swap's last step, setting the files' access rules, fails where the platform has none
            const BindingFlags privateStatic = BindingFlags.NonPublic | BindingFlags.Static;
            // The private static updater methods are invoked by reflection: SetFilename with the
            // vector directory, then UpdatePostDownload as if a WebClient download had completed
            // with no error and no cancellation.
            typeof(NotamUpdater).GetMethod("SetFilename", privateStatic).Invoke(null, new object[] { VectorDirectory });
            typeof(NotamUpdater).GetMethod("UpdatePostDownload", privateStatic).Invoke(null, new object[] { new WebClient(), new AsyncCompletedEventArgs(null, false, null) });

            // The installed archive has the same length as the downloaded one, so the files were
            // swapped before the failing step.
            Assert.Equal(new FileInfo(NotamVectorDataImporter.GetOutputPath(download)).Length, new FileInfo(NotamVectorDataImporter.GetOutputPath(VectorDirectory)).Length);
            // The display is running again after the failed update.
            Assert.True(NotamHolder.IsRunning);
            NotamHolder.Stop();
        }
    }
}
