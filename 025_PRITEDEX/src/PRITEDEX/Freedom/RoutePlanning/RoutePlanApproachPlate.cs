using System;

namespace PRITEDEX.Freedom.RoutePlanning
{
    /// <summary>
    /// An approach plate chosen for a route plan, as it is saved: the plate archive and the plate's
    /// id in it.
    /// </summary>
    [Serializable]
    public class RoutePlanApproachPlate
    {
        public string ApproachPlateFilePath { get; set; }

        public int Id { get; set; }
    }
}
