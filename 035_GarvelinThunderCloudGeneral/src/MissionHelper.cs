/*
 * Builds read-only Entity Framework queries over SupergroupSets. The IQueryable results run only
 * when enumerated, so the context must still be open then, and because of AsNoTracking the
 * returned entities are not saved by SaveChanges.
 */
using Garvelin.ThunderCloud.DataAccess;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Garvelin.ThunderCloud.General
{
    public static class MissionHelper
    {
        public static IQueryable<SupergroupSet> GetMissionsInSupergroup(Garvelin2Entities ae, int supergroupId, int offset, int limit)
        {
            // Ordering by Id keeps paging stable; offset 20 with limit 10 returns the 21st to 30th
            // non-deleted rows.
            return ae.SupergroupSets.AsNoTracking().Where(m => m.SupergroupId == supergroupId && m.Deleted != true).OrderBy(m => m.Id).Skip(offset).Take(limit);
        }

        public static IQueryable<SupergroupSet> GetAllByName(Garvelin2Entities ae, string missionName)
        {
            // Lower-casing both sides makes the name match case-insensitive.
            return ae.SupergroupSets.AsNoTracking().Where(m => m.Name.ToLower() == missionName.ToLower() && m.Deleted != true);
        }

        public static SupergroupSet GetMissionReadOnly(Garvelin2Entities ae, int missionId)
        {
            return ae.SupergroupSets.AsNoTracking().FirstOrDefault(m => m.Id == missionId && m.Deleted != true);
        }

        public static IQueryable<SupergroupSet> GetMissionsByIds(Garvelin2Entities ae, IEnumerable<int> missionIds)
        {
            // Unlike the other queries, this one does not exclude rows marked Deleted.
            return ae.SupergroupSets.AsNoTracking().Where(m => missionIds.Contains(m.Id));
        }
    }
}
