/*
 * Predicate over a map projection; it returns true when the projection matches.
 */
namespace PRITEDEX.Freedom.Domain
{

    public delegate bool ProjectionFindDelegate(Garvelin.Components.Common.IMapProjection projection);

}
