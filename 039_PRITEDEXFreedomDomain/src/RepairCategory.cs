using System;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// Flag categories that combine, so Category1 | Category3 is 5.
    /// </summary>
    [Flags]
    public enum RepairCategory
    {
        Category1 = 1,
        Category2 = 2,
        Category3 = 4,
        Category4 = 8
    }
}
