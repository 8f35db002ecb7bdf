/*
 * A plain list of NAVAID items.
 */
using System.Collections.Generic;

namespace Garvelin.Components.Common
{
    public class NAVAIDCollection : List<NAVAID>
    {
        public NAVAIDCollection()
        {
        }
    }
}
