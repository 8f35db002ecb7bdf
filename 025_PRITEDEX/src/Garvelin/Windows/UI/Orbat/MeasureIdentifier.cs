namespace Garvelin.Windows.UI.Orbat
{
    /// <summary>
    /// The command codes of control measures (ControlMeasure.Command), as the control measure
    /// renderer and ControlMeasure.CommandName read them.
    /// </summary>
    public static class MeasureIdentifier
    {
        public const int RoutePrimary = 1;
        public const int RouteSecondary = 2;
        public const int Arc = 3;
        public const int Circle = 4;
        public const int Ellipse = 5;
        public const int Polyline = 6;
        public const int Polygon = 7;
        public const int Rectangle = 8;
        public const int Symbol = 9;
        public const int TextLabel = 10;
        public const int Star = 11;
    }
}
