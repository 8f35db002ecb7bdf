/*
 * Static front for the VocabularyService singleton: each lookup method forwards to it, and the
 * overloads without an abbreviation flag pass false. It also keeps four display strings: the
 * distance unit text, its abbreviation, and the texts for the heading and time route-leg label
 * settings. The static constructor computes them once and then recomputes them from settings
 * change events.
 */
using System;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Service
{
    public static class Vocab
    {
        #region Public properties
        public static string DistanceUnitText { get; private set; }
        public static string DistanceUnitTextAbbreviated { get; private set; }
        public static string UseHeadingForRouteLegDataLabelsText { get; private set; }
        public static string UseTimeforRouteLegDataLabelsText { get; private set; }
        #endregion

        #region Vocabulary service
        // Assign to local variable for convenience
        private static readonly VocabularyService s_vocab;
        #endregion

        #region Constructor

        /// <summary>
        /// Runs once, on first use of Vocab; it forces VocabularyService to initialise, so a load
        /// failure there surfaces here as a TypeInitializationException.
        /// </summary>
        static Vocab()
        {
            s_vocab = VocabularyService.Instance;

            //Initialize the display text values
            UnitSettings.Current.DistanceUnitChanged += delegate
            {
                 // The handler re-reads the current setting rather than using event data, so both
                 // unit strings follow the latest unit.
                 DistanceUnitText = GetEnumText(UnitSettings.Current.DistanceUnit);
                DistanceUnitTextAbbreviated = GetEnumText(UnitSettings.Current.DistanceUnit,true);
            };

            // Also set here so the properties hold text before any change event is raised.
            DistanceUnitText = GetEnumText(UnitSettings.Current.DistanceUnit);
            DistanceUnitTextAbbreviated = GetEnumText(UnitSettings.Current.DistanceUnit, true);
            
            
            DisplaySettings.Current.UseHeadingForRouteLegDataLabelsChanged += delegate
            {
                // The bool's ToString gives "True" or "False", so the vocabulary key is that word
                // and both route-leg label texts come from the same two entries.
                UseHeadingForRouteLegDataLabelsText = GetText(DisplaySettings.Current.UseHeadingForRouteLegDataLabels.ToString());
            };
            UseHeadingForRouteLegDataLabelsText = GetText(DisplaySettings.Current.UseHeadingForRouteLegDataLabels.ToString());

            DisplaySettings.Current.UseTimeForRouteLegDataLabelsChanged += delegate
            {
                UseTimeforRouteLegDataLabelsText = GetText(DisplaySettings.Current.UseTimeForRouteLegDataLabels.ToString());
            };
            UseTimeforRouteLegDataLabelsText = GetText(DisplaySettings.Current.UseTimeForRouteLegDataLabels.ToString());
        }
        #endregion

        #region Static methods
        public static string GetText(string key)
        {
            return s_vocab.GetText(key);
        }

        public static string GetFormat(string key, params object[] args)
        {
            // If the key has no entry, the key itself becomes the format string; braces in the
            // stored text act as placeholders for args.
            return String.Format(GetText(key), args);
        }

        public static string GetEnumText(Object enumValue, bool isAbbrev)
        {
            return s_vocab.GetEnumText(enumValue,isAbbrev);
        }

        public static string GetEnumText(Object enumValue)
        {
            return s_vocab.GetEnumText(enumValue, false);
        }

        public static string GetMultiEnumText<T>(T enumValue, bool isAbbrev) where T : struct, IConvertible
        {
            return s_vocab.GetMultiEnumText(enumValue,isAbbrev);
        }

        public static string GetMultiEnumText<T>(T enumValue) where T : struct, IConvertible
        {
            return s_vocab.GetMultiEnumText(enumValue, false);
        }
        #endregion
    }
}
