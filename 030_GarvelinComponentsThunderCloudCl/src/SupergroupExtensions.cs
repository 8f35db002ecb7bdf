/*
 * Finds a supergroup's mission by id, returning the first match or null when none has that id.
 */
using System.Linq;
using System.Runtime.CompilerServices;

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
