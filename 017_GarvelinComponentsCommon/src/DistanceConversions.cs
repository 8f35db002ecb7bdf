namespace Garvelin.Components.Common
{
    /// <summary>
    /// Plain number conversions between distance units, for callers that keep raw floats.
    /// </summary>
    public static class DistanceConversions
    {
        public static float FeetToMeters(float feet)
        {
            return new Distance(feet, DistanceUnit.Feet).Metres;
        }
    }
}
