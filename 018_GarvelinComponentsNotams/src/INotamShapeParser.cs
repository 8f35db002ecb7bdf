/*
 * Contract for turning NOTAM text into an array of shape locations.
 */
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams
{
	public interface INotamShapeParser
	{
		Location[] GetNotamShape(string notamText);
	}
}
