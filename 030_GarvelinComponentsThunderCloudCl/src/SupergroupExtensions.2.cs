/*
 * Finds a supergroup's mission by id and returns the first match, or the type's default when none
 * matches.
 */
using System.Linq;

namespace Garvelin.Components.ThunderCloud.Client
{
    public static class SupergroupExtensions
    {
        public static SupergroupMission GetMission(this Supergroup supergroup, int missionId)
        {
            return supergroup.Missions.Where(m => m.Id == missionId).FirstOrDefault();
        }
    }
}
