/*
 * Holds one chart family name and its ordered chart names; ChartDisplayOrder builds, reorders and
 * flattens a list of these.
 */
using Garvelin.Common;
using Garvelin.Components.Authentication;

using System.Collections.Generic;


namespace Garvelin.Charts.Management
{
    public class ChartFamilyDisplayOrder
    {
        public ChartFamilyDisplayOrder()
        {
            ChildChartOrder = new List<string>();
        }

        public string Family { get; set; }

        public List<string> ChildChartOrder { get; set; }
    }
}
