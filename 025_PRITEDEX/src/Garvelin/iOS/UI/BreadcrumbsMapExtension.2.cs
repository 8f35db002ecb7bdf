using System;

using Garvelin.MapEngine;
using Garvelin.Core;
using Garvelin.Threading;

namespace Garvelin.iOS.UI
{
	public class BreadcrumbsMapExtension : MapExtension
	{
		public override void Setup ()
		{
			var breadcrumbLayer = new BreadcrumbDynamicLayerPainter (false);
			DynamicLayerPainters.Add (breadcrumbLayer);

			// static versions which only show the latest version of the point, drawn from
			// BreadcrumbTrail.StaticLocations after the vector scene
			var breadcrumbLayer2 = new BreadcrumbDynamicLayerPainter (true);
			// This painter runs after the vector scene, so static crumbs are drawn over it.
			PostVectorScenePainters.Add (breadcrumbLayer2);

			// because the crumbs may not be drawn until after they are sync'd, we must
			// redraw the map when the sync event completes
            BreadcrumbManager.Instance.BreadcrumbsSynchronised += (sender, e) => {
                // The sync event may arrive off the UI thread, so the redraw is sent to UI
                // priority.
                PlatformDispatch.DispatchAsync(PlatformDispatchPriority.UIPriority, () => {
                    Console.WriteLine("Received BreadcrumbsSynchronised");
                    MapSceneManager.RedrawVectorImage();
                });
            };

			// trigger explicit sync to make sure the updated static breadcrumbs are available
			BreadcrumbManager.Instance.Synchronise ();
		}

		/// <summary>
		/// Fixed key naming this map extension; changing it changes how the extension is
		/// identified.
		/// </summary>
		public override string Identifier {
			get {
				return "BREADCRUMBS";
			}
		}
	}
}
