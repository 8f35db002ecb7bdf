/*
 * Models a symbol library read through XmlSerializer: a default symbol id plus a list of symbols
 * with name, id, code and image file. GetSymbol resolves an id, optionally mapping a platform id
 * to a symbol id first, and falls back to the default symbol when nothing matches or the match has
 * no image. The platform tables are filled only by LoadLookup.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Garvelin.Common;

namespace Garvelin.Core
{
	[XmlType("symbol")]
	public class TorvavanSymbol
	{
		public TorvavanSymbol ()
		{
		}

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlAttribute("id")]
		public int Id { get; set; }

		[XmlAttribute("code")]
		public string Code { get; set; }

		[XmlAttribute("file")]
		public string File {get;set;}


	}

	[Serializable]
	[XmlRoot("symbol-library")]
	public class TorvavanSymbolLibrary
	{
		/// <summary>
		/// Platform id to symbol id, and platform id to display name; private, so XmlSerializer
		/// leaves them untouched.
		/// </summary>
		private Dictionary<int, int> _lookup = new Dictionary<int, int>();
		private Dictionary<int, string> _platformNameLookup = new Dictionary<int, string>();




		[XmlAttribute("name")]
		public string Name {get; set;}

		[XmlAttribute("default-symbol")]
		public int DefaultSymbol {get;set;}

		[XmlElement("symbol")]
		public List<TorvavanSymbol> Symbols {get;set;}


		/// <summary>
		/// A missing symbol becomes the default, which may be null. A match without File gets the
		/// default's File written into it, changing the shared symbol so later lookups no longer
		/// log.
		/// </summary>
		public TorvavanSymbol GetSymbol(int id, bool doLookup)
		{
			TorvavanSymbol symbol = FindSymbol(id, doLookup);

			if (symbol == null)
			{
				symbol = GetDefaultSymbol();
				Logging.Instance.LogError(string.Format("*** Symbol Lookup: Failed to find symbol for id {0} - using default {1}", id, DefaultSymbol));
			}
			else if (string.IsNullOrEmpty(symbol.File))
			{
				var defaultSymbol = GetDefaultSymbol();
				symbol.File = (defaultSymbol != null) ? defaultSymbol.File : null;
				Logging.Instance.LogError(string.Format("*** Symbol Lookup: No image defined for symbol {0} - using default {1}", id, DefaultSymbol));
			}

			return symbol;
		}

		private TorvavanSymbol FindSymbol(int id, bool doLookup)
		{
			TorvavanSymbol result = null;

			// An unmapped platform id returns the default straight away, skipping the id search.
			if (doLookup)
			{
				if (_lookup.ContainsKey(id))
				{
					id = _lookup[id];
				}
				else
				{
					Logging.Instance.LogError(string.Format("*** Symbol Lookup: Failed to find symbol for platform id {0} - using default {1}", id, DefaultSymbol));
					return GetDefaultSymbol();
				}
			}

			if (Symbols != null)
			{
				foreach (var symbol in Symbols)
				{
					if (symbol.Id == id)
					{
						result = symbol;
						break;
					}
				}
			}

			return result;
		}

		private TorvavanSymbol GetDefaultSymbol()
		{
			TorvavanSymbol result = null;

			if (Symbols != null)
			{
				foreach (var symbol in Symbols)
				{
					if (symbol.Id == DefaultSymbol)
					{
						result = symbol;
						break;
					}
				}
			}

			if (result == null)
			{
				// Default symbol not found
				Logging.Instance.LogError(string.Format("*** Symbol Lookup: Failed to load default symbol id {0}", DefaultSymbol));

			}

			return result;
		}

		public string GetPlatformName(int platformId)
		{
			if (_platformNameLookup.ContainsKey(platformId))
			{
				return _platformNameLookup[platformId];
			}
			return "";
		}

		/// <summary>
		/// Skips the header line; "a,12,b,c,Tank,301" maps platform 301 to symbol 12 and name
		/// "Tank". The first row per platform wins and unparsable ids are skipped. A row with under
		/// six fields throws, and the catch ends the load keeping earlier rows.
		/// </summary>
		public void LoadLookup(string file)
		{
			try
			{
				var lines = System.IO.File.ReadAllLines(file);
				if (lines.Length > 1)
				{
					for (int i = 1; i < lines.Length; i++)
					{
						var fields = lines[i].Split(',');
						int platformId;
						int symbolId;

						if (int.TryParse(fields[5], out platformId) && int.TryParse(fields[1], out symbolId))
						{
							if (!_lookup.ContainsKey(platformId))
							{
								_lookup.Add(platformId, symbolId);
							}

							if ((fields[4].Length > 0) && (fields[4] != "Platform name") && (!_platformNameLookup.ContainsKey(platformId)))
							{
								_platformNameLookup.Add(platformId, fields[4]);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Error loading Symbol Library lookup", ex);
			}
		}
	}
}
