/*
 * Describes a symbol library as XML-serializable types and resolves ids to symbols, falling back
 * to the library's default symbol. An optional lookup table, read from a comma-separated file by
 * LoadLookup, maps one id space onto symbol ids and also supplies the names used by
 * GetPlatformName. GetSymbol calls FindSymbol, which may translate the id through that table
 * before a linear search of Symbols. A miss, or a symbol with no file, is patched from the default
 * and logged. Until LoadLookup has run, every call with doLookup set falls back to the default,
 * because the table is empty.
 */
using Garvelin.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
namespace Garvelin.Core
{
    [XmlType("symbol")]
    public class AwesSymbol
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("id")]
        public int Id { get; set; }
        [XmlAttribute("code")]
        public string Code { get; set; }
        [XmlAttribute("file")]
        public string File { get; set; }
    }
    [Serializable()]
    [XmlRoot("symbol-library")]
    public class AwesSymbolLibrary
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("default-symbol")]
        public int DefaultSymbol { get; set; }

        /// <summary>
        /// With no wrapper element, each symbol element directly under the root becomes one list
        /// entry.
        /// </summary>
        [XmlElement("symbol")]
        public List<AwesSymbol> Symbols { get; set; }

        /// <summary>
        /// May return null when neither the id nor the default id is present in Symbols. The file
        /// fix writes the default's File into the found symbol itself, so that entry in Symbols
        /// keeps it for later calls.
        /// </summary>
        public AwesSymbol GetSymbol(int id, bool doLookup)
        {
            var symbol = FindSymbol(id, doLookup);
            if (symbol == null)
            {
                symbol = GetDefaultSymbol();
                Garvelin.Common.Logging.Instance.LogError($"*** Symbol Lookup: Failed to find symbol for id {id} - using default {DefaultSymbol}");
            }
            else if (string.IsNullOrEmpty(symbol.File))
            {
                var defaultSymbol = GetDefaultSymbol();
                symbol.File = (defaultSymbol != null) ? defaultSymbol.File : null;
                Garvelin.Common.Logging.Instance.LogError($"*** Symbol Lookup: No image defined for symbol {id} - using default {DefaultSymbol}");
            }
            return symbol;
        }

        private AwesSymbol FindSymbol(int id, bool doLookup)
        {
            AwesSymbol symbol = null;

            // check look up
            if (doLookup)
            {
                // An id missing from the table returns the default at once, without searching
                // Symbols for the untranslated id.
                if (_lookup.ContainsKey(id))
                {
                    id = _lookup[id];
                }
                else
                {
                    Garvelin.Common.Logging.Instance.LogError($"*** Symbol Lookup: Failed to find symbol for platform id {id} - using default {DefaultSymbol}");
                    return GetDefaultSymbol();
                }
            }

            // find symbol
            if (Symbols != null)
            {
                foreach (var s in Symbols)
                {
                    if (s.Id == id)
                    {
                        symbol = s;
                        break;
                    }
                }
            }
            return symbol;
        }


        private AwesSymbol GetDefaultSymbol()
        {
            AwesSymbol symbol = null;

            // find symbol
            if (Symbols != null)
            {
                foreach (var s in Symbols)
                {
                    if (s.Id == DefaultSymbol)
                    {
                        symbol = s;
                        break;
                    }
                }
            }
            if (symbol == null)
            {
                Garvelin.Common.Logging.Instance.LogError($"*** Symbol Lookup: Failed to load default symbol id {DefaultSymbol}");
            }

            return symbol;
        }

        public string GetPlatformName(int platformId)
        {
            if (_platformNameLookup.ContainsKey(platformId))
            {
                return _platformNameLookup[platformId];
            }
            // Unknown ids give an empty string, not null.
            return "";
        }

        // Lookup Table Processing
        Dictionary<int, int> _lookup = new Dictionary<int, int>();
        /// <summary>
        /// Both tables are filled only by LoadLookup, and they keep the first row seen for each
        /// key.
        /// </summary>
        Dictionary<int, string> _platformNameLookup = new Dictionary<int, string>();

        /// <summary>
        /// Reads a comma-separated file, skipping the header row; column 5 maps to column 1, and
        /// column 4 names column 5's id.
        /// </summary>
        public void LoadLookup(string file)
        {
            try
            {
                var lines = System.IO.File.ReadAllLines(file);
                // An empty file, or one with only a header row, adds nothing.
                if (lines.Length > 1)
                {
                    for (int i = 1; i < lines.Length; i++)
                    {
                        var sl = lines[i].Split(',');
                        int mid, pid;
                        // A row with fewer than six fields throws IndexOutOfRangeException. The
                        // catch below logs it, which ends the load but keeps the rows already
                        // added.
                        if (int.TryParse(sl[5], out mid) && int.TryParse(sl[1], out pid))
                        {
                            if (!_lookup.ContainsKey(mid))
                            {
                                _lookup.Add(mid, pid);
                            }
                            // A row whose name field is blank or repeats the header text gets no
                            // name entry, but its id mapping is still kept.
                            if (sl[4].Length > 0 && sl[4] != "Platform name" &&
                                !_platformNameLookup.ContainsKey(mid))
                            {
                                _platformNameLookup.Add(mid, sl[4]);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("Error loading Symbol Library lookup", e);
            }
        }
    }
}
