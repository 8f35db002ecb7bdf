using System;
using System.Drawing.Drawing2D;

namespace CoreGraphics
{
    /// <summary>
    /// An affine matrix: x' = xx·x + xy·y + x0 and y' = yx·x + yy·y + y0, the same layout as a
    /// GDI+ Matrix (M11, M12, M21, M22, OffsetX, OffsetY). Translate, Rotate and Scale change
    /// this value in place and put the new step first, as Graphics.TranslateTransform does, so a
    /// context's stored transform follows its Graphics transform.
    /// </summary>
    public struct CGAffineTransform
    {
        private nfloat _xx;
        private nfloat _yx;
        private nfloat _xy;
        private nfloat _yy;
        private nfloat _x0;
        private nfloat _y0;

        public CGAffineTransform(nfloat xx, nfloat yx, nfloat xy, nfloat yy, nfloat x0, nfloat y0)
        {
            _xx = xx;
            _yx = yx;
            _xy = xy;
            _yy = yy;
            _x0 = x0;
            _y0 = y0;
        }

        public static CGAffineTransform MakeIdentity()
        {
            return new CGAffineTransform(1, 0, 0, 1, 0, 0);
        }

        /// <summary>
        /// The angle is in radians, positive turning x towards y.
        /// </summary>
        public static CGAffineTransform MakeRotation(nfloat angle)
        {
            var transform = MakeIdentity();
            transform.Rotate(angle);
            return transform;
        }

        public void Translate(nfloat tx, nfloat ty)
        {
            Change(m => m.Translate((float)tx, (float)ty));
        }

        public void Rotate(nfloat angle)
        {
            Change(m => m.Rotate((float)(angle * 180d / Math.PI)));
        }

        public void Scale(nfloat sx, nfloat sy)
        {
            Change(m => m.Scale((float)sx, (float)sy));
        }

        /// <summary>
        /// Runs the change on a GDI+ Matrix holding this transform and copies the result back.
        /// </summary>
        private void Change(Action<Matrix> change)
        {
            using (var matrix = new Matrix((float)_xx, (float)_yx, (float)_xy, (float)_yy, (float)_x0, (float)_y0))
            {
                change(matrix);
                var e = matrix.Elements;
                this = new CGAffineTransform(e[0], e[1], e[2], e[3], e[4], e[5]);
            }
        }
    }
}
