/*
 * Adds an AwesSituationalAwarenessPainter and a peer painter to the post-vector-scene painters;
 * the peer painter is fed by the shared peer tracker, which the constructor sets up with the
 * current user id. Orbat player updates and situational data updates both redraw the vector image,
 * marshalled onto the main thread.
 */
using UIKit;
using Garvelin.MapEngine;
using Garvelin.Core;

namespace Garvelin.iOS.UI
{
	public class TorvavanMapExtension : MapExtension
	{
		private TorvavanPeerTracker _torvavanPeerTracker;

		public TorvavanPeerTracker TorvavanPeerTracker => _torvavanPeerTracker;
		public override void Setup()
		{
			AwesSituationalAwarenessPainter torvavanSpotRepPainter = new AwesSituationalAwarenessPainter();

			PostVectorScenePainters.Add(torvavanSpotRepPainter);

			iOS.MapEngine.TorvavanPeerDynamicLayerPainter torvavanPeerDynamicLayerPainter = new iOS.MapEngine.TorvavanPeerDynamicLayerPainter(_torvavanPeerTracker);
			PostVectorScenePainters.Add(torvavanPeerDynamicLayerPainter);

		}

		public override string Identifier => "TORVAVAN";

		public TorvavanMapExtension()
		{
			_torvavanPeerTracker = TorvavanPeerTracker.Instance;
			_torvavanPeerTracker.Setup(SettingsManager.ThunderCloudUserId);
			// Empty handler, so peer location updates trigger no redraw from here.
			_torvavanPeerTracker.LocationsUpdated += (sender, e) =>
			{
			};

			OrbatManager.Instance.OrbatPlayerUpdate += (sender, e) =>
			{
				InvokeOnMainThread(new System.Action(() =>
				{
					MapSceneManager.RedrawVectorImage();
				}));
			};

			OrbatManager.Instance.SituationalData.SituationalDataUpdated += (sender, e) => //Update TORVAVAN UI overlays!!
			{
				InvokeOnMainThread(new System.Action(() =>
				{
					//Update flags, lines and TORVAVAN stuff
					System.Console.WriteLine("Received SituationalDataUpdated");
					MapSceneManager.RedrawVectorImage();
				}));
			};
		}


	}

}
