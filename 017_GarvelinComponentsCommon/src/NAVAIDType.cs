/*
 * Navigation aid kinds as a flags enum, where each value is a single bit so kinds combine.
 */
namespace Garvelin.Components.Common
{
    using System;

    [Flags]
    public enum NAVAIDType
    {
        /// <summary>
        /// For example, NDB | TerminalNDB = 2 | 4 = 6.
        /// </summary>
        VHF = 1,
        NDB = 2,
        TerminalNDB = 4,
        IfrIntersection = 8,
        Vrp = 16,
        TACAN = 32,
        NDB_DME = 64,
        VOR_DME = 128,
        DMETACAN = 256
    }
}
