namespace Garvelin.Weather.Taf {
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Turns coded TAF text into a Forecast; one instance can be reused because parsing only reads
    /// the lookup table.
    /// </summary>
    public class TafDecoder {
        #region Readonly & Static Fields
        private readonly IDictionary<string, PresentWeatherType> _weatherTypeLookup;
        #endregion

        #region Public Static Functions
        public static Forecast Decode(string taf) {
            TafDecoder decoder = new TafDecoder();
            return decoder.Parse(taf);
        }
        #endregion

        #region Constructors
        public TafDecoder() {
            // Two-letter codes for descriptors and phenomena share one table, so "SHRA" yields
            // Showers then Rain as separate entries.
            _weatherTypeLookup = new Dictionary<string, PresentWeatherType>();

            _weatherTypeLookup.Add("BC", PresentWeatherType.Patches);
            _weatherTypeLookup.Add("BL", PresentWeatherType.Blowing);
            _weatherTypeLookup.Add("BR", PresentWeatherType.Mist);
            _weatherTypeLookup.Add("DR", PresentWeatherType.Drifting);
            _weatherTypeLookup.Add("DS", PresentWeatherType.Duststorm);
            _weatherTypeLookup.Add("DU", PresentWeatherType.Dust);
            _weatherTypeLookup.Add("DZ", PresentWeatherType.Drizzle);
            _weatherTypeLookup.Add("FC", PresentWeatherType.FunnelCloud);
            _weatherTypeLookup.Add("FG", PresentWeatherType.Fog);
            _weatherTypeLookup.Add("FU", PresentWeatherType.Smoke);
            _weatherTypeLookup.Add("FZ", PresentWeatherType.Freezing);
            _weatherTypeLookup.Add("GR", PresentWeatherType.Hail);
            _weatherTypeLookup.Add("GS", PresentWeatherType.SmallHailOrSnowPellets);
            _weatherTypeLookup.Add("HZ", PresentWeatherType.Haze);
            _weatherTypeLookup.Add("IC", PresentWeatherType.IceCrystals);
            _weatherTypeLookup.Add("MI", PresentWeatherType.ShallowPellets);
            _weatherTypeLookup.Add("PL", PresentWeatherType.IcePellets);
            _weatherTypeLookup.Add("PO", PresentWeatherType.DustDevils);
            _weatherTypeLookup.Add("PR", PresentWeatherType.Banks);
            _weatherTypeLookup.Add("RA", PresentWeatherType.Rain);
            _weatherTypeLookup.Add("SA", PresentWeatherType.Sand);
            _weatherTypeLookup.Add("SH", PresentWeatherType.Showers);
            _weatherTypeLookup.Add("SG", PresentWeatherType.SnowGrains);
            _weatherTypeLookup.Add("SN", PresentWeatherType.Snow);
            _weatherTypeLookup.Add("SQ", PresentWeatherType.Squalls);
            _weatherTypeLookup.Add("SS", PresentWeatherType.Sandstorm);
            _weatherTypeLookup.Add("TS", PresentWeatherType.Thunderstorm);
            _weatherTypeLookup.Add("VA", PresentWeatherType.VolcanicAsh);
            _weatherTypeLookup.Add("VC", PresentWeatherType.InVicinity);
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Parses the TAF string and returns a <see cref="Forecast"/> object.
        /// </summary>
        /// <param name="taf">The TAF string.</param>
        /// <returns>A parsed <see cref="Forecast"/> object if parsing was successful, otherwise <c>null</c>.</returns>
        public Forecast Parse(string taf) {
            // Any exception from bad input, such as an index past a short line or a day invalid
            // in every nearby month, is caught and turned into a null result.
            try {
                taf = taf.Trim();
                // Splitting on '\n' alone leaves '\r' on Windows line endings; the per-line Trim
                // below removes it.
                string[] lines = taf.Split('\n');

                for (int i = 0; i < lines.Length; i++) {
                    lines[i] = SanitiseLine(lines[i]);
                }

                string[][] tokensDict = new string[lines.Length][];

                for (int i = 0; i < lines.Length; i++) {
                    tokensDict[i] = TokenizeLine(lines[i]);
                }

                Forecast forecast = new Forecast(taf);

                PrintLines(lines);

                // When the text starts with neither "TAF" nor a four-letter station code, the first
                // line is taken as a header and skipped; it must still have one token.
                int lineIdx = (tokensDict[0][0] == "TAF" || Regex.IsMatch(tokensDict[0][0], "^[A-Z]{4}$")) ? 0 : 1;

                // Lines are tried until one yields a station and issue time; if none does, the
                // index runs past the end and the exception makes Parse return null.
                while (!ParseFirstLine(forecast, tokensDict[lineIdx])) {
                    lineIdx++;
                }

                // Every line after the header becomes its own section, including blank lines,
                // which give an empty section.
                lineIdx++;
                for (int i = lineIdx; i < tokensDict.Length; i++) {
                    ForecastSection section = new ForecastSection();
                    forecast.Sections.Add(section);

                    ParseLine(forecast, section, tokensDict[i], 0);
                }

                return forecast;
            }
            catch (Exception e) {
                Console.WriteLine(e);
                return null;
            }
        }
        #endregion

        #region Private static functions
        /// <summary>
        /// Tokenizes the <paramref name="line"/> by separating the component words.
        /// </summary>
        /// <param name="line">The line of text.</param>
        /// <returns>An array of individual "words" within the <paramref name="line"/>.</returns>
        private static string[] TokenizeLine(string line) {
            // A blank line splits into a single empty token, so no line ever gives an empty array.
            return Regex.Split(line, @"\s+");
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Parses the first line of a TAF.
        /// </summary>
        /// <param name="forecast">The <see cref="Forecast"/> to add the parsed values to.</param>
        /// <param name="tokens">The tokenized representation of the first-line of the TAF.</param>
        private bool ParseFirstLine(Forecast forecast, string[] tokens) {
            int tokenIdx = 0;

            // Skips any run of leading "TAF" and "AMD" markers, so "TAF AMD EGLL ..." starts at
            // the station code.
            for (; tokenIdx < tokens.Length && (tokens[tokenIdx] == "TAF" || tokens[tokenIdx] == "AMD"); tokenIdx++) ;

            if (tokenIdx < tokens.Length) {
                forecast.IcaoCode = tokens[tokenIdx];
            } else {
                return false;
            }

            if ((tokenIdx = tokenIdx + 1) < tokens.Length) {
                // Reading the token also throws if it is shorter than six characters, which Parse
                // turns into a null result.
                forecast.Issued = ParseDateTime(tokens[tokenIdx], out bool isZuluTime);
                forecast.IssuedZuluTime = isZuluTime;
            } else {
                return false;
            }

            ForecastSection section = new ForecastSection();
            forecast.Sections.Add(section);

            // The rest of the first line, starting with the validity period, is parsed like any
            // other forecast line.
            ParseLine(forecast, section, tokens, tokenIdx + 1);

            return true;
        }

        /// <summary>
        /// Parses a date/time string in the format ddhhmmZ and returns a <see cref="DateTime"/> object.
        /// </summary>
        /// <param name="str">The string in the format ddhhmmZ.</param>
        /// <returns>A <see cref="DateTime"/> object which represents the date/time portion of the <paramref name="str"/>, if a match was successful. If not, <see cref="DateTime.MinValue"/> is returned.</returns>
        private static DateTime ParseDateTime(string str, out bool isZuluTime) {
            // An empty token throws here, which the caller's catch turns into a null result.
            isZuluTime = (str[str.Length - 1] == 'Z');

            int date;
            int hour;
            int minute;
            // Only the day comes from the text; year and month are those of the matching date
            // nearest the local clock.
            DateTime time = DateTime.Now;

            if (int.TryParse(str.Substring(0, 2), out date) &&
                int.TryParse(str.Substring(2, 2), out hour) &&
                int.TryParse(str.Substring(4, 2), out minute)) {
                return NearestDayOfMonth(time, date, hour, minute);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns the date with the given day and time nearest to <paramref name="reference"/>, looking in its month and the months either side.
        /// </summary>
        private static DateTime NearestDayOfMonth(DateTime reference, int day, int hour, int minute) {
            DateTime nearest = DateTime.MinValue;
            DateTime firstOfMonth = new DateTime(reference.Year, reference.Month, 1);

            for (int offset = -1; offset <= 1; offset++) {
                DateTime month = firstOfMonth.AddMonths(offset);

                if (day > DateTime.DaysInMonth(month.Year, month.Month))
                    continue;

                DateTime candidate = new DateTime(month.Year, month.Month, day, hour, minute, 0);

                if (nearest == DateTime.MinValue || (candidate - reference).Duration() < (nearest - reference).Duration())
                    nearest = candidate;
            }

            if (nearest == DateTime.MinValue)
                throw new ArgumentOutOfRangeException(nameof(day));

            return nearest;
        }

        /// <summary>
        /// Parses a line in a forecast.
        /// </summary>
        /// <param name="forecast">The parent <see cref="Forecast"/> of the <paramref name="section"/>.</param>
        /// <param name="section">Current forecast section being parsed in.</param>
        /// <param name="tokens">List of tokenized strings to be parsed.</param>
        /// <param name="startIndex">The start index, if the parsing of the super section has ended midway through.</param>
        private void ParseLine(Forecast forecast, ForecastSection section, string[] tokens, int startIndex) {
            int tokenIdx = startIndex;

            if (tokenIdx >= tokens.Length)
                return;

            if (tokens[tokenIdx] == "TEMPO") {
                section.SectionType = ForecastSectionType.Temporary;
                tokenIdx++;
            } else if (tokens[tokenIdx] == "BECMG") {
                section.SectionType = ForecastSectionType.Becoming;
                tokenIdx++;
            } else if (Regex.IsMatch(tokens[tokenIdx], @"\APROB\d{2}\Z")) {
                section.SectionType = ForecastSectionType.Probable;

                Match probMatch = Regex.Match(tokens[tokenIdx], @"PROB(\d{2})");
                section.ProbabilityPercentage = int.Parse(probMatch.Groups[1].Value);

                tokenIdx++;
            }

            // When "COR" is the last token this index goes past the end and throws, and Parse then
            // returns null.
            if (tokens[tokenIdx] == "COR")
                tokenIdx++;

            // Each step below consumes a token only when it matches, so optional groups may be
            // left out in any combination as long as the order is kept.
            if (ParseValidFromTo(tokens[tokenIdx], out DateTime validFrom, out DateTime validTo)) {
                section.ValidFrom = validFrom;
                section.ValidTo = validTo;
                tokenIdx++;
            }

            if (tokenIdx >= tokens.Length)
                return;

            section.WindInformation = ParseWind(tokens[tokenIdx]);
            if (section.WindInformation != null)
                tokenIdx++;

            if (tokenIdx >= tokens.Length)
                return;

            if (tokens[tokenIdx] == "CAVOK") {
                // 9999 is the largest value four-digit visibility can hold, so CAVOK and "9999"
                // read the same.
                section.VisibilityMetres = 9999; // CAVOK means visibility >10km
                tokenIdx++;
            } else if (ParseVisibility(tokens[tokenIdx], out int visibility)) {
                section.VisibilityMetres = visibility;
                tokenIdx++;
            }

            if (tokenIdx >= tokens.Length)
                return;

            if (ParseSignificantWeather(tokens[tokenIdx], section)) {
                tokenIdx++;
            }

            if (tokenIdx >= tokens.Length)
                return;

            // Consumes cloud groups until one fails, so several layers on one line go into the
            // same section.
            while (tokenIdx < tokens.Length && ParseCloudCoverage(tokens[tokenIdx], section)) {
                tokenIdx++;
            }

            // The tokenIdx != startIndex check means at least one token was consumed, so the
            // recursion always moves forward and ends.
            if (tokenIdx + 1 < tokens.Length && tokenIdx != startIndex) {
                ForecastSection probabilitySection = new ForecastSection();
                section.ProbabilitySection = probabilitySection;
                ParseLine(forecast, probabilitySection, tokens, tokenIdx);
            }
        }

        /// <summary>
        /// Parses the Present Weather/Significant Weather.
        /// </summary>
        /// <param name="str">The portion of the Cloud Coverage portion to be parsed.</param>
        /// <param name="section">The current forecast section.</param>
        /// <returns><c>false</c> if no Present Weather could be parsed, otherwise <c>true</c>.</returns>
        private bool ParseSignificantWeather(string str, ForecastSection section) {
            if (string.IsNullOrEmpty(str)) {
                return false;
            } else if (str == "NSW") {
                return true;
            }

            int idx;

            switch (str[0]) {
                case '+':
                    section.PresentWeatherSeverity = PresentWeatherSeverity.Heavy;
                    idx = 1;
                    break;
                case '-':
                    section.PresentWeatherSeverity = PresentWeatherSeverity.Light;
                    idx = 1;
                    break;
                default:
                    section.PresentWeatherSeverity = PresentWeatherSeverity.Moderate;
                    idx = 0;
                    break;
            }

            // Reads two characters at a time; an odd trailing character is ignored, so "+RAX"
            // still gives Rain.
            List<PresentWeatherType> parsedWeather = new List<PresentWeatherType>();
            while (idx + 1 < str.Length) {
                string presentWeatherType = str.Substring(idx, 2);

                if (_weatherTypeLookup.ContainsKey(presentWeatherType)) {
                    parsedWeather.Add(_weatherTypeLookup[presentWeatherType]);
                } else {
                    // An unknown pair rejects the token, and none of its pairs are added to
                    // PresentWeather.
                    return false;
                }

                idx += 2;
            }

            foreach (PresentWeatherType weatherType in parsedWeather) {
                section.PresentWeather.Add(weatherType);
            }

            // A lone "+" or "-" sets severity but returns false because no weather was added.
            return section.PresentWeather.Count > 0;
        }

        /// <summary>
        /// Parses the Cloud Coverage portion of the line.
        /// </summary>
        /// <param name="str">The portion of the Cloud Coverage portion to be parsed.</param>
        /// <param name="section">The current forecast section.</param>
        /// <returns>If the parse was unsuccessful, returns <c>false</c>, otherwise <c>true</c>.</returns>
        private static bool ParseCloudCoverage(string str, ForecastSection section) {
            CloudCoverage cc = new CloudCoverage();
            // The lazy letter group lets "BKN025CB" match with "CB" in the third group, but the
            // match is not anchored, so wind or visibility tokens with digits match too.
            Match m = Regex.Match(str, @"([A-Z]+?)(\d+)(\w*)");

            if (m.Success) {
                switch (m.Groups[1].Value) {
                    case "SKC":
                        cc.Type = CloudCoverageType.SkyClear;
                        break;
                    case "FEW":
                        cc.Type = CloudCoverageType.Few;
                        break;
                    case "SCT":
                        cc.Type = CloudCoverageType.Scattered;
                        break;
                    case "BKN":
                        cc.Type = CloudCoverageType.Broken;
                        break;
                    case "OVC":
                        cc.Type = CloudCoverageType.Overcast;
                        break;
                    // A "PROB" prefix ends the cloud run so the ProbabilitySection parse in
                    // ParseLine can pick it up.
                    case "PROB":
                        return false;
                    // Any other letters-and-digits group, such as "FM131200", is passed over
                    // without adding a layer, so the rest of its line is still read.
                    default:
                        return true;
                }

                // Cloud heights are coded in hundreds of feet: "025" becomes 2500.
                cc.AltitudeFeet = int.Parse(m.Groups[2].Value) * 100;
                section.CloudCoverageLevels.Add(cc);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses the Visibility to determine the number of metres from the starting point.
        /// </summary>
        /// <param name="str">The portion of the Visibility portion to be parsed.</param>
        /// <param name="visibility">The number of metres visibility.</param>
        /// <returns><c>true</c> if parse is successful, otherwise <c>false</c>.</returns>
        private static bool ParseVisibility(string str, out int visibility) {
            // Only exactly four digits count, so "9999" gives 9999 and "P6SM" or "10SM" is
            // rejected.
            Match m = Regex.Match(str, @"\A\d{4}\Z");

            if (m.Success) {
                visibility = int.Parse(m.Groups[0].Value);
                return true;
            }

            visibility = -1;
            return false;
        }

        /// <summary>
        /// Parses the wind component of the line.
        /// </summary>
        /// <param name="str">The portion of the Wind portion to be parsed.</param>
        /// <returns>A populated <see cref="ForecastWindInformation"/> object if the parse succeeds; otherwise <c>null</c>.</returns>
        private static ForecastWindInformation ParseWind(string str) {
            ForecastWindInformation wind = new ForecastWindInformation();
            // Not anchored; "24015G25KT" gives direction 240, speed 15 and gust 25, and a missing
            // gust group leaves IsGusting false because TryParse fails on the empty value.
            Match m = Regex.Match(str, @"(\d{3})(\d{2})G?(\d+)?KT");

            if (m.Success) {
                wind.Direction = int.Parse(m.Groups[1].Value);
                wind.Speed = int.Parse(m.Groups[2].Value);

                if (m.Groups.Count > 3 && int.TryParse(m.Groups[3].Value, out int gustSpeed)) {
                    wind.GustSpeed = gustSpeed;
                    wind.IsGusting = true;
                }

                return wind;
            }

            // A variable wind leaves Direction at 0, so IsVariable must be checked before reading
            // Direction.
            m = Regex.Match(str, @"VRB(\d+)KT");

            if (m.Success) {
                wind.IsVariable = true;
                wind.Speed = int.Parse(m.Groups[1].Value);

                return wind;
            }

            return null;
        }

        /// <summary>
        /// Parses the valid time range between the <paramref name="str"/>, gives a <see cref="DateTime"/> range object.
        /// </summary>
        /// <param name="str">String to parse.</param>
        /// <param name="validFrom">Valid from time.</param>
        /// <param name="validTo">Valid to time.</param>
        /// <returns><c>true</c> if parse is successful, otherwise <c>false</c>.</returns>
        private static bool ParseValidFromTo(string str, out DateTime validFrom, out DateTime validTo) {
            Match m = Regex.Match(str, @"(\d{2})(\d{2})/(\d{2})(\d{2})");

            if (m.Success) {
                DateTime now = DateTime.Now;
                int validFromDate = int.Parse(m.Groups[1].Value);
                int validFromHour = int.Parse(m.Groups[2].Value);
                int validToDate = int.Parse(m.Groups[3].Value);
                int validToHour = int.Parse(m.Groups[4].Value);

                // Year and month are those of the date nearest the local clock; the end is the
                // date nearest the start, so "3118/0106" ends in the following month.
                validFrom = NearestDayOfMonth(now, validFromDate, validFromHour, 0);

                // Hour 24 is turned into 00 on the same day and then moved forward a day, so
                // "0112/0124" ends at midnight going into the 2nd.
                validTo = NearestDayOfMonth(validFrom, validToDate, (validToHour == 24) ? 0 : validToHour, 0);

                if (validToHour == 24) {
                    validTo = validTo.AddDays(1);
                }

                return true;
            }

            validFrom = validTo = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Dumps the output to the console.
        /// </summary>
        /// <param name="lines">The original set of text lines.</param>
        private static void PrintLines(string[] lines) {
            for (int i = 0; i < lines.Length; i++) {
                Console.WriteLine(lines[i]);
            }
        }

        /// <summary>
        /// Removes leading and trailing whitespace of a string as well as newlines
        /// </summary>
        /// <param name="line">Current line being parsed.</param>
        /// <returns>Sanitised string.</returns>
        private static string SanitiseLine(string line) {
            return line.Trim();
        }
        #endregion
    }
}
