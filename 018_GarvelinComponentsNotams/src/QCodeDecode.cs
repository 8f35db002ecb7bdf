/*
 * Read-only pair of a Q-code's description text and its visual-flight relevance flag.
 */
namespace Garvelin.Components.Notams {
	public struct QCodeDecode {
		public readonly string Decode;
		public readonly bool Vfr;

		internal QCodeDecode(string decode, bool vfr) {
			this.Decode = decode;
			this.Vfr = vfr;
		}
	}
}
