/*
 * Reads texts through the VocabularyService singleton from the en-gb CSV in the vocab directory:
 * lookups by key, by enum and by format. An unknown key gives back the key itself and a null key
 * gives an empty string. Asking for a language with no file leaves British English loaded.
 */
using System.IO;
using System.Linq;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Service
{
    /// <summary>
    /// Joining the settings collection shares its temporary settings and keeps these tests from
    /// running in parallel with the other settings tests.
    /// </summary>
    [Collection("Settings store")]
    public class VocabularyServiceTests
    {
        [Fact]
        public void TextsComeFromTheEnglishFileBesideTheProgram()
        {
            var vocab = VocabularyService.Instance;
            var rows = File.ReadAllLines(Path.Combine(SystemSettings.Current.VocabDirectory, "en-gb.csv"));

            // Every row of the file is one key and one text.
            Assert.Equal(rows.Length, vocab.GetAllEntries().Count);
            Assert.Equal("Zoom in", vocab.GetText("MenuAction.ZoomIn"));
            Assert.Equal("nm", vocab.GetEnumText(DistanceUnit.NauticalMiles, true));
            Assert.Equal("Route: Home", Vocab.GetFormat("SideBar.RouteName", "Home"));
            // The abbreviated distance unit follows whatever unit the current settings hold.
            Assert.Equal(vocab.GetEnumText(UnitSettings.Current.DistanceUnit, true), Vocab.DistanceUnitTextAbbreviated);
        }

        [Fact]
        public void MissingKeyGivesTheKeyAndMissingLanguageGivesEnglish()
        {
            var vocab = VocabularyService.Instance;

            Assert.Equal("No.Such.Key", vocab.GetText("No.Such.Key"));
            Assert.Equal(string.Empty, vocab.GetText(null));

            // No German file ships: the load logs the failure and reverts to British English.
            vocab.LoadCache(LanguageCode.DeDe);
            // The language reported afterwards is British English, and texts still load from its
            // file.
            Assert.Equal(LanguageCode.EnGb, vocab.CurrentLanguage);
            Assert.Equal("Zoom in", vocab.GetText("MenuAction.ZoomIn"));
        }
    }
}
