/*
 * Document kinds for the picker; Pdf is the only member and has the value 0.
 */
namespace Garvelin.Components.Common.Services
{
	public enum DocumentType
	{
		Pdf
	}
}
