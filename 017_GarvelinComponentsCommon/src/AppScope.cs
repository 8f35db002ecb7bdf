/*
 * Bit-flag scopes: each member is a distinct power of two, so scopes combine with bitwise OR.
 */
using System;

namespace Garvelin.Components.Common
{
    [Flags]
    public enum AppScope
    {
        Ground = 0x1,
        Air = 0x2,
        ACANS = 0x4,
        MOSAIC = 0x8,
        Desktop = 0x10,
        Server = 0x20,
        Airport = 0x40,
        Civil = 0x80,
        Garvelin = 0x100,
        YodaProfessional = 0x200
    }
}
