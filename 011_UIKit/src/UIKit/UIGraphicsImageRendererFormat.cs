/*
 * A plain settings holder for renderer opacity and scale, with no behaviour of its own.
 */
using System;

namespace UIKit
{
    public class UIGraphicsImageRendererFormat
    {
        public bool Opaque { get; set; }

        public nfloat Scale { get; set; }

        public UIGraphicsImageRendererFormat()
            : base()
        {
        }
    }
}
