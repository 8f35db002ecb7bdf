/*
 * Feeds TAF text to TafDecoder.Decode and checks the forecast it builds: the station, the issue
 * time, and one section per change group. Each section carries its wind, visibility, weather and
 * cloud. Each TAF uses today's day of month so that it matches the clock-based year and month. The
 * cases cover a TAF with a header, an FM group whose details land in its ProbabilitySection, a TAF
 * starting at the station code, and a text too short to decode.
 */
using System;
using System.Linq;
using Garvelin.Weather.Taf;
using Xunit;

namespace Garvelin.MissionControl.Tests.Weather
{
    public class TafDecodingTests
    {
        [Fact]
        public void TafIsDecodedIntoItsPeriods()
        {
            // the decoder takes year and month from the clock, so the day is today's
            var dd = DateTime.Now.ToString("dd");
            // 24015G25KT gives wind from 240 at 15 gusting 25. SCT030 is a scattered layer at 030
            // hundreds of feet, which is 3000.
            var taf = $"TAF EGLL {dd}0500Z {dd}06/{dd}18 24015G25KT 9999 SCT030\n" +
                      $"BECMG {dd}08/{dd}10 27010KT\n" +
                      $"TEMPO {dd}10/{dd}14 4000 -SHRA BKN012\n" +
                      $"PROB30 {dd}14/{dd}16 0800 FG";

            var forecast = TafDecoder.Decode(taf);

            Assert.Equal("EGLL", forecast.IcaoCode);
            Assert.True(forecast.IssuedZuluTime);
            // 0500Z gives hour 5, and its Z sets IssuedZuluTime.
            Assert.Equal(5, forecast.Issued.Hour);
            Assert.Equal(new[] { ForecastSectionType.Initial, ForecastSectionType.Becoming, ForecastSectionType.Temporary, ForecastSectionType.Probable },
                forecast.Sections.Select(s => s.SectionType).ToArray());

            var initial = forecast.Sections[0];
            Assert.Equal(6, initial.ValidFrom.Hour);
            Assert.Equal(18, initial.ValidTo.Hour);
            Assert.Equal(240, initial.WindInformation.Direction);
            Assert.Equal(15, initial.WindInformation.Speed);
            Assert.True(initial.WindInformation.IsGusting);
            Assert.Equal(25, initial.WindInformation.GustSpeed);
            Assert.Equal(9999, initial.VisibilityMetres);
            Assert.Equal(CloudCoverageType.Scattered, initial.CloudCoverageLevels.Single().Type);
            Assert.Equal(3000, initial.CloudCoverageLevels.Single().AltitudeFeet);

            Assert.Equal(270, forecast.Sections[1].WindInformation.Direction);
            // The BECMG period 08/10 ends at hour 10.
            Assert.Equal(10, forecast.Sections[1].ValidTo.Hour);

            var tempo = forecast.Sections[2];
            // The TEMPO line has no wind group, so its wind information is null.
            Assert.Null(tempo.WindInformation);
            Assert.Equal(4000, tempo.VisibilityMetres);
            Assert.Equal(PresentWeatherSeverity.Light, tempo.PresentWeatherSeverity);
            Assert.Equal(new[] { PresentWeatherType.Showers, PresentWeatherType.Rain }, tempo.PresentWeather.ToArray());
            Assert.Equal(CloudCoverageType.Broken, tempo.CloudCoverageLevels.Single().Type);
            Assert.Equal(1200, tempo.CloudCoverageLevels.Single().AltitudeFeet);

            var prob = forecast.Sections[3];
            Assert.Equal(30, prob.ProbabilityPercentage);
            Assert.Equal(800, prob.VisibilityMetres);
            Assert.Equal(new[] { PresentWeatherType.Fog }, prob.PresentWeather.ToArray());

            // a text without a station and issue time gives no forecast
            Assert.Null(TafDecoder.Decode("EGLL"));
        }

        [Fact]
        public void AFromGroupIsNoCloudLayerAndTheRestOfItsLineIsStillRead()
        {
            var dd = DateTime.Now.ToString("dd");
            var taf = $"TAF EGLL {dd}0500Z {dd}06/{dd}18 24015KT 9999 SCT030\n" +
                      $"FM{dd}1200 27010KT 6000 BKN020";

            // Sections[1] is the FM line, after the initial section.
            var from = TafDecoder.Decode(taf).Sections[1];

            // FM{dd}1200 must not be taken as a cloud layer. The wind, visibility and cloud that
            // follow it are read into its ProbabilitySection.
            Assert.Empty(from.CloudCoverageLevels);
            Assert.Equal(270, from.ProbabilitySection.WindInformation.Direction);
            Assert.Equal(6000, from.ProbabilitySection.VisibilityMetres);
            Assert.Equal(CloudCoverageType.Broken, from.ProbabilitySection.CloudCoverageLevels.Single().Type);
        }

        [Fact]
        public void ATafThatStartsWithTheStationCodeKeepsItsFirstLine()
        {
            var dd = DateTime.Now.ToString("dd");
            // No leading "TAF", so the station code must still be read from the first token.
            var taf = $"EGLL {dd}0500Z {dd}06/{dd}18 24015KT 9999 SCT030\n" +
                      $"BECMG {dd}08/{dd}10 27010KT";

            var forecast = TafDecoder.Decode(taf);

            Assert.Equal("EGLL", forecast.IcaoCode);
            Assert.Equal(5, forecast.Issued.Hour);
            Assert.Equal(new[] { ForecastSectionType.Initial, ForecastSectionType.Becoming },
                forecast.Sections.Select(s => s.SectionType).ToArray());
            Assert.Equal(240, forecast.Sections[0].WindInformation.Direction);
        }
    }
}
