using System;
using System.Collections.Generic;
using System.Drawing;
using CoreGraphics;
using UIKit;
using Garvelin.Charts.Management;
using Garvelin.Core;
using Garvelin.iOS.UI;
using Garvelin.OSX.Graphics;
using OrbatPlayer = Garvelin.Core.OrbatPlayer;

namespace Garvelin.iOS.MapEngine
{
	/// <summary>
	/// Draws the players of the ORBAT that the Torvavan tracker follows: each player's symbol in its
	/// force colour at its last position (a dot where the symbol library has none), its callsign
	/// when ids are shown, and the direct fire between players.
	/// </summary>
	public class TorvavanPeerDynamicLayerPainter : IDynamicLayerPainter
	{
		private readonly TorvavanPeerTracker _peerTracker;

		public TorvavanPeerDynamicLayerPainter(TorvavanPeerTracker peerTracker)
		{
			_peerTracker = peerTracker;
		}

		public bool HideWhenZoomedOut
		{
			get { return false; }
		}

		public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
		{
			var renderer = new SituationalAwarenessRenderer(context, rect, coordinateConvertor, (float)UIScreen.MainScreen.Scale, coordinateConvertor.Scale);
			var peers = _peerTracker.GetSnapshot();
			var locations = new Dictionary<int, CGPoint>();

			foreach (var peer in peers)
			{
				var player = peer.Tag as OrbatPlayer;
				var location = peer.Location ?? peer.LastLocation;
				if (player == null || player.Filtered || location == null)
					continue;

				var point = (CGPoint)coordinateConvertor.ToCanvasCoordinate(location);
				locations[peer.Id] = point;
				if (!rect.Contains(point))
					continue;

				var colour = OrbatManager.Instance.GetColour(player.Colour);
				var icon = SituationalAwarenessRenderer.GetSymbolIcon(player.PlatformNameType, player.Colour, renderer.IconScale, true);
				if (icon != null)
				{
					icon.Draw(new CGPoint(point.X - icon.Size.Width / 2, point.Y - icon.Size.Height / 2));
				}
				else
				{
					context.SetFillColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, 1f);
					context.FillEllipseInRect(new CGRect(point.X - 6, point.Y - 6, 12, 12));
				}

				if (renderer.ShowLabels)
				{
					CoreGraphicsHelper.DrawString(context, renderer.Font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), new CGPoint(point.X + 12, point.Y - 12), player.Callsign);
				}
			}

			renderer.DrawDirectFireEvents(peers, locations);
		}
	}
}
