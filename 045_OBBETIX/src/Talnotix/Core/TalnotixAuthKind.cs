/*
 * Authentication kinds: None, Basic and Bearer.
 */
namespace Talnotix.Core
{
	public enum TalnotixAuthKind
	{
		None,
		Basic,
		Bearer
	}
}
