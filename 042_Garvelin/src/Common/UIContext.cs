/*
 * Holds one process-wide context that can be assigned only once; a later SetContext call then
 * throws.
 */
using System;
using Garvelin.Components.Common;

namespace Garvelin.Common
{
    public class UIContext
    {
        static public ITalnotixContext Actx { get; private set; }

        static public void SetContext(ITalnotixContext actx)
        {
            // A null argument leaves Actx unset, so a later call can still assign it.
            if (Actx != null)
                throw new ArgumentException("TalnoTixContext is already set");

            Actx = actx;
        }
    }
}
