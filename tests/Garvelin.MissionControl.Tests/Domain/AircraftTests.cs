/*
 * Checks domain calculations against numbers worked by hand. An aircraft is saved to a temporary
 * file and loaded back, and its takeoff moment and centre of gravity are summed from its arms. A
 * chart series built from groups given out of order must list its zoom levels by pixel width. One
 * cell of the geoid grid is read. The class joins the "Settings store" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using Garvelin.MissionControl.Tests.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Domain
{
    [Collection("Settings store")]
    public class AircraftTests
    {
        [Fact]
        public void SavedAircraftWithArmsGivesTheTakeoffCentreOfGravityAndMoment()
        {
            var aircraft = new Aircraft
            {
                Registration = "G-TEST",
                EmptyWeight = new Weight(600, WeightUnit.Kilograms),
                EmptyCentreOfGravity = new Distance(100, DistanceUnit.Centimetres),
                WeightBalanceArms = new List<WeightBalanceArm>
                {
                    new WeightBalanceArm { Description = "Front seats", Arm = new Distance(120, DistanceUnit.Centimetres), DefaultWeight = new Weight(100, WeightUnit.Kilograms) },
                    new WeightBalanceArm { Description = "Baggage", Arm = new Distance(200, DistanceUnit.Centimetres), DefaultWeight = new Weight(20, WeightUnit.Kilograms) }
                }
            };
            // A new GUID gives each run its own file. The file is deleted right after loading,
            // before any assertion can fail.
            var path = Path.Combine(Path.GetTempPath(), "i11-" + Guid.NewGuid().ToString("N") + ".abac");
            AircraftManager.SaveAircraft(aircraft, path);
            var loaded = AircraftManager.AircraftFromFile(path);
            File.Delete(path);

            // Empty aircraft plus each station, summed in centimetre-kilograms as the weight and
            // balance screen does: 60000 + 12000 + 4000 = 76000 over 720 kg.
            var moment = new Moment(loaded.EmptyCentreOfGravity, loaded.EmptyWeight).GetMoment(DistanceUnit.Centimetres, WeightUnit.Kilograms);
            var weight = loaded.EmptyWeight;
            foreach (var arm in loaded.WeightBalanceArms)
            {
                moment += arm.GetMoment(arm.DefaultWeight).GetMoment(DistanceUnit.Centimetres, WeightUnit.Kilograms);
                weight += arm.DefaultWeight;
            }

            Assert.Equal("G-TEST", loaded.Registration);
            Assert.Equal(76000f, moment, 1);
            Assert.Equal(720f, weight.Kgs, 3);
            // 76000 / 720 = 105.555..., which is 105.56 cm to two decimals.
            Assert.Equal(105.56f, new Distance(moment / weight.Kgs, DistanceUnit.Centimetres).GetValue(DistanceUnit.Centimetres), 2);
        }

        [Fact]
        public void AChartSeriesReadWithItsGroupsOutOfOrderListsItsZoomLevelsByPixelWidth()
        {
            var info = new MapInfo
            {
                Code = "TST-Zooms-Ed1",
                Projection = new MapProjectionInfo { Code = "SMC", ProjectionType = SphericalMercator.PROJECTION_TYPE },
                Groups = new List<MapGroupInfo>
                {
                    new MapGroupInfo { Id = 1, PixelHeightInMetres = 40, PixelWidthInMetres = 40, ZoomLevel = 8 },
                    new MapGroupInfo { Id = 2, PixelHeightInMetres = 10, PixelWidthInMetres = 10, ZoomLevel = 10 },
                    new MapGroupInfo { Id = 3, PixelHeightInMetres = 20, PixelWidthInMetres = 20, ZoomLevel = 9 }
                }
            };

            // The groups have pixel widths 40, 10 and 20 for zooms 8, 10 and 9.
            var series = info.ToMapSeries();

            // Ordered by pixel width, smallest first: 10, 20, 40 gives zooms 10, 9, 8.
            Assert.Equal(new[] { 10, 9, 8 }, series.ZoomLevels.Select(g => g.ZoomLevel));
        }

        [Fact]
        public void TheGeoidHeightAtEightySouthAndOneHundredAndSeventyEastIsMinusFiftyTwoMetresLikeItsNeighbours()
        {
            // rows run from 90 north down to 90 south and columns from 180 west, ten degrees apart
            var geoid = new WGS84();

            // Row 17 is 90 - 17 × 10 = 80 south, and column 35 is -180 + 35 × 10 = 170 east.
            Assert.Equal(-52, geoid.GetValue(17, 35));
        }
    }
}
