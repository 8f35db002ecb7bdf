/*
 * Gives List<NAVAID> its own named type with no added behaviour.
 */
namespace Garvelin.Components.Common
{
	using System.Collections.Generic;

	public class NAVAIDCollection : List<NAVAID>
	{
		public NAVAIDCollection() {}
	}
}
