/*
 * Holds one 16-bit colour during colour reduction: its raw value, its decoded Color, how many
 * pixels use it, and the more frequent colour it is merged into.
 */
using System.Drawing;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.UI.Drawing
{
    internal class ColourInfo
    {
        public readonly Color Colour;
        public int Repititions;
        public readonly short RawColour;
        public ColourInfo Replacement;
        
        public ColourInfo(short rawColour, int initialRepetitions)
        {
            this.Colour = ColorSupport.From8BitRgb(rawColour);
            RawColour = rawColour;
            this.Repititions = initialRepetitions;
        }
    }
}
