/*
 * The single-point form of a KML line: one coordinate with the same altitude mode, naming and file
 * fields, and Save.
 */
namespace PRITEDEX.Freedom.Domain
{
    public interface IKMLPoint
    {
        IKMLCoordinates Coords { get; set; }
        KMLAltitudeMode AltitudeMode { get; set; }
        string KMLFilePath { get; set; }
        string KMLFileName { get; set; }

        string Name { get; set; }
        string Description { get; set; }

        void Save();
    }
}
