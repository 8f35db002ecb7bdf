/*
 * Holds one process-wide minimum obstruction height, in metres, read by
 * ObstructionFilters.DoDisplay.
 */
namespace PRITEDEX.Freedom.DataAccess.Obstructions
{
    public static class ObstructionFilterData
    {
        public static int MinimumMetres { get; set; }
    }
}
