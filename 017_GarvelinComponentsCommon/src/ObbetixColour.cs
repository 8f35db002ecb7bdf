/*
 * Packs a colour into one 32-bit value, red in the top byte down to alpha in the lowest, and
 * exposes byte and 0–1 float views of each channel. Only RgbaValue is serialized, since every
 * channel view is computed from it and marked JsonIgnore.
 */
using Newtonsoft.Json;

namespace Garvelin.Components.Common
{
    public struct ObbetixColour
    {
        public uint RgbaValue { get; set; }

        [JsonIgnore]
        public byte Red
        {
            get
            {
                return (byte)(RgbaValue >> 24);
            }
            set
            {
                // Clears the old top byte before OR-ing in the new one, e.g. 0x11223344 with Red =
                // 0xAA gives 0xAA223344.
                RgbaValue = (RgbaValue & 0x00ffffff) | ((uint)value) << 24;
            }
        }

        [JsonIgnore]
        public byte Green
        {
            get
            {
                return (byte)(RgbaValue >> 16);
            }
            set
            {
                RgbaValue = (RgbaValue & 0xff00ffff) | ((uint)value) << 16;
            }
        }

        [JsonIgnore]
        public byte Blue
        {
            get
            {
                return (byte)(RgbaValue >> 8);
            }
            set
            {
                RgbaValue = (RgbaValue & 0xffff00ff) | ((uint)value) << 8;
            }
        }

        [JsonIgnore]
        public byte Alpha
        {
            get
            {
                return (byte)(RgbaValue);
            }
            set
            {
                RgbaValue = (RgbaValue & 0xffffff00) | value;
            }
        }

        [JsonIgnore]
        public float RedF => Red / 255.0f;

        [JsonIgnore]
        public float GreenF => Green / 255.0f;

        [JsonIgnore]
        public float BlueF => Blue / 255.0f;

        [JsonIgnore]
        public float AlphaF => Alpha / 255.0f;

        public static ObbetixColour FromRgba(int red, int green, int blue, int alpha)
        {
            // Each int is cast to byte first, keeping only its low 8 bits, so 256 becomes 0.
            return new ObbetixColour { RgbaValue = ((uint)(byte)red) << 24 | ((uint)(byte)green) << 16 | ((uint)(byte)blue) << 8 | (byte)alpha };
        }

        public static ObbetixColour FromRgba(float red, float green, float blue, float alpha)
        {
            // Truncates rather than rounds: 0.5 gives 127.5, stored as 127.
            int scale(float x) => (int)(x * 255);
            return FromRgba(scale(red), scale(green), scale(blue), scale(alpha));
        }
    }
}
