/*
 * Converts 0–255 channel values to floats in 0–1, with alpha defaulting to opaque; for example, 51
 * gives 0.2.
 */
namespace Garvelin.Core
{
    public class OrbatColour
    {
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        public float A { get; set; }
        public OrbatColour(int r, int g, int b, int a = 255)
        {
            R = r / 255.0f;
            G = g / 255.0f;
            B = b / 255.0f;
            A = a / 255.0f;
        }
    }
}
