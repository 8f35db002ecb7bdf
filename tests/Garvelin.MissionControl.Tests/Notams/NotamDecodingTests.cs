/*
 * Tests the NOTAM description decoder and the Q-code table. The decoder expands abbreviations,
 * sentence-cases the text, removes full stops and picks out a danger area name. A frequency keeps
 * its decimal point and its unit's capitals.
 */
using Garvelin.Components.Notams;
using Xunit;

namespace Garvelin.MissionControl.Tests.Notams
{
    public class NotamDecodingTests
    {
        [Fact]
        public void DescriptionIsExpandedSentenceCasedAndItsDangerAreaFound()
        {
            var text = "RWY 09/27 CLSD DUE WIP. ACFT TO USE TWY A. DANGER AREA EG D201 ACT. CREATED: 05 Jan 2024 10:00:00";
            var decoder = new NotamDescriptionDecoder();

            var decoded = decoder.Decode(text);

            // Each full stop is gone and everything after the first letter is lower case. The text
            // from CREATED onwards is cut off, which leaves the trailing space after "active".
            Assert.Equal("Runway 09/27 closed due work in progress aircraft to use taxiway a danger area eg d201 active ", decoded.DecodedDescription);
            Assert.Equal("EG D201", decoded.DangerArea);
            Assert.Equal(text, decoded.OriginalDescription);

            // terms of the second table get their capitals back after sentence casing
            Assert.StartsWith("VHF omni-directional radio range distance measuring equipment unservicable Air Traffic Control contact",
                decoder.Decode("VOR DME U/S. ATC CTC ON 118.5 MHZ").DecodedDescription);
        }

        [Fact]
        public void AFrequencyKeepsItsDecimalPoint()
        {
            var decoded = new NotamDescriptionDecoder().Decode("TWR FREQ CHANGED TO 118.505 MHZ.").DecodedDescription;

            // The point inside 118.505 survives even though the other full stops are removed, and
            // MHZ comes back as MHz.
            Assert.Contains("118.505 MHz", decoded);
        }

        [Fact]
        public void QCodeTableGivesTheSubjectAndItsVfrFlag()
        {
            var decodes = NotamDecodes.GetQCodeDecodes();

            Assert.Equal("Danger Area", decodes["RD"].Decode);
            Assert.True(decodes["RD"].Vfr);
            Assert.Equal("Approach lighting system", decodes["LA"].Decode);
            Assert.False(decodes["LA"].Vfr);
        }
    }
}
