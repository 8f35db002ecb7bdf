/*
 * Map layer painter that draws the situational-awareness overlay, unless the feed setting is off
 * or the map is zoomed out past a fixed scale. Each call builds a new SituationalAwarenessRenderer
 * from the current scale and the screen scale captured at construction.
 */
using System.Drawing;
using UIKit;
using CoreGraphics;
using Garvelin.Core;
using Garvelin.Charts.Management;
using Garvelin.iOS.MapEngine;

namespace Garvelin.iOS.UI {
	public class AwesSituationalAwarenessPainter : IDynamicLayerPainter {

		private float _screenScale;

		public AwesSituationalAwarenessPainter() {

			_screenScale = (float)UIScreen.MainScreen.Scale;
		}

		public bool HideWhenZoomedOut {
			get { return true; }
		}

		public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor) {

			if (!SettingsManager.EnableAwesFeed) {
				return;
			}

			// HideWhenZoomedOut always returns true, so nothing is drawn below scale 0.00025.
			if (coordinateConvertor.Scale < 0.00025f && HideWhenZoomedOut) {
				return;
			}

			SituationalAwarenessRenderer renderer = new SituationalAwarenessRenderer(context,
																					 rect,
																					 coordinateConvertor,
																					 _screenScale,
																					 coordinateConvertor.Scale);

			// Later calls paint over earlier ones, so control measures end up on top.
			renderer.DrawIndirectFire(OrbatManager.Instance.SituationalData.IndirectFire.Data);
			renderer.DrawObstacles();
			renderer.DrawNbcMissions();
			renderer.DrawControlMeasures(OrbatManager.Instance.SituationalData.ControlMeasures.Data);
		}
	}
}
