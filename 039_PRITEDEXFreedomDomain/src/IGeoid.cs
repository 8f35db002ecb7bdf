/*
 * Gives an integer geoid value for an x, y grid position.
 */
namespace PRITEDEX.Freedom.Domain
{

    public interface IGeoid
    {
        int GetValue(int x, int y);
    }
}
