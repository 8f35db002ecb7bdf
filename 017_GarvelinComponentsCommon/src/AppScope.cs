using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Flags, so Ground | Air (3) covers both scopes.
    /// </summary>
    [Flags]
    public enum AppScope
    {
        Ground = 0x1,
        Air = 0x2
    }
}
