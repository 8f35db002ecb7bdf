/*
 * Pairs a VectorTextInfo record with its label string and exposes the centre point, rotation and a
 * size whose meaning depends on the flags.
 */
using System;
using Garvelin.Components.Common;

namespace Garvelin.Vector
{
	public class VectorText
	{
		private readonly VectorTextInfo _info;

		public VectorText(VectorTextInfo info, string text)
		{
			_info = info;
			Text = text;
		}

		public PrecisionPoint SmcCentrePoint
		{
			get { return new PrecisionPoint(_info.CentrePointX, _info.CentrePointY); }
		}

		public bool SizesToWidth
		{
			get{return _info.Flags == VectorTextInfoFlags.ValueIsSmcWidth;}
		}

		public float FontSize
		{
			// FontSize and SmcWidth both return FlagsValue, and SizesToWidth tells which reading
			// applies.
			get { return _info.FlagsValue; }
		}

		public float SmcWidth
		{
			get { return _info.FlagsValue; }
		}

		public string Text { get; private set; }

		public float RotationRadians
		{
			get { return _info.RotationRadians; }
		}

		/// <summary>
		/// The offsets are settable and kept outside the info record.
		/// </summary>
		public float XSmcOffset { get; set; }
		public float YSmcOffset { get; set; }
	}
}
