using Garvelin.Components.Common;
using KMLib.Feature;

namespace Garvelin.KML
{
    /// <summary>
    /// One result of a nearest hospital or landing site search: the placemark and its distance
    /// from the search location.
    /// </summary>
    public class PlacemarkArrayElement
    {
        public Distance Distance { get; set; }
        public Placemark Placemark { get; set; }
    }
}
