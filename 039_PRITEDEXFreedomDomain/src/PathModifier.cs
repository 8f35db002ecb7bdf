/*
 * Passes paths straight through: ProcessPath returns its argument unchanged.
 */
using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public static class PathModifier
    {
        [NotNull]
        public static String ProcessPath([NotNull]String path)
        {
            return path;
        }
    }
}
