/*
 * Converts locations to text and back through FormatService: latitude and longitude parts, whole
 * grid references (ICAO, UTM, Irish, National Grid, MGRS, OSGB) and their short forms. Round trips
 * are compared within a tolerance that suits each format's resolution, and malformed text is
 * expected to throw.
 */
using System;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using Xunit;

namespace Garvelin.MissionControl.Tests.Service
{
    public class FormatServiceTests
    {
        // A point in Norfolk (on the OS and UTM grids), one west of Greenwich and one in Dublin.
        static readonly Location Norfolk = new Location(52.657570, 1.717922, 0);
        /// <summary>
        /// 51.5125 is 51° 30.75', or 51° 30' 45''. -0.2575 is 0° 15.45' west, or 0° 15' 27'' west.
        /// </summary>
        static readonly Location WestLondon = new Location(51.5125, -0.2575, 0);

        [Theory]
        [InlineData(CoordinateFormat.DegreesMinutes, "Lat +51.51250", "Lon -000.25750", 0.00001)]
        [InlineData(CoordinateFormat.DegreesDecimalMinutes, "N 51° 30.75'", "W 000° 15.45'", 0.0001)]
        [InlineData(CoordinateFormat.DegreesMinutesSeconds, "N 51° 30' 45''", "W 000° 15' 27''", 0.0003)]
        [InlineData(CoordinateFormat.ICAO_FPL, "5131N", "00015W", 1 / 60.0)]
        public void LatitudeAndLongitudeTextsReadBackToTheLocation(CoordinateFormat format, string latitude, string longitude, double precision)
        {
            // The boolean selects the part: true gives the latitude, false the longitude.
            Assert.Equal(latitude, FormatService.FormatCoordinatePart(format, WestLondon, true));
            Assert.Equal(longitude, FormatService.FormatCoordinatePart(format, WestLondon, false));

            // The ICAO form keeps whole minutes only, so 30.75' is written as 31'. Hence its
            // tolerance of 1/60 of a degree.
            var location = FormatService.CoordinateFromCoordinateFormattedString(format, latitude, longitude);

            Assert.Equal(WestLondon.Latitude, location.Latitude, precision);
            Assert.Equal(WestLondon.Longitude, location.Longitude, precision);
        }

        [Fact]
        public void GridFormatsGiveTheReferenceOfTheLocation()
        {
            // The whole ICAO coordinate joins the two parts, 5131N and 00015W.
            Assert.Equal("5131N00015W", FormatService.FormatCoordinate(CoordinateFormat.ICAO_FPL, 2, WestLondon));
            Assert.Equal("31U 413281 5834950", FormatService.FormatCoordinate(CoordinateFormat.UTM, 2, Norfolk));
            // 85° N is beyond the UTM grid, so text comes back instead of a reference.
            Assert.Equal("Outside UTM Grid", FormatService.FormatCoordinate(CoordinateFormat.UTM, 2, new Location(85, 10, 0)));
            Assert.Equal("O 15900 34671", FormatService.FormatCoordinate(CoordinateFormat.IrishGrid, 2, new Location(53.3498, -6.2603, 0)));
            // The short form keeps three digits of each figure and cuts the rest: 15900 gives 159
            // and 34671 gives 346, not 347.
            Assert.Equal("O159346", FormatService.FormatCoordinateShort(CoordinateFormat.IrishGrid, new Location(53.3498, -6.2603, 0)));
            // The National Grid easting and northing (through the projection library) match the
            // figures of the OS grid reference (through OrdnanceSurveyGridConvertor).
            Assert.Equal("651538E 313138N", FormatService.FormatCoordinate(CoordinateFormat.Northing_Easting, 2, Norfolk));

            // MGRS both ways, in the southern hemisphere: the band letter picks the 2,000 km cycle
            // of the row letter.
            var sydney = new Location(-33.8688, 151.2093, 0);
            // The reference is made of zone 56, band H, square LH, then a five-digit easting and a
            // five-digit northing.
            string mgrs = FormatService.FormatCoordinate(CoordinateFormat.MGRS, 2, sydney);
            Assert.Equal("56HLH3436850948", mgrs);
            // MGRS is parsed from the first string alone; the second is null.
            var back = FormatService.CoordinateFromCoordinateFormattedString(CoordinateFormat.MGRS, mgrs, null);
            Assert.Equal(sydney.Latitude, back.Latitude, 0.00002);
            Assert.Equal(sydney.Longitude, back.Longitude, 0.00002);
        }

        [Fact]
        public void OrdnanceSurveyGridReferenceBothWays()
        {
            Assert.Equal("TG5153813138", FormatService.FormatCoordinate(CoordinateFormat.OSGB, 2, Norfolk));
            // The part form keeps four digits of each figure (5153 and 1313), and the short form
            // below keeps three (515 and 131).
            Assert.Equal("TG51531313", FormatService.FormatCoordinatePart(CoordinateFormat.OSGB, Norfolk, true));
            Assert.Equal("TG515131", FormatService.FormatCoordinateShort(CoordinateFormat.OSGB, Norfolk));

            // The reference names the south-west corner of its 1 m square.
            var location = FormatService.CoordinateFromCoordinateFormattedString(CoordinateFormat.OSGB, "tg 51538 13138", null);
            Assert.Equal(Norfolk.Latitude, location.Latitude, 0.00002);
            Assert.Equal(Norfolk.Longitude, location.Longitude, 0.00002);
        }

        [Fact]
        public void MalformedTextIsRefused()
        {
            // A second dot in the minutes is refused.
            Assert.Throws<FormatException>(() => FormatService.ParseCoordinatePart("N 51.30.45"));
            // Figures of unequal length, three and four digits, are refused.
            Assert.Throws<FormatException>(() => FormatService.CoordinateFromCoordinateFormattedString(CoordinateFormat.OSGB, "TG 515 1313", null));
            // Five digits after the square letters cannot be split evenly into an easting and a
            // northing.
            Assert.Throws<ArgumentException>(() => FormatService.CoordinateFromCoordinateFormattedString(CoordinateFormat.MGRS, "31UDU13281", null).Latitude);
        }
    }
}
