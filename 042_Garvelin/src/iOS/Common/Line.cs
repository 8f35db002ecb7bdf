#if __IOS__ || __MACOS__
using Garvelin.Components.Common;
using Garvelin.iOS.Common;
#else
using System.Drawing;
#endif
using System;

namespace Garvelin.iOS.Common
{
	public class Line
	{
		private PointF _a;
		private PointF _b;

		public Line(PointF a, PointF b)
		{
			this._a = a;
			this._b = b;
		}

		public float Gradient
		{
			get { return (_b.Y - _a.Y)/(_b.X - _a.X); }
		}

		public static float GetAngleFromPointToPoint(float xa, float ya, float xb, float yb)
		{
			float dx = xa - xb;
			return (float)(Math.Atan2(ya - yb, dx)) + (float)(Math.PI / 2);
		}

		public float AToBAngle
		{
			get
			{
				return GetAngleFromPointToPoint(_a.X, _a.Y, _b.X, _b.Y);
			}
		}

		public float BToAAngle
		{
			get
			{
				return GetAngleFromPointToPoint(_b.X, _b.Y, _a.X, _a.Y);
			}
		}
	}
}
