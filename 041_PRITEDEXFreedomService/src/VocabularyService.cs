/*
 * Singleton that holds one language's vocabulary in memory, read from a comma-delimited file named
 * after the language code in the vocab directory. Lookups return the stored text or fall back to
 * the key itself, and enum values map to keys of the form "TypeName.Value", with "_Short" appended
 * for abbreviations. LoadCache clears and refills the dictionary, switching to EnGb when the file
 * cannot be parsed at all. Members marked Conditional("DEBUG") record entries and write them back;
 * GetAvailableLanguageCodes scans each language's file for its display name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using System.Diagnostics;
using Garvelin.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using System.IO;
using Garvelin.Components.Common.Extensions;
using System.Reflection;

namespace PRITEDEX.Freedom.Service
{
    public sealed class VocabularyService
    {

    #region Constructor
        /// <summary>
        /// Runs only from the static constructor; loads the language chosen in application
        /// settings.
        /// </summary>
        private VocabularyService()
        {
            this.LoadCache(ApplicationSettings.Current.Language);
        }
        #endregion

        #region Public Instance
        public static readonly VocabularyService Instance;
        #endregion

        #region Static constructor (thread-safe Singleton)
        /// <summary>
        /// The runtime runs this once and thread-safely; because the error is rethrown, every later
        /// use of the type throws TypeInitializationException.
        /// </summary>
        static VocabularyService()
        {
            try
            {
                Instance = new VocabularyService();
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Failed to load Vocabulary Service", ex);

                // Rethrow
                throw;
            }
        }
        #endregion

        #region Constants
        /// <summary>
        /// The same delimiter is used for reading and for writing the files.
        /// </summary>
        const char DELIMITER_CHAR = ',';
        const string VOCAB_FILE_EXTENSION = "csv";
        #endregion

        #region Fields
        // This cache holds the entire current vocabulary in memory
        private readonly Dictionary<string, string> _vocabCache = new Dictionary<string, string>();

        /// <summary>
        /// Set by SaveEntry and cleared by SaveCache, so the file is rewritten only after an edit.
        /// </summary>
        private bool _cacheChanged ;
        /// <summary>
        /// Set at the start of LoadCache, before the file path is built, because LanguageFilePath
        /// reads CurrentLanguage.
        /// </summary>
        private LanguageCode _language;
        private object _fileWriteLock = new object();
        #endregion

        #region Properties
        public event EventHandler<MissingVocabEventArgs> MissingVocab;
        #endregion

        #region Methods

        /// <summary>
        /// Returns a new list, so callers can change it without touching the cache.
        /// </summary>
        public List<KeyValuePair<string, string>> GetAllEntries()
        {
            var returnValue = new List<KeyValuePair<string, string>>();
            foreach (var key in _vocabCache.Keys)
            {
                returnValue.Add(new KeyValuePair<string, string>(key, _vocabCache[key]));	
            }
            return returnValue;
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are removed from builds
        /// without DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void RaiseMissingVocabEvent(string key)
        {
            if (MissingVocab != null)
            {
                MissingVocab(this, new MissingVocabEventArgs { Language = this.CurrentLanguage, Key = key });
            }
        }

        /// <summary>
        /// Uses the indexer, so an existing key is overwritten rather than causing a duplicate-key
        /// error; in non-DEBUG builds calls are dropped.
        /// </summary>
        [Conditional("DEBUG")]
        public void SaveEntry(string key, String value)
        {
            _vocabCache[key] = value;
            _cacheChanged = true;
        }

        [Conditional("DEBUG")]
        private void SaveCache()
        {
            if (_cacheChanged)
            {
                // Writes the whole dictionary, not just changed entries.
                DelimitedTextWriter.WriteToFile(this.LanguageFilePath, _vocabCache, DELIMITER_CHAR);
                _cacheChanged = false;
            }
        }

        private static string GetLanguageFilePath(LanguageCode languageCode)
        {
            // Example: EnGb gives "EnGb", Insert makes "En-Gb", ToLower gives "en-gb", so the file
            // is "en-gb.csv"; a name shorter than two characters makes Insert throw.
            string fileName = string.Format("{0}.{1}", languageCode.ToString().Insert(2, "-").ToLower(), VOCAB_FILE_EXTENSION);
            return Path.Combine(SystemSettings.Current.VocabDirectory, fileName);
        }

        private string LanguageFilePath
        {
            get
            {
                return GetLanguageFilePath(this.CurrentLanguage);
            }
        }
     
        /// <summary>
        /// The cache is cleared first, so if a row fails partway, entries parsed before it stay
        /// loaded and no fallback happens.
        /// </summary>
        public void LoadCache(LanguageCode language)
        {
            List<List<string>> vocab = null;
            // -1 marks that no row was reached; the catch block uses it to pick a message.
            var i = -1;
            try
            {
                _vocabCache.Clear();
                // Parse it out
                this._language = language;
                vocab = DelimitedTextReader2.ParseFromFile(this.LanguageFilePath, DELIMITER_CHAR);
                
                Console.WriteLine(this.LanguageFilePath);
                
                for (i = 0; i < vocab.Count; i++)
                {
                    var value = vocab[i];
                    // Only rows with exactly two fields are kept; for a repeated key the first
                    // occurrence wins and later ones are only logged.
                    if (value.Count == 2)
                    {
                        if (_vocabCache.ContainsKey(value[0]))
                        {
                            Logging.Instance.LogError(string.Format("Duplicate Vocab Entry: {0}", vocab[i][0]));
                        }
                        else
                        {
                            _vocabCache.Add(value[0], value[1]);
                        }
                    }
                    else
                    {
                        Logging.Instance.LogError(string.Format("Could not load Vocab Entry: {0}", string.Join(", ", value)));
                    }
                }

            }
            catch (Exception ex)
            {
                // Non-null vocab means the file parsed and the failure came afterwards, so only a
                // log entry is written and the partial cache is kept.
                if (vocab != null)
                {
                    var msg = String.Format("Failed to load vocab on item {0}/{1} [{2}]", i, vocab.Count, language);
                    // An index outside the list means the failure was not on a specific row, for
                    // example before the loop started.
                    if ((i < 0 || i >= vocab.Count))
                    {
                        Logging.Instance.LogError(msg, ex, language);
                    }
                    else
                    {
                        // Picks a message describing the failing row: duplicate key, empty key, or
                        // general failure.
                        if (vocab[i].Count > 0)
                        {
                            if (_vocabCache.ContainsKey(vocab[i][0]))
                            {
                                Logging.Instance.LogError(string.Format("Duplicate Vocab Entry: {0}", vocab[i][0]), ex);
                            }
                            else if (vocab[i][0].Length == 0)
                            {
                                Logging.Instance.LogError(string.Format("Empty Vocab Entry Key: {0}/{1} [{2}]", i, vocab.Count, language), ex);
                            }
                            else
                            {
                                Logging.Instance.LogError(String.Format("Failed to load vocab on item '{3}' {0}/{1} [{2}]", i, vocab.Count, language, vocab[i][0]), ex);
                            }
                        }
                        else
                        {
                            Logging.Instance.LogError(msg, ex, vocab[i]);
                        }
                    }
                }
                else
                {
                    // Null vocab means the file itself could not be read or parsed.
                    Logging.Instance.LogError("Failed to load vocab.", ex, language);

                    // Log instead of rethrowing as LoadCache() can be called by plugins
                    // Revert back to British English (if we're not there already)
                    if (language != LanguageCode.EnGb)
                    {
                        Logging.Instance.LogError("Reverting back to " + LanguageCode.EnGb);
                        // The recursive call sets the language to EnGb; a second failure reaches
                        // the rethrow below, so recursion stops after one level.
                        LoadCache(LanguageCode.EnGb);
                    }
                    else
                    {
                        // With no fallback left the error propagates, which at startup reaches the
                        // static constructor's catch.
                        throw;
                    }
                }
            }
        }

        public string GetFormat(string key, params Object[] args)
        {
            return String.Format(this.GetText(key), args);
        }

        public bool ContainsKey(String key)
        {
            return _vocabCache.ContainsKey(key);
        }

        /// <summary>
        /// A null key gives an empty string; an unknown key is returned unchanged, e.g.
        /// GetText("Foo") with no entry returns "Foo".
        /// </summary>
        public string GetText(String key)
        {
            string returnValues;
            if (key == null)
            {
                returnValues = "";
            }
            else
            {
                return _vocabCache.ContainsKey(key) ? _vocabCache[key] : key;
            }
            return returnValues;
        }

        public string GetMultiEnumText<T>(T enumValue, bool isAbbrev)where T : struct, IConvertible
        {
            //only parses parameters of enum type
            var type = typeof(T);
            if (type.IsEnum)
            {
                // must have the Flags attribute to use bitmasks
                var isBitmask = (FlagsAttribute)type.GetCustomAttributes(false).Find(attr => attr is FlagsAttribute) != null;
                string result;
                if (isBitmask)
                {
                    //value is a bitmask get the text value for each value
                    Array enumValues = Enum.GetValues(type);
                    var enumText = new StringBuilder();
                    // Example: for a Flags enum with A=1, B=2, C=4 and value 5, A and C match and
                    // B does not, giving the texts for "T.A" and "T.C" joined by ", ".
                    var val = enumValue.ToInt64(System.Globalization.CultureInfo.InvariantCulture);
                    // Order follows Enum.GetValues, which sorts by value; a combined member whose
                    // bits are all set is appended too.
                    foreach (T value in enumValues)
                    {
                        var thisValue = value.ToInt64(System.Globalization.CultureInfo.InvariantCulture);

                        // Zero-valued members are skipped since every value contains them, so a
                        // value of 0 yields an empty string.
                        if (thisValue != 0 && ((val & thisValue) == thisValue))
                        {
                            if (enumText.Length > 0)
                            {
                                enumText.Append(", ");
                            }

                            enumText.Append(this.GetText(type.Name + "." + value + (isAbbrev ? "_Short" : string.Empty)));
                        }
                    }
                    result = enumText.ToString();
                }
                else
                {
                    // no mask
                    result = this.GetText(type.Name + "." + enumValue + (isAbbrev ? "_Short" : string.Empty));
                }
                return result;

            }
            else
            {
                // A non-enum struct is looked up by its ToString text.
                return this.GetText(enumValue.ToString());
            }
        }

        public string GetEnumText(object enumValue, bool isAbbrev)
        {
                // A value that is neither enum nor string becomes null through the cast, so
                // GetText returns an empty string; a null value throws at GetType.
                return this.GetText((enumValue.GetType().IsEnum ? enumValue.GetType().Name + "." + enumValue + (isAbbrev ? "_Short" : string.Empty) : enumValue as string));
                
        }

        public string GetImagePath(String image)
        {
            // Uses the .bmp extension by default.
            return Path.Combine(SystemSettings.Current.ImageDirectory, String.Format("{0}.bmp", image));
        }

        public String GetImagePath(String image, string extension)
        {
            return Path.Combine(SystemSettings.Current.ImageDirectory, String.Format("{0}.{1}", image, extension));
        }
        #endregion

        #region Properties
        public LanguageCode CurrentLanguage
        {
            get
            {
                return _language;
            }
        }

        #endregion
        // Get available languages - this does read in and parse all the vocab files, but doesn't keep them in memory
         public static IDictionary<string,LanguageCode> GetAvailableLanguageCodes()
        {
            // Maps each language's display name to its code.
            var codes = new Dictionary<string, LanguageCode>();
            foreach (LanguageCode value in Enum.GetValues(typeof(LanguageCode)))
            {
                // Only the languages whose vocabulary file ships are offered (NotSelected has none).
                if (!File.Exists(GetLanguageFilePath(value)))
                {
                    continue;
                }

                // The file is parsed again here and the result is discarded after the name search.
                var vocab = DelimitedTextReader2.ParseFromFile(GetLanguageFilePath(value), DELIMITER_CHAR);
                // The enum name is the fallback display name when the file has no
                // "LanguageCode.<Name>" row.
                var key = Enum.GetName(typeof(LanguageCode), value);
                for ( var i = 0; i < vocab.Count; i++)
                {
                    var vocabEntry = vocab[i];
                    if (vocabEntry.Count == 2)
                    {
                        const string LanguageCodeHeader = "LanguageCode.";
                        // Both sides are trimmed, and the first matching row wins.
                        if (vocabEntry[0].Trim() == LanguageCodeHeader + key)
                        {
                            key = vocabEntry[1].Trim();
                            break;
                        }
                    }
                }
                // Add throws ArgumentException if two languages end up with the same display name.
                codes.Add(key, value);

            }
            return codes;
        }
    }

}
