/*
 * A plain List of Airfield objects with no added members or behaviour.
 */
using Garvelin.Components.Common;
using System.Collections.Generic;


namespace PRITEDEX.Freedom.Domain
{
    public class AirfieldCollection : List<Airfield>
    {
    }
}
