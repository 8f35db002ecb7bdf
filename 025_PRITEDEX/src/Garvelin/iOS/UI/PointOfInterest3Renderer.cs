/*
 * Draws point-of-interest marker icons into a CGContext supplied by the caller, with one public
 * static method for each shape: circle, diamond, triangle, control-measure tag, tracker pointer,
 * numbered disc, command-post flag and infrastructure box. Most methods build a rect from the
 * requested size, fill and stroke an outline in white and black, then fill an inner shape with the
 * background colour. Images are looked up by id through DrawImage. Labels are sized by
 * GetFontForText and drawn inside a CoreGraphicsTextTransform scope sized to the text height.
 * Stroke colour, fill colour and line width are set on the shared context and stay changed after
 * each call.
 */
using System;
using Garvelin.Core;
using Garvelin.OSX.Graphics;
using CoreGraphics;
using CoreText;
using UIKit;

namespace Garvelin.iOS.UI
{
    public class PointOfInterest3Renderer
    {
		public PointOfInterest3Renderer()
		{
		}

		/// <summary>
		/// Draws a white disc with a black 2-point outline, then a background-coloured disc inset 3
		/// points. After that come an optional image and optional text, centred in the inner disc.
		/// </summary>
		public static void CreateCircleIcon(CGContext context, CGSize size, int imageId, bool invertImage, string text, UIColor fgColour, UIColor bgColour)
		{
			CGRect r = new CGRect(0, 0, size.Width, size.Height);

			// draw background
			context.SetStrokeColor(0.0f, 0.0f, 0.0f, 1.0f);
			context.SetFillColor(1.0f, 1.0f, 1.0f, 1.0f);
			context.SetLineWidth(2.0f);

			// Insets by half the 2-point line width so the stroke, which is centred on the ellipse
			// edge, stays inside the size. For example, 32x32 becomes a 30x30 rect at (1,1).
			r.Inflate(-1, -1);

			context.FillEllipseInRect(r);
			context.AddEllipseInRect(r);
			// FillEllipseInRect leaves no current path behind, so the ellipse is added again
			// before it is stroked.
			context.StrokePath();

			// draw inner circle
			var innerR = r;
			// Continuing the example, 30x30 at (1,1) becomes 24x24 at (4,4).
			innerR.Inflate(-3, -3);
			context.SetFillColor(bgColour.CGColor);
			context.FillEllipseInRect(innerR);

			// draw image
			if (imageId > 0)
			{
				// An id of zero or less skips the image. The image is drawn into the outer rect r,
				// so it spans the whole disc rather than just the inner one.
				DrawImage(context, r, imageId, invertImage);
			}

			// draw text in inner circle
			if (!string.IsNullOrEmpty(text))
			{
				CGSize textSize;
				// The text may use the inner width less 5 points, e.g. 24 - 5 = 19. The returned
				// font and measured size then centre the text within innerR.
				CTFont font = GetFontForText(context, text, innerR.Width - 5, out textSize);

				using (new CoreGraphicsTextTransform(context, textSize.Height))
				{
					CoreGraphicsHelper.DrawString(context, font, fgColour.CGColor,
						new CGPoint(innerR.Left + (innerR.Width - textSize.Width) / 2,
							innerR.Top + (innerR.Height - textSize.Height) / 2),
						text);
				}
			}
		}

		/// <summary>
		/// Draws only the icon image, stretched over the full size, with no background or outline.
		/// </summary>
		public static void CreateImage(CGContext context, CGSize size, int imageId, bool invertImage)
		{
		    CGRect r = new CGRect(0, 0, size.Width, size.Height);

		    // draw image
			DrawImage(context, r, imageId, invertImage);
		}

		/// <summary>
		/// Fetches the icon from the Poi3ImageManager singleton. When inverted, the inverted
		/// CGImage is drawn directly with context.DrawImage. Otherwise drawing goes through
		/// DrawImageUpright.
		/// </summary>
		private static void DrawImage(CGContext context, CGRect r, int imageId, bool invertColours)
		{
			// draw image
			var image = Poi3ImageManager.Instance.GetIconForId(imageId);
			if (invertColours)
			{
				// A new inverted CGImage is made on each call and disposed as soon as it has been
				// drawn.
				using (var invertedImage = ImageUtilities.InvertImage(image.CGImage))
				{
					context.DrawImage(r, invertedImage);
				}
			}
			else
			{
				CoreGraphicsHelper.DrawImageUpright(context, image.CGImage, r);
			}
		}

		private static CGPoint[] DiamondPathInRect(CGRect r)
		{
			// The points are the four edge midpoints, clockwise from the top, with the first
			// repeated to close the outline. For example, rect (0,0,20,20) gives (10,0), (20,10),
			// (10,20), (0,10), (10,0).
			return new CGPoint[]{
				new CGPoint(r.Left + r.Width/2, r.Top),
				new CGPoint(r.Right, r.Top + r.Height/2),
				new CGPoint(r.Left + r.Width/2, r.Bottom),
				new CGPoint(r.Left, r.Top + r.Height/2),
				new CGPoint(r.Left + r.Width/2, r.Top),
			};
		}

		/// <summary>
		/// Diamond version of the circle icon: a white diamond with a black 2.5-point round-capped
		/// outline, a background-coloured diamond inset 3 points, then an optional image and text.
		/// </summary>
		public static void CreateDiamondIcon(CGContext context, CGSize size, int imageId, bool invertImage, string text, UIColor fgColour, UIColor bgColour)
		{
			CGRect r = new CGRect(0, 0, size.Width, size.Height);

			// draw background
			context.SetStrokeColor(0.0f, 0.0f, 0.0f, 1.0f);
			context.SetFillColor(1.0f, 1.0f, 1.0f, 1.0f);
			context.SetLineWidth(2.5f);
			context.SetLineCap(CGLineCap.Round);

			// Insets by half the 2.5-point line width so the stroke stays within the requested
			// size.
			r.Inflate(-1.25f, -1.25f);
			using (CGPath diamondPath = new CGPath())
			{
				diamondPath.AddLines(DiamondPathInRect(r));
				context.AddPath(diamondPath);
				context.FillPath();
				// FillPath consumes the current path, so the same CGPath has to be added again
				// before StrokePath.
				context.AddPath(diamondPath);
				context.StrokePath();
			}

			// draw inner diamond
			var innerR = r;
			innerR.Inflate(-3, -3);
			using (CGPath diamondPath = new CGPath())
			{
				diamondPath.AddLines(DiamondPathInRect(innerR));

				context.SetFillColor(bgColour.CGColor);
				context.AddPath(diamondPath);
				context.FillPath();
			}

			// draw image
			innerR.Inflate(-2, -2);
			// innerR has now been shrunk by 2 more points to make the text box. The image is still
			// drawn over the outer rect r.
			if (imageId > 0)
			{
				DrawImage(context, r, imageId, invertImage);
			}

			// draw text in inner diamond
			if (!string.IsNullOrEmpty(text))
			{
				CGSize textSize;
				// Allows the inner width less 4 for text, on top of the extra 2-point inset made
				// just above.
				CTFont font = GetFontForText(context, text, innerR.Width - 4, out textSize);

				using (new CoreGraphicsTextTransform(context, textSize.Height))
				{
					CoreGraphicsHelper.DrawString(context, font, fgColour.CGColor,
						new CGPoint(innerR.Left + (innerR.Width - textSize.Width) / 2,
							innerR.Top + (innerR.Height - textSize.Height) / 2),
						text);
				}
			}
		}

		private static CGPoint[] TrianglePathInRect(CGRect r)
		{
			// The apex is at the top centre and the base runs along the bottom, both pulled in by
			// a tenth of the rect height. For example, a height of 30 gives edge 3, apex y = 3 +
			// top and base y = bottom - 3.
			var edge = r.Height / 10;
			return new CGPoint[]{
				new CGPoint(r.Left + r.Width/2, r.Top + edge),
				new CGPoint(r.Right, r.Bottom - edge),
				new CGPoint(r.Left, r.Bottom - edge),
				new CGPoint(r.Left + r.Width/2, r.Top + edge),
			};
		}

		/// <summary>
		/// Draws a white triangle with a black 2.5-point outline, then a smaller background-filled
		/// triangle inside it.
		/// </summary>
		public static void CreateTriangleIcon(CGContext context, CGSize size, int imageId, bool invertImage, string text, UIColor fgColour, UIColor bgColour)
		{
			CGRect r = new CGRect(0, 0, size.Width, size.Height);

			// draw border
			context.SetStrokeColor(0.0f, 0.0f, 0.0f, 1.0f);
			context.SetFillColor(1.0f, 1.0f, 1.0f, 1.0f);
			context.SetLineWidth(2.5f);
			context.SetLineCap(CGLineCap.Round);

			r.Inflate(-1.25f, -1.25f);
			using (CGPath trianglePath = new CGPath())
			{
				trianglePath.AddLines(TrianglePathInRect(r));
				context.AddPath(trianglePath);
				context.FillPath();
				context.AddPath(trianglePath);
				context.StrokePath();
			}

			// draw background
			r.Inflate(-4, -4);
			// The -4 inset removes 8 from the height, so TrianglePathInRect computes a smaller
			// edge for the inner triangle. For example, a height of 27.5 becomes 19.5, giving an
			// edge of 1.95.
			r.Y = r.Y + 1;
			using (CGPath trianglePath = new CGPath())
			{
				trianglePath.AddLines(TrianglePathInRect(r));
				context.SetFillColor(bgColour.CGColor);
				context.AddPath(trianglePath);
				context.FillPath();
			}
		}

		/// <summary>
		/// Draws a background-filled shape with a square top whose sides run down into a point at
		/// the bottom centre. Over its upper 5/8 sits a white-framed tag filled with the background
		/// colour, and the text is centred in that tag.
		/// </summary>
		public static void CreateControlMeasure(CGContext context, CGSize size, string text, UIColor fgColour, UIColor bgColour)
		{
			CGRect r = new CGRect(0, 0, size.Width, size.Height);

			// draw background
			context.SetStrokeColor(0.0f, 0.0f, 0.0f, 1.0f);
			context.SetFillColor(1.0f, 1.0f, 1.0f, 1.0f);
			context.SetLineWidth(2.0f);
			context.SetLineCap(CGLineCap.Round);

			r.Inflate(-1, -1);

			// For example, r.Height 30 gives diamondSize 18.75 and a tag rect 17.75 high. The
			// outline's sides meet the point at r.Top + 18.75.
			var diamondSize = r.Height * 5 / 8;
			CGRect diamondRect = new CGRect(r.Left, r.Top, r.Width, diamondSize - 1);
			var points = new CGPoint[]{
				// top left
				new CGPoint(r.Left, r.Top),
				// top right
				new CGPoint(r.Right, r.Top),
				// bottom right (above triangle)
				new CGPoint(r.Right, r.Top + diamondSize),
				// bottom point
				new CGPoint(r.Left + r.Width/2, r.Bottom),
				// bottom left (above triangle)
				new CGPoint(r.Left, r.Top + diamondSize),
				// top left
				new CGPoint(r.Left, r.Top),
			};

			// draw diamond
			context.SetFillColor(bgColour.CGColor);
			context.SetLineCap(CGLineCap.Round);

			using (CGPath diamondPath = new CGPath())
			{
				diamondPath.AddLines(points);
				context.AddPath(diamondPath);
				context.FillPath();
				context.AddPath(diamondPath);
				context.StrokePath();
			}

			// draw tag
			context.SetFillColor(1.0f, 1.0f, 1.0f, 1.0f);
			// The tag is filled white and stroked black, then refilled with the background colour
			// 2 points in. This leaves a white band inside the black edge.
			context.FillRect(diamondRect);
			context.StrokeRect(diamondRect);

			context.SetFillColor(bgColour.CGColor);
			diamondRect.Inflate(-2, -2);
			context.FillRect(diamondRect);

			// draw text
			if (!string.IsNullOrEmpty(text))
			{
				CGSize textSize;
				// The text may use the full width of the inset tag rect, with no further margin.
				CTFont font = GetFontForText(context, text, diamondRect.Width, out textSize);

                using (new CoreGraphicsTextTransform(context, textSize.Height))
                {
					CoreGraphicsHelper.DrawString(context, font, fgColour.CGColor,
						new CGPoint(diamondRect.Left + (diamondRect.Width - textSize.Width) / 2,
							diamondRect.Top + (diamondRect.Height - textSize.Height) / 2),
						text);
				}
			}
		}

		/// <summary>
		/// Starts at bold 12 and steps down one point at a time while the measured width exceeds
		/// width. It stops at 4 even if the text still does not fit, so a width of zero or less
		/// always ends at size 4. size returns the measurement for the font that is returned.
		/// </summary>
		private static CTFont GetFontForText(CGContext context, string text, nfloat width, out CGSize size)
		{
			int fontSize = 12;
			CTFont font = FontCache.GetDefaultBoldFont(fontSize);

			size = CoreGraphicsHelper.MeasureString(context, font, text).Size;
			while (size.Width > width && fontSize > 4)
			{
				fontSize--;
				font = FontCache.GetDefaultBoldFont(fontSize);
				size = CoreGraphicsHelper.MeasureString(context, font, text).Size;
			}
			return font;
		}

		/// <summary>
		/// Draws a triangular pointer from the circle's horizontal midline up to the top of the
		/// icon, filled with fgColour and outlined in black. Over it goes a circle that shows the
		/// image, or a crosshair when there is no image.
		/// </summary>
		public static void CreateTrackerIcon(CGContext context, CGSize size, int imageId, bool invertImage, UIColor fgColour)
		{
			CGRect r = new CGRect(0, 0, size.Width, size.Height);
			// The circle is half the icon size, centred horizontally and 3/8 of the height down.
			// For example, 40x40 gives innerRect (10,15,20,20) and a pointer apex at (20,0).
			CGRect innerRect = new CGRect(size.Width/4,
										  size.Height / 4 * 1.5f,
				                          size.Width/2,
										  size.Height/2);
			var points = new CGPoint[]{
				new CGPoint(innerRect.Left, innerRect.Top + innerRect.Height / 2),
				new CGPoint(innerRect.Left + innerRect.Width / 2, r.Top),
				new CGPoint(innerRect.Right, innerRect.Top + innerRect.Height / 2),
				new CGPoint(innerRect.Left, innerRect.Top + innerRect.Height / 2),
			};

			// draw pointer
			context.SetStrokeColor(0.0f, 0.0f, 0.0f, 1.0f);
			context.SetFillColor(fgColour.CGColor);
			context.SetLineWidth(2.0f);
			context.SetLineCap(CGLineCap.Round);

			using (CGPath trianglePath = new CGPath())
			{
				trianglePath.AddLines(points);
				context.AddPath(trianglePath);
				context.FillPath();
				context.AddPath(trianglePath);
				context.StrokePath();
			}

			// draw inner circle
			if (imageId > 0)
			{
				context.SetFillColor(fgColour.CGColor);
				context.FillEllipseInRect(innerRect);
			}
			else
			{
				context.SetFillColor(1.0f, 1.0f, 1.0f, 1.0f);
				context.FillEllipseInRect(innerRect);
			}
			// The circle outline uses the black stroke colour and 2-point width set above for the
			// pointer.
			context.StrokeEllipseInRect(innerRect);

			// draw image in inner circle
			if (imageId > 0)
			{
				DrawImage(context, innerRect, imageId, invertImage);
			}
			else
			{
				// StrokeLineSegments takes the points in pairs, giving one horizontal and one
				// vertical line through the circle centre.
				context.StrokeLineSegments(new CGPoint[]{
					new CGPoint(innerRect.Left, innerRect.Top + innerRect.Height / 2),
					new CGPoint(innerRect.Right, innerRect.Top + innerRect.Height / 2),
					new CGPoint(innerRect.Left + innerRect.Width / 2, innerRect.Top),
					new CGPoint(innerRect.Left + innerRect.Width / 2, innerRect.Bottom),
				});
			}
		}

		/// <summary>
		/// Draws a 75%-opaque dark disc, then a background-coloured disc inset 2 points. On top,
		/// text at bold 16 is drawn in black or white depending on how light the background is.
		/// </summary>
		public static void CreateNumberedIcon(CGContext context, CGSize size, string text, UIColor fgColour, UIColor bgColour)
		{
			CGRect r = new CGRect(0, 0, size.Width, size.Height);

			// draw background
			context.SetFillColor(0.1f, 0.1f, 0.1f, 0.75f);
			context.FillEllipseInRect(r);

			// draw inner circle
			context.SetFillColor(bgColour.CGColor.Components);
			context.FillEllipseInRect(new CGRect(r.X + 2, r.Y + 2, size.Width - 4, size.Height - 4));

            // draw the text
            if (!string.IsNullOrEmpty(text))
            {
                // Weights the first three colour components with the factors 0.2126, 0.7152 and
                // 0.0722. Above 0.5 the text is black, otherwise white. For example, yellow
                // (1,1,0) gives 0.9278 and black text, while blue (0,0,1) gives 0.0722 and white
                // text.
                float textGrey = (bgColour.CGColor.Components[0] * 0.2126f + bgColour.CGColor.Components[1] * 0.7152f + bgColour.CGColor.Components[2] * 0.0722f > 0.5 ? 0 : 1);
                // The grey CGColor is disposed once the text has been drawn.
                using (var color = new CGColor(textGrey, textGrey, textGrey, 1.0f))
                {
					var fontSize = 16;
                    // The size is fixed at 16 and, unlike GetFontForText, is never reduced to fit
                    // the disc.
                    CGRect boundingBox = CoreGraphicsHelper.MeasureBoldString(context, fontSize, text);

                    using (new CoreGraphicsTextTransform(context, boundingBox.Height))
                    {
						CoreGraphicsHelper.DrawBoldString(context, fontSize, color,
                                                          new CGPoint(r.X + (size.Width - boundingBox.Width) / 2,
                                                                      r.Y + (size.Height - boundingBox.Height) / 2),
                                                          text);
                    }
                }
            }
        }

		/// <summary>
		/// Draws a flag: a background-filled tag across the top with a pole running down the left
		/// edge to the bottom. Text before a '#' is the tag label. When a '#' is present, the
		/// letters p, f and a after it mark three cells in the tag's lower third.
		/// </summary>
		public static void CreateCommandPostIcon(CGContext context, CGSize size, string text, UIColor fgColour, UIColor bgColour)
		{
			CGRect r = new CGRect(0, 0, size.Width, size.Height);

			// draw background
			context.SetStrokeColor(0.0f, 0.0f, 0.0f, 1.0f);
			context.SetFillColor(1.0f, 1.0f, 1.0f, 1.0f);
			context.SetLineWidth(2.0f);

			r.Inflate(-1, -1);

			// For example, r.Height 30 gives tagSize 22. The tag rect is then 21 high and the
			// flag's lower edge sits at r.Top + 22.
			var tagSize = r.Height * 3 / 5 + 4;
			CGRect tagRect = new CGRect(r.Left, r.Top, r.Width, tagSize - 1);
			var points = new CGPoint[]{
				// bottom left (above full)
				new CGPoint(r.Left, r.Bottom),
				// top left
				new CGPoint(r.Left, r.Top),
				// top right
				new CGPoint(r.Right, r.Top),
				// bottom right (above full)
				new CGPoint(r.Right, r.Top + tagSize),
				// bottom left (above full)
				new CGPoint(r.Left, r.Top + tagSize),
			};

			// draw tag
			context.SetFillColor(bgColour.CGColor);
			using(CGPath tagPath = new CGPath())
			{
				tagPath.AddLines(points);
			    context.AddPath(tagPath);
				context.FillPath();
				context.AddPath(tagPath);
			    context.StrokePath();
			}

			// calculate bottom rect
			CGRect bottomRect = new CGRect(tagRect.Left,
				                           tagRect.Bottom - tagRect.Height / 3,
				                           tagRect.Width,
				                           tagRect.Height / 3);
			var bottomThird = bottomRect.Width / 3;

			// calculate text rect
			tagRect.Inflate(-1, -1);
			// maxWidth comes from the tag width after the 1-point inset, less 7 points.
			nfloat maxWidth = tagRect.Width - 7;

			// Null text becomes empty. Split always returns at least one element, so texts[0]
			// exists.
			string[] texts = (text ?? string.Empty).Split(new char[] { '#' });
			// When a '#' is present, the label area shrinks to the top two thirds, and the marker
			// strip gets a top line and two cell dividers drawn at 1 point.
			if (texts.Length > 1)
			{
				tagRect = new CGRect(tagRect.Left, tagRect.Top, tagRect.Width, tagRect.Height / 3 * 2);
				context.SetLineWidth(1);
				context.MoveTo(bottomRect.Left, bottomRect.Top);
				context.AddLineToPoint(bottomRect.Right, bottomRect.Top);
				context.MoveTo(bottomRect.Left + bottomThird, bottomRect.Top);
				context.AddLineToPoint(bottomRect.Left + bottomThird, bottomRect.Bottom);
				context.MoveTo(bottomRect.Left + bottomThird * 2, bottomRect.Top);
				context.AddLineToPoint(bottomRect.Left + bottomThird * 2, bottomRect.Bottom);
				context.StrokePath();
			}

			// draw text
			if (!string.IsNullOrEmpty(text))
			{
				CGSize textSize;
				CTFont font = GetFontForText(context, texts[0], maxWidth, out textSize);

                using (new CoreGraphicsTextTransform(context, textSize.Height))
                {
					CoreGraphicsHelper.DrawString(context, font, fgColour.CGColor,
						new CGPoint(tagRect.Left + (tagRect.Width - textSize.Width) / 2,
							tagRect.Top + (tagRect.Height - textSize.Height) / 2),
						texts[0]);
                }

				// draw P-F-A markers if needed
				if (texts.Length > 1)
				{
					// Every marker is drawn inside one transform scope, sized to the height of "P"
					// at bold 6.
					using (new CoreGraphicsTextTransform(context, 
					                                     CoreGraphicsHelper.MeasureBoldString(context, 6, "P").Height))
					{
						context.SetFillColor(fgColour.CGColor);

						// Matching is case-insensitive and position-free. For example, "CP#ap"
						// draws P and A and leaves the middle F cell empty.
						if (texts[1].ToLower().Contains("p"))
						{
							CoreGraphicsHelper.DrawBoldMeasuredString(context, 6, "P", rText =>
								new CGPoint(bottomRect.Left + (bottomThird - rText.Width) / 2,
									bottomRect.Top + (bottomRect.Height - rText.Height) / 2));
						}

						if (texts[1].ToLower().Contains("f"))
						{
							CoreGraphicsHelper.DrawBoldMeasuredString(context, 6, "F", rText =>
								new CGPoint(bottomRect.Left + bottomThird + (bottomThird - rText.Width) / 2,
									bottomRect.Top + (bottomRect.Height - rText.Height) / 2));
						}

						if (texts[1].ToLower().Contains("a"))
						{
							CoreGraphicsHelper.DrawBoldMeasuredString(context, 6, "A", rText =>
								new CGPoint(bottomRect.Left + (bottomThird * 2) + (bottomThird - rText.Width) / 2,
									bottomRect.Top + (bottomRect.Height - rText.Height) / 2));
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws a black block a third wide across the top quarter, with a background-filled box
		/// below it. The box holds the first text part and a bottom strip of R, A and G cells.
		/// These cells are filled red, yellow or green when the part after '#' contains the
		/// matching letter.
		/// </summary>
		public static void CreateInfrastrutureIcon(CGContext context, CGSize size, string text, UIColor fgColour, UIColor bgColour)
		{
			CGRect r = new CGRect(0, 0, size.Width, size.Height);

			// draw background
			context.SetStrokeColor(0.0f, 0.0f, 0.0f, 1.0f);
			context.SetFillColor(0.0f, 0.0f, 0.0f, 1.0f);
			context.SetLineWidth(2.0f);
			context.SetLineCap(CGLineCap.Round);

			r.Inflate(-1, -1);

			// For example, r.Height 30 gives a band of 7.5. The black block is 7.5 high, and the
			// box starts at r.Top + 7.5 and is 22.5 high.
			var bandSize = r.Height / 4;
			var bandRect = new CGRect(r.Left + r.Width / 3,
									  r.Top,
									  r.Width / 3,
									  bandSize);
			context.FillRect(bandRect);
			bandRect = new CGRect(r.Left,
								  r.Top + bandSize,
								  r.Width,
								  bandSize * 3);

			var points = new CGPoint[]{
				// bottom left
				new CGPoint(bandRect.Left, bandRect.Bottom),
				// top left
				new CGPoint(bandRect.Left, bandRect.Top),
				// top right
				new CGPoint(bandRect.Right, bandRect.Top),
				// bottom right
				new CGPoint(bandRect.Right, bandRect.Bottom),
				// bottom left 
				new CGPoint(bandRect.Left, bandRect.Bottom),
			};
			context.SetFillColor(bgColour.CGColor);

			// draw box
			using(CGPath tagPath = new CGPath())
			{
				tagPath.AddLines(points);
			    context.AddPath(tagPath);
				context.FillPath();
				context.AddPath(tagPath);
			    context.StrokePath();
			}
			// Insets 1 point inside the stroked box before working out the strip and the text
			// area.
			bandRect.Inflate(-1, -1);

			// draw inner box
			var bottomRect = new CGRect(bandRect.Left,
				                        bandRect.Bottom - bandRect.Height / 3,
				                        bandRect.Width,
				                        bandRect.Height / 3);
			nfloat oneThird = bottomRect.Width / 3;
			string[] texts = null;
			// texts stays null when text is empty. The label area is only narrowed to the top two
			// thirds when there is text.
			if (!string.IsNullOrEmpty(text))
			{
				texts = text.Split(new char[] { '#' });

				bandRect = new CGRect(bandRect.Left, bandRect.Top, bandRect.Width, bandRect.Height / 3 * 2);
				if (texts.Length > 1)
				{
					if (texts[1].ToLower().Contains("r"))
					{
						context.SetFillColor(UIColor.Red.CGColor);
						context.FillRect(new CGRect(bottomRect.Left, bottomRect.Top, oneThird, bottomRect.Height));
					}
					if (texts[1].ToLower().Contains("a"))
					{
						context.SetFillColor(UIColor.Yellow.CGColor);
						context.FillRect(new CGRect(bottomRect.Left + oneThird, bottomRect.Top, oneThird, bottomRect.Height));
					}
					if (texts[1].ToLower().Contains("g"))
					{
						context.SetFillColor(UIColor.Green.CGColor);
						context.FillRect(new CGRect(bottomRect.Left + oneThird*2, bottomRect.Top, oneThird, bottomRect.Height));
					}
				}
			}
			// The cell dividers, like the R, A and G labels below, are drawn whether or not text
			// was given.
			context.SetLineWidth(1);
			context.MoveTo(bottomRect.Left, bottomRect.Top);
			context.AddLineToPoint(bottomRect.Right, bottomRect.Top);
			context.MoveTo(bottomRect.Left + oneThird, bottomRect.Top);
			context.AddLineToPoint(bottomRect.Left + oneThird, bottomRect.Bottom);
			context.MoveTo(bottomRect.Left + oneThird * 2, bottomRect.Top);
			context.AddLineToPoint(bottomRect.Left + oneThird * 2, bottomRect.Bottom);
			context.StrokePath();

			// draw R-A-G markers
			using (new CoreGraphicsTextTransform(context, 
			                                     CoreGraphicsHelper.MeasureBoldString(context, 6, "R").Height))
			{
				context.SetFillColor(fgColour.CGColor);

				CoreGraphicsHelper.DrawBoldMeasuredString(context, 6, "R", rText =>
					new CGPoint(bottomRect.Left + (oneThird - rText.Width) / 2,
				              bottomRect.Top + (bottomRect.Height - rText.Height) / 2));

				CoreGraphicsHelper.DrawBoldMeasuredString(context, 6, "A", rText =>
					new CGPoint(bottomRect.Left + oneThird + (oneThird - rText.Width) / 2,
				              bottomRect.Top + (bottomRect.Height - rText.Height) / 2));

				CoreGraphicsHelper.DrawBoldMeasuredString(context, 6, "G", rText =>
					new CGPoint(bottomRect.Left + (oneThird * 2) + (oneThird - rText.Width) / 2,
				              bottomRect.Top + (bottomRect.Height - rText.Height) / 2));
			}

			// draw text
			if (!string.IsNullOrEmpty(text))
			{
				CGSize textSize;
				// texts is never null here, because this block has the same guard as the one that
				// split it.
				CTFont font = GetFontForText(context, texts[0], bandRect.Width - 4, out textSize);

                using (new CoreGraphicsTextTransform(context, textSize.Height))
                {
                    CoreGraphicsHelper.DrawString(context, font, fgColour.CGColor,
						new CGPoint(bandRect.Left + (bandRect.Width - textSize.Width) / 2,
							bandRect.Top + (bandRect.Height - textSize.Height) / 2),
						texts[0]);
				}
			}
		}
	}
}
