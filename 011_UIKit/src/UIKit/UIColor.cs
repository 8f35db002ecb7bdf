/*
 * Wraps a CGColor whose channels are given as fractions. Factory methods scale 0–255 integers
 * down, and the named colours are built fresh on every access. The class is disposable and
 * disposes the wrapped CGColor, so each instance belongs to its caller, including each one
 * returned by a named-colour property.
 */
using CoreGraphics;
using System;

namespace UIKit
{
    public class UIColor : IDisposable
    {
        private readonly CGColor _cgColor;

        public System.Drawing.Color Color
        {
            get => System.Drawing.Color.FromArgb((int)_cgColor.Alpha, (int)_cgColor.Red, (int)_cgColor.Green, (int)_cgColor.Blue);
        }

        /// <summary>
        /// Stores the given CGColor by reference, so disposing this UIColor also disposes the
        /// caller's CGColor.
        /// </summary>
        public UIColor(CGColor cgColor)
        {
            _cgColor = cgColor;
        }

        public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
            : this(new CGColor(red, green, blue, alpha))
        {               
        }

        public static UIColor FromRGB(float red, float green, float blue)
        {
            // Alpha is fixed at 1, which is fully opaque.
            return new UIColor(red, green, blue, 1);
        }

        public static UIColor FromRGBA(float red, float green, float blue, float alpha)
        {
            return new UIColor(red, green, blue, alpha);
        }

        public static UIColor FromRGBA(int red, int green, int blue, int alpha)
        {
            // Each channel is divided by 255, so 255 maps to 1.0 and 128 maps to about 0.502.
            return new UIColor(red / 255.0f, green / 255.0f, blue / 255.0f, alpha / 255.0f);
        }

        public void Dispose()
        {
            // The null-conditional call lets a colour built with a null CGColor still be disposed.
            _cgColor?.Dispose();
        }

        public static UIColor Black
        {
            get { return new UIColor(0, 0, 0, 1); }
        }

        public static UIColor White
        {
            get { return new UIColor(1, 1, 1, 1); }
        }

        public static UIColor Red
        {
            get { return new UIColor(1, 0, 0, 1); }
        }

        public static UIColor Purple
        {
            get { return new UIColor(1, 0, 1, 1); }
        }

        public static UIColor Yellow
        {
            get { return new UIColor(1, 1, 0, 1); }
        }

        public static UIColor Green
        {
            get { return new UIColor(0, 1, 0, 1); }
        }

        public static UIColor Blue
        {
            get { return new UIColor(0, 0, 1, 1); }
        }

        public static UIColor Magenta
        {
            get { return new UIColor(1, 0, 1, 1); }
        }

        public static UIColor Orange
        {
            get { return new UIColor(1, 0.5f, 0, 1); }
        }

        public CGColor CGColor => _cgColor;
    }
}
