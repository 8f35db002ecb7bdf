/*
 * Reads a comma-separated mapping file whose rows pair a PU id with a DIS id and three text
 * fields. Every row that parses is added to a list. UpdateEntity then copies the matching DIS id
 * onto an OrbatEntity. Load must run first, or no lookup can match, and calling it again adds to
 * the list rather than replacing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvelin.Common;

namespace Garvelin.Core {
	public class Puid2Disid {
		private IList<Puid2DisidEntity> Entities = new List<Puid2DisidEntity>();
		public Puid2Disid() {
		}
		/// <summary>
		/// Returns true only if the header has five fields and every later line parses. Lines that
		/// fail are reported and skipped, but the others are still kept. An exception, such as a
		/// missing or empty file, is logged and gives false.
		/// </summary>
		public Boolean Load(String filename) {
			Boolean res = false;
			try {
				String[] lines = File.ReadAllLines(filename);
				// check format number (should be 5)
				String[] heading = lines[0].Split(new char[] { ',' });
				if (heading.Length == 5) {
					Boolean error = false;
					for (int n = 1; n < lines.Length; n++) {
						Puid2DisidEntity entity = new Puid2DisidEntity();
						if (entity.ReadFromText(lines[n])) {
							Entities.Add(entity);
						} else {
							Console.WriteLine("Error parsing line {0}", lines[n]);
							error = true;
						}
					}
					res = !error;
				}
			} catch (Exception ex) {
				Logging.Instance.LogError("Puid2Disid.Load()", ex);
			}
			return res;
		}
		public void UpdateEntity(OrbatEntity entity) {
			// The first row wins when identifiers repeat. With no match, PlayerDisId stays as it
			// was.
			Puid2DisidEntity p2d = Entities.Where((e) => { return e.PlayerIdentifier == entity.PlayerId; }).FirstOrDefault();
			if (p2d != null) {
				entity.PlayerDisId = p2d.DisId;
			}
		}
	}
	public class Puid2DisidEntity {
		public int PuId { get; set; }
		public int DisId { get; set; }
		public String PlatformName { get; set; }
		public String PlayerIdentifier { get; set; }
		public String PdGroupCombat { get; set; }
		public Puid2DisidEntity() {
		}
		public bool ReadFromText(String txt) {
			String[] tokens = txt.Split(new char[] { ',' });
			// Only a line with exactly four commas, giving five tokens, is accepted.
			if (tokens.Length != 5) {
				// invalid, don't bother with this one
				Console.WriteLine("invalid number of elements");
				return false;
			}
			// attempt to parse expected elements
			bool err = false;
			int value;
			if (int.TryParse(tokens[0], out value)) {
				this.PuId = value;
			} else {
				Console.WriteLine("invalid Pu Id");
				err = true;
			}
			if (int.TryParse(tokens[1], out value)) {
				this.DisId = value;
			} else {
				Console.WriteLine("invalid DIS Id");
				err = true;
			}
			this.PlatformName = tokens[2];
			this.PlayerIdentifier = tokens[3];
			this.PdGroupCombat = tokens[4];
			return (!err);
		}
	}
}
