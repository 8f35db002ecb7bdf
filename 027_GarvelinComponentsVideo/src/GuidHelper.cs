using System;

namespace Garvelin.Components.Video {
	public static class GuidHelper {
		/// <summary>
		/// Generates a realistic, deterministic Guid from a ThunderCloud Group/Operation Id. In prod, this should come from the API,
		/// but for ease during development, use a real formatted Guid null for the Uuid.
		/// </summary>
		public static Guid BuildOperationGuid(int tcGroupId) {
			// Math.Abs makes -5 and 5 map to the same Guid; int.MinValue throws OverflowException.
			// Group 42 gives aa000005-0000-0000-0000-000000000042.
			string groupIdStr = Math.Abs(tcGroupId).ToString().PadLeft(12, '0');
			return Guid.Parse($"aa000005-0000-0000-0000-{groupIdStr}");
		}

		public static Guid BuildOperationGuid(string tcGroupId) {
			// A string that is already a Guid is returned as is; a numeric string goes through the
			// int overload.
			if (Guid.TryParse(tcGroupId, out Guid opId)) { return opId; }
			if (int.TryParse(tcGroupId, out int intId)) { return BuildOperationGuid(intId); }
			// Callers filter out Guid.Empty, so unparseable ids are dropped rather than failing.
			return Guid.Empty;
		}
	}
}
