/*
 * Holds a NOTAM's original and decoded description text, fixed at construction, plus an optional
 * danger-area value only same-assembly code can set.
 */
namespace Garvelin.Components.Notams {
	using Garvelin.Components.Common;

	public class DecodedNotam {
		public readonly string DecodedDescription;
		public readonly string OriginalDescription;

		/// <summary>
		/// Arguments come original first and decoded second; both are strings, so swapping them at
		/// a call site still compiles.
		/// </summary>
		internal DecodedNotam(string originalDescripton, string decodededDescription) {
			this.DecodedDescription = decodededDescription;
			this.OriginalDescription = originalDescripton;
		}

		[CanBeNull]
		public string DangerArea { get; internal set; }
	}
}
