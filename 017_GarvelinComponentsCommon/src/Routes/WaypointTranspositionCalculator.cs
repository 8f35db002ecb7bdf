/*
 * Picks longitude offsets, in multiples of 360, for a route's waypoints so the route is drawn
 * where the screen region can show it when either one crosses the 180° meridian. ComputeOffsets
 * shifts the given offsets by a starting factor and builds candidate arrays one turn east and one
 * turn west. It counts visible legs for each candidate through RouteVisibilityCalculator and
 * returns the one that shows the most, preferring the factor nearest zero on a tie.
 */
using Garvelin.Components.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Components.Common.Routes
{
    public static class WaypointTranspositionCalculator
    {
        public static int[] ComputeOffsets(Region screenRegion, Route route, int[] originalOffsets)
        {
            if (!screenRegion.DoesCross180 && !route.DoesCross180)
            {
                // When neither crosses 180°, the input array itself is returned unchanged.
                return originalOffsets;
            }

            var firstOffsetFactor = GetFirstOffsetFactorToCheck(screenRegion, route);

            var transposedOffsets = originalOffsets
                .Select(o => o + firstOffsetFactor * 360)
                .ToArray();

            var offsetFactorsToCheck = GetOffsetFactorsToCheck(firstOffsetFactor, transposedOffsets);
            var potentialCounts = GetVisibleLegsCounts(screenRegion, route, offsetFactorsToCheck);

            if (AreAllTheSame(potentialCounts))
            {
                return transposedOffsets;
            }

            var bestOffsetKey = FindPreferredCountKey(potentialCounts);
            return offsetFactorsToCheck[bestOffsetKey];
        }

        private static int GetFirstOffsetFactorToCheck(Region screenRegion, Route route)
        {
            if (!screenRegion.DoesCross180 || !route.DoesCross180)
            {
                return 0;
            }

            var centreX = screenRegion.GetCentreWithWrapping().X;
            var routeX = route.First.Longitude;
            // A screen centred east of 0 with a route starting west of 0 shifts the route one turn
            // east (factor 1), and the reverse shifts it west; for example, centre 175 and first
            // longitude -178 give factor 1.
            var shouldCheckFirst = centreX > 0 && routeX < 0;
            var shouldCheckSecond = centreX < 0 && routeX > 0;

            return shouldCheckFirst ? 1 : shouldCheckSecond ? -1 : 0;
        }

        private static Dictionary<int, int[]> GetOffsetFactorsToCheck(int firstOffsetFactor, int[] transposedOffsets)
        {
            var offsetFactorsToCheck = new Dictionary<int, int[]> { [firstOffsetFactor] = transposedOffsets };
            var positiveOffsets = transposedOffsets.Select(o => o + 360).ToArray();

            // A candidate is kept only if every shifted offset stays within ±360. From [360, 0],
            // +360 gives 720 and is dropped, while -360 gives [0, -360] and is kept.
            if (positiveOffsets.All(o => Math.Abs(o) <= 360))
            {
                offsetFactorsToCheck[firstOffsetFactor + 1] = positiveOffsets;
            }

            var negativeOffsets = transposedOffsets.Select(o => o - 360).ToArray();

            if (negativeOffsets.All(o => Math.Abs(o) <= 360))
            {
                offsetFactorsToCheck[firstOffsetFactor - 1] = negativeOffsets;
            }

            return offsetFactorsToCheck;
        }

        private static Dictionary<int, int> GetVisibleLegsCounts(Region screenRegion, Route route, Dictionary<int, int[]> offsetFactors)
        {
            return offsetFactors
                .ToDictionary(
                    kvp => kvp.Key,
                    kvp => RouteVisibilityCalculator.GetVisibleLegsCount(screenRegion, route, kvp.Value));
        }

        private static bool AreAllTheSame(Dictionary<int, int> potentialCounts)
        {
            if (potentialCounts.Count == 1)
            {
                return true;
            }

            var values = potentialCounts.Select(kvp => kvp.Value).ToArray();
            return values.All(v => v == values[0]);
        }

        private static int FindPreferredCountKey(Dictionary<int, int> potentialCounts)
        {
            // The higher count wins. Equal counts prefer the smaller absolute factor, and when
            // those are equal too, as with 1 and -1, the later entry y is kept.
            return potentialCounts
                .Aggregate((x, y) => x.Value > y.Value ? x :
                    x.Value < y.Value ? y :
                    Math.Abs(x.Key) < Math.Abs(y.Key) ? x : y)
                .Key;
        }
    }
}
