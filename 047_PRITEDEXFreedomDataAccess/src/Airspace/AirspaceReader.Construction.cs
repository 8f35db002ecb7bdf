namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using Garvelin.Vector.Internal;

    public partial class AirspaceReader
    {
        /// <summary>
        /// Reads AirspaceDefinition.vector with the given filters, and draws airspace through
        /// AirspacePainterFactory.
        /// </summary>
        public AirspaceReader(bool isRenderable, AirspaceFilters filters)
            : base(new StructEntityReader<AirspaceDefinition>(new AirspaceDefinition().GetStyleMappings()), isRenderable, 100)
        {
            Filters = filters;
            CustomRenderSource = new AirspacePainterFactory();
        }
    }
}
