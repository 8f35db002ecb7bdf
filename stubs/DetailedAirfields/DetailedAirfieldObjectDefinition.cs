// Stand-in for one object of a detailed airfield layout (see DetailedAirfieldReader.cs): the
// vector definition the detailed-airfield filters are typed on.
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.Drawing;

namespace PRITEDEX.Freedom.DataAccess.DetailedAirfields
{
	/// <summary>An object of a detailed airfield layout.</summary>
	public class DetailedAirfieldObjectDefinition : IVectorDefinition
	{
		public string Description { get; set; } = string.Empty;
		public int StyleId { get; set; }

		public string GetDescription() { return Description; }
		public string GetSearchTerms() { return Description; }
		public int GetStyleId() { return StyleId; }
		public ResourceIndex PointsIndex { get; set; }
		public RectangleF ShapeExtent { get; set; }
		public VectorText[] TextResources { get { return new VectorText[0]; } }
		public int TextPriority { get { return 0; } }
	}
}
