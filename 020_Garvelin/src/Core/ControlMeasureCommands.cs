namespace Garvelin.Core
{
    /// <summary>
    /// The AWES control measure commands (the shape a control measure draws) whose packets carry a
    /// typed extension. The numbers are those of the wire format (AwesControlMeasureExtension) and
    /// of ControlMeasure.CommandName: 4 is a circle and 12 a tactical circle (fan), 5 an ellipse and
    /// 13 a tactical ellipse (oval), 8 a rectangle and 17 a tactical rectangle (square).
    /// </summary>
    public static class ControlMeasureCommands
    {
        public const byte ARC = 3;
        public const byte CIRCLE = 4;
        public const byte ELLIPSE = 5;
        public const byte RECTANGLE = 8;
        public const byte SYMBOL = 9;
        public const byte MEASUREDTEXT = 10;
        public const byte FAN = 12;
        public const byte OVAL = 13;
        public const byte SQUARE = 17;
    }
}
