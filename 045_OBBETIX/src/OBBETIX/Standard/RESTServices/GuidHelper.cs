/*
 * Turns a group ID, given as an int or a string, into an operation Guid by placing its decimal
 * digits in a fixed Guid pattern.
 */
using System;

namespace OBBETIX.Standard.RESTServices
{
    public static class GuidHelper
    {

        public static Guid BuildOperationGuid(int tcGroupId)
        {
            // The sign is dropped, so -42 and 42 give the same Guid; for int.MinValue, Math.Abs
            // throws OverflowException.
            var absGroupId = Math.Abs(tcGroupId).ToString();
            // An int has at most 10 digits, so padding to 12 always fills the last Guid group: 42
            // becomes 000000000042.
            var paddedGroupId = absGroupId.PadLeft(12, '0');
            return Guid.Parse($"aa000005-0000-0000-0000-{paddedGroupId}");
        }

        public static Guid BuildOperationGuid(string tcGroupId)
        {
            // A string that already parses as a Guid is returned unchanged, a decimal integer goes
            // through the int overload, and anything else, null included, gives Guid.Empty.
            if (Guid.TryParse(tcGroupId, out var guid))
            {
                return guid;
            }
            if (int.TryParse(tcGroupId, out int tcGroup))
            {
               return BuildOperationGuid(tcGroup);
            }
            return Guid.Empty;
        }

    }
}
