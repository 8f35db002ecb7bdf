using System;

namespace PRITEDEX.Freedom.DataAccess.Obstructions
{
    /// <summary>
    /// The kinds of obstruction, as flags so that a filter can combine them.
    /// </summary>
    [Flags]
    public enum ObstructionType
    {
        Unknown = 1,
        Single = 2,
        Line = 4,
        Multi = 8,
        Point = 16,
        Polygon = 32,
        Any = Unknown | Single | Line | Multi | Point | Polygon
    }
}
