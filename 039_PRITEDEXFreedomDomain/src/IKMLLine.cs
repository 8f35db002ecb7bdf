/*
 * A KML line: an ordered list of coordinates with an altitude mode, a name, a description, a file
 * path and name, and a Save operation.
 */
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
    public interface IKMLLine
    {
        IList<IKMLCoordinates> Coords { get; set; }
        KMLAltitudeMode AltitudeMode { get; set; }
        string KMLFilePath { get; set; }
        string KMLFileName { get; set; }

        string Name { get; set; }
        string Description { get; set; }

        void Save();
    }
}
