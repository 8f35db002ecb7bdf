/*
 * A 2D float point, with helpers that pack a list of points as consecutive 8-byte X,Y pairs in the
 * machine's byte order, the layout AnnotationPacket uses for its point section.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class AnnotationPoint
	{
		public float X { get; set; }

		public float Y { get; set; }

		public AnnotationPoint()
		{
		}

		public AnnotationPoint(float x, float y)
		{
			X = x;
			Y = y;
		}

		public static IList<AnnotationPoint> ListFromBytes(byte[] bytes, int offset, int count)
		{
			// A zero count yields null, not an empty list.
			if (count == 0)
				return null;

			List<AnnotationPoint> results =
				new List<AnnotationPoint>(count);

			for (int i = 0; i < count; i++)
			{
				var point = new AnnotationPoint
				{
					X = BitConverter.ToSingle(bytes, offset),
					Y = BitConverter.ToSingle(bytes, offset + 4)
				};

				results.Add(point);

				offset += 0x08;
			}

			return results;
		}

		public static byte[] ListToBytes(IList<AnnotationPoint> annotationPoints)
		{
			if (annotationPoints == null)
				return null;

			int count = annotationPoints.Count;

			// Two 4-byte floats per point, so 3 points give 24 bytes; a null list gives null.
			byte[] ret = new byte[(count*4)*2];

			int offset = 0;

			for (int i = 0; i < count; i++)
			{
				BitConverter.GetBytes(annotationPoints[i].X).CopyTo(ret, offset);
				offset += 4;
				BitConverter.GetBytes(annotationPoints[i].Y).CopyTo(ret, offset);
				offset += 4;
			}

			return ret;
		}

		public override string ToString()
		{
			return string.Format("[AnnotationPoint] {0} {1}", Y, X);
		}
	}
}
