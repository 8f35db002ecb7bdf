using System;

namespace OBBETIX.Standard.RESTServices
{
    public static class GuidHelper
    {

        public static Guid BuildOperationGuid(int tcGroupId)
        {
            var groupId = tcGroupId;
            var absGuid = Math.Abs(groupId).ToString();
            var fm = absGuid.PadLeft(12, '0');
            var g = Guid.Parse($"{"aa000005-0000-0000-0000-"}{fm}");
            return g;
        }

        public static Guid BuildOperationGuid(string tcGroupId)
        {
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
