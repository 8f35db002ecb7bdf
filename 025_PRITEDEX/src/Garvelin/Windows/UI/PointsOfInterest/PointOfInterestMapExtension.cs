using Garvelin.MapEngine;
using Garvelin.RoutePlan;

namespace Garvelin.Windows.UI.PointsOfInterest
{
    /// <summary>
    /// The user's points of interest on the map, kept by the point of interest store; moving
    /// points are redrawn as they move.
    /// </summary>
    public class PointOfInterestMapExtension : MapExtension
    {
        public PointOfInterestManager PointOfInterestManager { get; private set; }

        public PointOfInterestMapExtension()
        {
            PointOfInterestManager = PointOfInterestManager.Instance;
        }

        public override string Identifier
        {
            get
            {
                return "POINTS_OF_INTEREST";
            }
        }

        public override void Setup()
        {
            DynamicLayerPainters.Add(new PointOfInterestDynamicLayerPainter(PointOfInterestManager));
            PointOfInterestManager.MovingPointsOfInterestUpdated += (sender, e) => InvokeOnMainThread(MapSceneManager.RefreshDynamicLayer);
        }
    }
}
