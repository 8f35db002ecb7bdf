using System.Collections.Generic;
using Garvelin.Components.Common;
using Garvelin.Vector.Compilation;
using Garvelin.Vector.Internal;

namespace PRITEDEX.Freedom.DataAccess.Navaids
{
	/// <summary>
	/// Writes NavaidDefinition.vector; each navaid is stored as its fixed-size record.
	/// </summary>
	public class NavaidArchiveBuilder : VectorArchiveBuilder<NavaidDefinition>
	{
		public NavaidArchiveBuilder(string outputDirectory)
			: base(outputDirectory, new StructEntityReader<NavaidDefinition>(new NavaidDefinition().GetStyleMappings()))
		{
		}
	}
}
