/*
 * Keeps a per-thread stack of drawing contexts. A Begin…ImageContext call pushes a new bitmap
 * context, drawing code reads the top context, GetImageFromCurrentImageContext snapshots it, and
 * EndImageContext pops it.
 */
using CoreGraphics;
using System;
using System.Collections.Generic;

namespace UIKit
{
    public static class UIGraphics
    {
        /// <summary>
        /// The field is ThreadStatic, so each thread has its own stack, created lazily by
        /// PushContext. On a thread that has not pushed yet, reading the stack finds it null.
        /// </summary>
        [System.ThreadStatic]
        private static Stack<CGContext> s_contextStack;

        public static CGContext GetCurrentContext()
        {
            return s_contextStack.Peek();
        }

        public static void PushContext(CGContext ctx)
        {
            if (s_contextStack == null)
                s_contextStack = new Stack<CGContext>();
            s_contextStack.Push(ctx);
        }

        public static void PopContext()
        {
            s_contextStack.Pop();
        }

        public static void EndImageContext()
        {
            PopContext();
        }

        public static UIImage GetImageFromCurrentImageContext()
        {
            // Throws InvalidCastException if the top context is not a bitmap context.
            return new UIImage(((CGBitmapContext)s_contextStack.Peek()).ToImage());
        }

        public static void BeginImageContextWithOptions(CGSize imageSize, bool t, nfloat scale)
        {
            PushContext(new CGBitmapContext((int)imageSize.Width, (int)imageSize.Height));
        }

        public static void BeginImageContext(CGSize imageSize)
        {
            PushContext(new CGBitmapContext((int)imageSize.Width, (int)imageSize.Height));
        }
    }
}
