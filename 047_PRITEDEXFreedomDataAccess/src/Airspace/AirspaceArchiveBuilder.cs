namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using Garvelin.Vector.Compilation;
    using Garvelin.Vector.Internal;

    /// <summary>
    /// Writes AirspaceDefinition.vector; each airspace is stored as its fixed-size record.
    /// </summary>
    public class AirspaceArchiveBuilder : VectorArchiveBuilder<AirspaceDefinition>
    {
        public AirspaceArchiveBuilder(string outputDirectory)
            : base(outputDirectory, new StructEntityReader<AirspaceDefinition>(new AirspaceDefinition().GetStyleMappings()))
        {
        }
    }
}
