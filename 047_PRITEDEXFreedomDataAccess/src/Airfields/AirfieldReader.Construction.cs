using Garvelin.Vector.Internal;

namespace PRITEDEX.Freedom.DataAccess.Airfields
{
	public partial class AirfieldReader
	{
		/// <summary>
		/// Reads AirfieldDefinition.vector (built from the aviation database when missing) with
		/// the given filters, and draws airfields through AirfieldPainterFactory.
		/// </summary>
		public AirfieldReader(bool isRenderable, AirfieldFilters filters)
			: base(new StructEntityReader<AirfieldDefinition>(new AirfieldDefinition().GetStyleMappings()), isRenderable, 400)
		{
			Filters = filters;
			CustomRenderSource = new AirfieldPainterFactory();
		}
	}
}
