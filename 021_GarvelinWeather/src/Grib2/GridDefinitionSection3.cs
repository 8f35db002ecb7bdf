/*
 * Grid definition (section 3) header fields, with Template holding a GridDefinitionTable3_0 when
 * the template number is 0 and null otherwise.
 */
namespace Garvelin.Weather.Grib2
{
    public struct GridDefinitionSection3
    {
        public byte GridDefinitionSource;
        public uint NumberOfDataPoints;
        public byte OptionalNumberOfPoints;
        public byte NumberOfPointsDefinition;
        public ushort GridDefinitionTemplateNumber;
      
        public object Template;

        public override string ToString()
        {
            // The format puts argument {4}, the template number, first, so the order of arguments
            // does not match the order in which they appear.
            return string.Format("[GridDefinitionSection3] Template: {4}, {0}, Data points: {1}, {2}, {3}", GridDefinitionSource,
                                 NumberOfDataPoints, OptionalNumberOfPoints, NumberOfPointsDefinition, GridDefinitionTemplateNumber);
        }
    }
}
