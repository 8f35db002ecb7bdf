/*
 * Kinds of request authentication: none, HTTP Basic or Bearer token.
 */
namespace Garvelin.Components.Common
{
    public enum TalnotixAuthKind
    {
        None,
        Basic,
        Bearer
    }
}
