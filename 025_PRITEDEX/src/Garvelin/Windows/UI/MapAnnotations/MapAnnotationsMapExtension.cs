using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.MapEngine;
using Garvelin.OSX.Graphics;
using Garvelin.RoutePlan;
using Garvelin.ThunderCloud.Client.Whiteboard;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.Windows.UI.MapAnnotations
{
    /// <summary>
    /// The drawings the group shares on the map (the whiteboard's lines and shapes), kept as they
    /// arrive and drawn over the map; deleting one, or all, removes them. The clear commands also
    /// remove the numbered or all points of interest.
    /// </summary>
    public class MapAnnotationsMapExtension : MapExtension
    {
        private readonly List<MapAnnotation> _annotations = new List<MapAnnotation>();
        private WhiteboardClient _whiteboard;

        public override string Identifier
        {
            get
            {
                return "MAP_ANNOTATIONS";
            }
        }

        /// <summary>
        /// A copy of the annotations held.
        /// </summary>
        public IList<MapAnnotation> Annotations
        {
            get
            {
                lock (_annotations)
                {
                    return _annotations.ToList();
                }
            }
        }

        public override void Setup()
        {
            DynamicLayerPainters.Add(new MapAnnotationsDynamicLayerPainter(this));
            _whiteboard = WhiteboardClient.Instance;
            if (_whiteboard != null)
            {
                _whiteboard.Line2Received += Whiteboard_Line2Received;
                _whiteboard.DeleteReceived += Whiteboard_DeleteReceived;
                _whiteboard.DeleteAll += Whiteboard_DeleteAll;
            }
        }

        private void Whiteboard_Line2Received(object sender, EventArgs<LinePacket2> e)
        {
            var line = e.Value;
            var annotation = new MapAnnotation(line.PacketId, MapAnnotationBrush.Standard, line.ZoomScale, line.ColourRgba, line.FillColourRgba,
                line.TopLatitude, line.BottomLatitude, line.LeftLongitude, line.RightLongitude, line.LineThickness,
                line.ArrowAtStart, line.ArrowAtEnd, line.IsDashed, (FillHatchStyle)line.HatchStyle) { ThunderCloudUserId = line.UserId };
            foreach (var point in line.Points)
            {
                annotation.AddPoint(new Location(point.Latitude, point.Longitude, 0));
            }

            lock (_annotations)
            {
                _annotations.RemoveAll(a => a.PacketId == annotation.PacketId);
                _annotations.Add(annotation);
            }
            InvokeOnMainThread(MapSceneManager.RefreshDynamicLayer);
        }

        private void Whiteboard_DeleteReceived(object sender, EventArgs<DeletePacket> e)
        {
            lock (_annotations)
            {
                _annotations.RemoveAll(a => a.PacketId == e.Value.PacketToDeleteId);
            }
            InvokeOnMainThread(MapSceneManager.RefreshDynamicLayer);
        }

        private void Whiteboard_DeleteAll(object sender, EventArgs e)
        {
            lock (_annotations)
            {
                _annotations.Clear();
            }
            InvokeOnMainThread(MapSceneManager.RefreshDynamicLayer);
        }

        /// <summary>
        /// Adds a drawing of this user's and shares it with the group.
        /// </summary>
        public void AddAnnotation(MapAnnotation annotation)
        {
            lock (_annotations)
            {
                _annotations.Add(annotation);
            }

            var points = annotation.Points.SelectMany(p => new[] { (float)p.Latitude, (float)p.Longitude }).ToArray();
            _whiteboard?.SendAnnotation(annotation.PacketId, (byte)MapAnnotationBrush.Standard, annotation.ColourRGBA, annotation.FillColourRGBA, annotation.ZoomScale, points,
                annotation.TopLatitude, annotation.BottomLatitude, annotation.LeftLongitude, annotation.RightLongitude, annotation.LineThickness,
                annotation.ArrowAtStart, annotation.ArrowAtEnd, annotation.IsDashed, (byte)annotation.HatchStyle);
            MapSceneManager?.RefreshDynamicLayer();
        }

        /// <summary>
        /// Deletes every shared drawing, for the whole group.
        /// </summary>
        public void ClearMapAnnotations()
        {
            _whiteboard?.DeleteAllAnnotations();
            lock (_annotations)
            {
                _annotations.Clear();
            }
            MapSceneManager?.RefreshDynamicLayer();
        }

        public void ClearNumberedPois()
        {
            PointOfInterestManager.Instance?.DeleteAllNumberedPointsOfInterest();
        }

        public void ClearAllPois()
        {
            PointOfInterestManager.Instance?.DeleteAll();
        }
    }
}
