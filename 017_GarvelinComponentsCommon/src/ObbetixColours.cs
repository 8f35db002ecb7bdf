/*
 * Holds shared read-only colour constants built with ObbetixColour.FromRgba; all are fully opaque
 * except Transparent, whose channels are all zero.
 */
namespace Garvelin.Components.Common
{
    // https://www.w3schools.com/colors/colors_names.asp
    public static class ObbetixColours
    {
        public static readonly ObbetixColour Transparent = ObbetixColour.FromRgba(0, 0, 0, 0);
        /// <summary>
        /// Black here is a dark grey at 48 per channel, not pure black.
        /// </summary>
        public static readonly ObbetixColour Black = ObbetixColour.FromRgba(48, 48, 48, 255);
        public static readonly ObbetixColour White = ObbetixColour.FromRgba(255, 255, 255, 255);
        public static readonly ObbetixColour Red = ObbetixColour.FromRgba(255, 0, 0, 255);
        public static readonly ObbetixColour Greeen = ObbetixColour.FromRgba(0, 255, 0, 255);
        /// <summary>
        /// Blue is lightened, with red and green at 80 rather than 0.
        /// </summary>
        public static readonly ObbetixColour Blue = ObbetixColour.FromRgba(80, 80, 255, 255);
        public static readonly ObbetixColour Yellow = ObbetixColour.FromRgba(255, 255, 0, 255);
        public static readonly ObbetixColour Magenta = ObbetixColour.FromRgba(255, 0, 255, 255);
        public static readonly ObbetixColour Cyan = ObbetixColour.FromRgba(0, 255, 255, 255);

        public static readonly ObbetixColour Orange = ObbetixColour.FromRgba(255, 165, 0, 255);


    }
}
