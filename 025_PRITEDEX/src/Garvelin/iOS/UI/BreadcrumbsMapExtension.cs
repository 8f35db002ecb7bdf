/*
 * Wires breadcrumbs into the map: a live painter goes into the dynamic layer and a static painter
 * into the post-vector scene. Each BreadcrumbsSynchronised event queues a background redraw of the
 * vector image. The handler is attached before Synchronise is called, so a completion raised by
 * that call is not missed.
 */
using System;
using Garvelin.Core;
using Garvelin.MapEngine;
using Garvelin.Threading;

namespace Garvelin.iOS.UI
{
	public class BreadcrumbsMapExtension : MapExtension
	{
		public override void Setup()
		{
			var liveBreadcrumbPainter = new BreadcrumbDynamicLayerPainter(false);
			DynamicLayerPainters.Add(liveBreadcrumbPainter);

			var staticBreadcrumbPainter = new BreadcrumbDynamicLayerPainter(true);
			PostVectorScenePainters.Add(staticBreadcrumbPainter);

			BreadcrumbManager.Instance.BreadcrumbsSynchronised += (sender, e) =>
			{
				PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Background, () =>
				{
					Console.WriteLine("Received BreadcrumbsSynchronised");
					MapSceneManager.RedrawVectorImage();
				});
			};

			BreadcrumbManager.Instance.Synchronise();
		}

		public override string Identifier => "BREADCRUMBS";
	}
}
