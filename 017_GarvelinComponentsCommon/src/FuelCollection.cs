using System;
using System.Collections.Generic;

namespace Garvelin.Components.Common
{
    public class FuelCollection : List<Fuel>
    {
        public override string ToString()
        {
            string str = string.Empty;

            foreach (var f in this)
            {
                // Only the fuels below JetFuel (Avgas100LL, Avtur, Mogas) are listed. The rest are
                // left out of the text.
                if (Convert.ToInt32(f.Type) < (int)FuelType.JetFuel)
                {
                    str += f.Type.ToString() + ", ";
                }
            }

            if (str.Length > 0)
            {
                str = str.Substring(0, str.Length - 2);
            }

            return str;
        }
    }
}
