/*
 * Paints the vector map scene for one clip region through a Core Graphics context built on the
 * given Graphics. PaintVectorScene pushes that context as the current UIKit context, raises
 * PreVectorScenePaint, renders the scene content and raises PostVectorScenePaint, then pops the
 * context. Both handlers get the same args, so they draw under and over the scene on one context.
 */
using System;
using System.Drawing;

using CoreGraphics;
using UIKit;

using PRITEDEX.Freedom.Drawing;
using PRITEDEX.Freedom.Settings;

using Garvelin.Charts.Management;
using Garvelin.Core;
using Garvelin.Vector.Drawing;
using Garvelin.Desktop.Common;

namespace Garvelin.Vector.WindowsSupport
{
  public class VectorScenePainter
  {
	#region CHECKED
	public System.Drawing.Bitmap Bitmap;

	public event VectorScenePaintEventHandler PreVectorScenePaint;

	public event VectorScenePaintEventHandler PostVectorScenePaint;

	/// <summary>
	/// The converter must be a VectorSystemCoordinateConvertor, because it is cast to that type
	/// before rendering; any other type throws InvalidCastException.
	/// </summary>
	public void PaintVectorScene(Garvelin.Components.Common.Region extent, Rectangle clipRegion, System.Drawing.Graphics graphics, AreaCoordinateConvertor coordinateConverter)
	{
	  // The context pushed here is popped at the end of this method, so UIKit drawing by the
	  // handlers lands on it while it is current.
	  CGContext context = new CGContext(graphics, clipRegion);
	  UIGraphics.PushContext(context);
	  VectorScenePaintEventArgs args = new VectorScenePaintEventArgs(context, coordinateConverter, new SizeF(clipRegion.Width, clipRegion.Height));

	  if (PreVectorScenePaint != null)
	  {
		PreVectorScenePaint(this, args);
	  }

	  // Finish painting the vector scene.
	  PaintVectorSceneContent(extent, clipRegion, graphics, (VectorSystemCoordinateConvertor) coordinateConverter);

	  if (PostVectorScenePaint != null)
	  {
		PostVectorScenePaint(this, args);
	  }

	  UIGraphics.PopContext();
	}

	private void PaintVectorSceneContent(Garvelin.Components.Common.Region extent, Rectangle clipRegion, System.Drawing.Graphics graphics, ICoordinateConverter coordinateConverter)
	{
	  // Projects the extent's south-west corner (south latitude, west longitude) and, on the next
	  // line, its north-east corner to spherical Mercator, so the view rectangle extends right and
	  // up from bottomLeft.
	  Garvelin.Components.Common.PrecisionPoint bottomLeft = Garvelin.Components.Common.SphericalMercator.LatLonToProjection(extent.BottomSouthEast.Latitude, extent.TopNorthWest.Longitude, true);
	  Garvelin.Components.Common.PrecisionPoint topRight = Garvelin.Components.Common.SphericalMercator.LatLonToProjection(extent.TopNorthWest.Latitude, extent.BottomSouthEast.Longitude, true);

	  int level = VectorManager.Instance.SetView(clipRegion, new PRITEDEX.Freedom.Drawing.RectangleF((float)bottomLeft.X, (float)bottomLeft.Y, (float)(topRight.X - bottomLeft.X), (float)(topRight.Y - bottomLeft.Y)));

	  // Cleared before each render so label placement does not collide with text areas left over
	  // from the previous paint.
	  TextPainter.PaintedTextAreas.Clear();

	  // Content renders only when the returned level lies in the inclusive range from the two
	  // settings; outside it nothing is drawn. The airspace and NOTAM renderers are set two levels
	  // above the view level, e.g. level 8 gives 10.
	  if (level >= SettingsManager.NotamsShowAtZoomLevel && level <= SettingsManager.NotamsHideAtZoomLevel)
	  {
		VectorManager.Instance.SetRendererZoomLevel<PRITEDEX.Freedom.DataAccess.Airspace.AirspaceDefinition>(level + 2);
		VectorManager.Instance.SetRendererZoomLevel<PRITEDEX.Freedom.DataAccess.Notams.NotamDefinition>(level + 2);
		VectorManager.Instance.RenderScene(graphics, coordinateConverter);
	  }
	}
	#endregion
  }


  /// <summary>
  /// Carries the drawing context and converter to PreVectorScenePaint and PostVectorScenePaint
  /// handlers; one instance serves both events of a paint.
  /// </summary>
  public sealed class VectorScenePaintEventArgs : EventArgs
  {
	public readonly CGContext Context;
	public readonly AreaCoordinateConvertor CoordinateConvertor;

	public VectorScenePaintEventArgs(CGContext context, AreaCoordinateConvertor coordinateConverter, SizeF canvasSize)
	{
	  Context = context;
	  CoordinateConvertor = coordinateConverter;
	}
  }
}
