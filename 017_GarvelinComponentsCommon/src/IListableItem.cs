/*
 * Contract for an item shown in a list, with a read-only Id and settable Text, State and
 * AdditionalText.
 */
namespace Garvelin.Components.Common
{
	using System.Diagnostics.CodeAnalysis;

	[SuppressMessage("ReSharper", "TypeParameterCanBeVariant", Justification = "This must not be covariant.")]
	public interface IListableItem
	{
		int Id { get; }

		string Text { get; set; }

		bool State { get; set; }

		string AdditionalText { get; set; }
	}
}
