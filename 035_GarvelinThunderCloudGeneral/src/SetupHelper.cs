/*
 * Entity Framework helpers that work on a Garvelin2Entities context passed in by the caller. They
 * create supergroup sets with three groups of type ids 2, 3 and 4, move users into and out of sets
 * and groups, retire classes to the "Default" class and look up supergroups for sets and users. A
 * small factory at the end builds HtmlTable controls for Web Forms pages. Some methods call
 * SaveChanges themselves. Others leave pending changes on the context for the caller to save: the
 * AddUserToSet overload taking a set, and RemoveUserFromGroups when saveTransaction is false.
 */
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI.HtmlControls;
using System.Web.UI;

namespace Garvelin.ThunderCloud.General
{
    public class SupergroupHelper
    {
        /// <summary>
        /// Saves three times because each later step needs a key from the earlier save. For
        /// example, setName "North" whose set gets Id 42 ends with groups "North-42-Loc",
        /// "North-42-Dwg" and "North-42-Ann".
        /// </summary>
        public static SupergroupSet AddSupergroupSet(Garvelin2Entities ae, int supergroupId, string setName, string classname, Action<string> log = null)
        {
            // Add the three required groups
            var locationGroup = new Group();
            locationGroup.Name = setName + "-Loc";
            locationGroup.TypeId = 2;
            locationGroup.Uid = Guid.NewGuid();
            ae.Groups.Add(locationGroup);

            var drawingGroup = new Group();
            drawingGroup.Name = setName + "-Dwg";
            drawingGroup.TypeId = 3;
            drawingGroup.Uid = Guid.NewGuid();
            ae.Groups.Add(drawingGroup);

            var annotationGroup = new Group();
            annotationGroup.Name = setName + "-Ann";
            annotationGroup.TypeId = 4;
            annotationGroup.Uid = Guid.NewGuid();
            ae.Groups.Add(annotationGroup);

            // The set below reads the three groups' Id values, so the groups are saved before the
            // set is built.
            ae.SaveChanges();

            // Add the Set
            var set = new SupergroupSet()
            {
                SupergroupId = supergroupId,
                Name = setName,
                CreatedDate = DateTimeOffset.UtcNow,
                AnnotationGroupId = annotationGroup.Id,
                DrawingGroupId = drawingGroup.Id,
                LocationGroupId = locationGroup.Id,
                Uid = Guid.NewGuid()
            };

            // Find the requested class, falling back to the Default class
            SupergroupClass cls = null;

            // A null or empty classname skips this lookup and goes straight to the Default class,
            // without logging.
            if (!string.IsNullOrEmpty(classname))
                cls = ae.SupergroupClasses.Where(sc => sc.SupergroupId == supergroupId && sc.ClassName == classname).FirstOrDefault();

            if (cls == null)
            {
                // The log line is written only when a class was actually requested by name and a
                // logger was supplied.
                if (!string.IsNullOrEmpty(classname) && log != null)
                    log("AddSupergroupSet: Requested class [" + classname + "] not found, setting to [Default]");

                cls = ae.SupergroupClasses.Where(sc => sc.SupergroupId == supergroupId && sc.ClassName == "Default").FirstOrDefault();
            }

            // If neither the requested class nor a Default class exists, DefaultClassId is left
            // unset; this method does not create a Default class the way GetDefaultClass does.
            if (cls != null)
                set.DefaultClassId = cls.Id;

            ae.SupergroupSets.Add(set);

            // The groups' final names below use set.Id, which is read only after this save.
            ae.SaveChanges();

            // Update the groups with the set id
            locationGroup.Name = string.Format("{0}-{1}-Loc", setName, set.Id);
            drawingGroup.Name = string.Format("{0}-{1}-Dwg", setName, set.Id);
            annotationGroup.Name = string.Format("{0}-{1}-Ann", setName, set.Id);

            ae.SaveChanges();

            return set;
        }

        /// <summary>
        /// Deletes every SupergroupUsers row for the user, then the first matching superuser row.
        /// It returns the supergroups the user had belonged to and, unless returnUser is false, the
        /// user entity.
        /// </summary>
        public static (List<Supergroup> efSupergroups, User efUser) RemoveUserFromSupergroup(Garvelin2Entities ae, int userId, Action onRemovingSuperuser = null, bool returnUser = true)
        {
            // Remove supergroup users
            var supergroupUsers = ae.SupergroupUsers.Where(su => su.UserId == userId).ToList();

            // Saving is skipped when the user had no supergroup memberships.
            if (supergroupUsers.Count() > 0)
            {
                foreach (var sgu in supergroupUsers)
                {
                    ae.SupergroupUsers.Remove(sgu);
                }
                ae.SaveChanges();
            }

            // Remove any supergroup super user (if they were one)
            var supergroupSuperuser = ae.SupergroupSuperusers.Where(ss => ss.UserId == userId).FirstOrDefault();

            if (supergroupSuperuser != null)
            {
                // The callback runs only when a superuser row exists, and before that row is
                // removed and saved.
                if (onRemovingSuperuser != null)
                    onRemovingSuperuser();

                ae.SupergroupSuperusers.Remove(supergroupSuperuser);
                ae.SaveChanges();
            }

            // Get the supergroup ids for all the removed supergroup users in case you need to update storage
            var supergroupIds = supergroupUsers.Select(sg => sg.SupergroupId);

            var efSupergroups = ae.Supergroups.Where(sg => supergroupIds.Contains(sg.Id)).ToList();

            if (returnUser)
            {
                // Get the user so the calling code can do something with it
                var efUser = ae.Users.FirstOrDefault(u => u.Id == userId);

                return (efSupergroups, efUser);
            }
            else
                return (efSupergroups, null);
        }

        /// <summary>
        /// Removes the user's group memberships and set memberships. With saveTransaction false the
        /// deletions stay pending so a caller can batch several users into one save.
        /// </summary>
        public static void RemoveUserFromGroups(Garvelin2Entities ae, int userId, bool saveTransaction = true)
        {
            // Get any existing group associations for the user and delete them
            foreach (var gu in ae.GroupUsers.Where(gu => gu.UserId == userId))
            {
                ae.GroupUsers.Remove(gu);
            }

            foreach (var ssu in ae.SupergroupSetUsers.Where(ssu => ssu.UserId == userId))
            {
                ae.SupergroupSetUsers.Remove(ssu);
            }

            if (saveTransaction)
                ae.SaveChanges();
        }

        public static void RemoveUsersFromGroups(Garvelin2Entities ae, IEnumerable<int> userIds)
        {
            foreach (var userId in userIds)
            {
                // Passing false defers saving so all users are committed by the single SaveChanges
                // below.
                RemoveUserFromGroups(ae, userId, false);
            }

            ae.SaveChanges();
        }

        /// <summary>
        /// An unknown setId yields a null set, which the overload ignores. The save then only
        /// commits whatever else is pending on the context.
        /// </summary>
        public static void AddUserToSet(Garvelin2Entities ae, int setId, int userId)
        {
            var set = ae.SupergroupSets.Where(ss => ss.Id == setId).FirstOrDefault();

            AddUserToSet(ae, set, userId);

            ae.SaveChanges();
        }

        public static void AddUsersToSet(Garvelin2Entities ae, int setId, IEnumerable<int> userIds)
        {
            var set = ae.SupergroupSets.Where(ss => ss.Id == setId).FirstOrDefault();

            foreach (var userId in userIds)
            {
                AddUserToSet(ae, set, userId);
            }

            ae.SaveChanges();
        }

        /// <summary>
        /// Does not save. It keeps one GroupUser per group type (2 location, 3 drawing, 4
        /// annotation, the ids AddSupergroupSet gives its groups) and one SupergroupSetUser per
        /// user. An existing row is repointed to this set's group, so the user moves between sets
        /// rather than joining a second one.
        /// </summary>
        public static void AddUserToSet(Garvelin2Entities ae, SupergroupSet set, int userId)
        {
            if (set != null)
            {
                // Set location group user
                var locationGroupUser = ae.GroupUsers.Where(gu => gu.UserId == userId && gu.Group.GroupType.Id == 2).FirstOrDefault();

                // A new row is added only when the user has no group of this type yet; its GroupId
                // is filled in just below, like an existing row's.
                if (locationGroupUser == null)
                {
                    locationGroupUser = new GroupUser();
                    ae.GroupUsers.Add(locationGroupUser);
                    locationGroupUser.UserId = userId;
                }

                locationGroupUser.GroupId = set.LocationGroupId;

                // Set drawing group user
                var drawingGroupUser = ae.GroupUsers.Where(gu => gu.UserId == userId && gu.Group.GroupType.Id == 3).FirstOrDefault();

                if (drawingGroupUser == null)
                {
                    drawingGroupUser = new GroupUser();
                    ae.GroupUsers.Add(drawingGroupUser);
                    drawingGroupUser.UserId = userId;
                }

                drawingGroupUser.GroupId = set.DrawingGroupId;

                // Set annotation group user
                var annotationGroupUser = ae.GroupUsers.Where(gu => gu.UserId == userId && gu.Group.GroupType.Id == 4).FirstOrDefault();

                if (annotationGroupUser == null)
                {
                    annotationGroupUser = new GroupUser();
                    ae.GroupUsers.Add(annotationGroupUser);
                    annotationGroupUser.UserId = userId;
                }

                annotationGroupUser.GroupId = set.AnnotationGroupId;

                // Set supergroupSetUser
                var supergroupSetUser = ae.SupergroupSetUsers.Where(ssu => ssu.UserId == userId).FirstOrDefault();

                if (supergroupSetUser == null)
                {
                    supergroupSetUser = new SupergroupSetUser();
                    supergroupSetUser.UserId = userId;
                    ae.SupergroupSetUsers.Add(supergroupSetUser);
                }

                supergroupSetUser.SetId = set.Id;
            }
        }

        /// <summary>
        /// Users and sets that point at the removed class are repointed to the same supergroup's
        /// "Default" class, then the class is deleted, all in one save. If no Default class exists,
        /// defaultClassId is 0, the int default from FirstOrDefault.
        /// </summary>
        public static void RemoveClass(Garvelin2Entities ae, SupergroupClass cls)
        {
            // Associate any effected users and sets with the Default class
            var users = ae.SupergroupUsers.Where(su => su.SupergroupId == cls.SupergroupId && su.ClassId == cls.Id);
            var defaultClassId = ae.SupergroupClasses.Where(sc => sc.SupergroupId == cls.SupergroupId && sc.ClassName == "Default").Select(sc => sc.Id).FirstOrDefault();

            foreach (var user in users)
            {
                user.ClassId = defaultClassId;
            }

            var sets = ae.SupergroupSets.Where(ss => ss.SupergroupId == cls.SupergroupId && ss.DefaultClassId == cls.Id);

            foreach (var set in sets)
            {
                set.DefaultClassId = defaultClassId;
            }

            // Delete the class
            ae.SupergroupClasses.Remove(cls);

            ae.SaveChanges();
        }

        /// <summary>
        /// Returns the supergroup's "Default" class, creating and saving one if none exists.
        /// Because it saves at once, a second call finds the saved row instead of adding another.
        /// </summary>
        public static DataAccess.SupergroupClass GetDefaultClass(Garvelin2Entities ae, int supergroupId)
        {
            DataAccess.SupergroupClass cls = ae.SupergroupClasses.Where(sc => sc.SupergroupId == supergroupId && sc.ClassName == "Default").FirstOrDefault();

            if (cls == null)
            {
                cls = new DataAccess.SupergroupClass();
                cls.SupergroupId = supergroupId;
                cls.ClassName = "Default";
                cls.Uid = Guid.NewGuid();

                ae.SupergroupClasses.Add(cls);

                ae.SaveChanges();
            }

            return cls;
        }

        /// <summary>
        /// Returns -1 when no set has this id.
        /// </summary>
        public static int GetSupergroupForSet(Garvelin2Entities ae, int setId)
        {
            int retVal = -1;

            var set = ae.SupergroupSets.Where(s => s.Id == setId).FirstOrDefault();

            if (set != null)
                retVal = set.SupergroupId;

            return retVal;
        }

        /// <summary>
        /// Returns -1 when the user has no membership; if there are several rows, the first one
        /// returned wins.
        /// </summary>
        public static int GetSupergroupForUser(Garvelin2Entities ae, int userId)
        {
            int retVal = -1;

            var supergroupUser = ae.SupergroupUsers.Where(s => s.UserId == userId).FirstOrDefault();

            if (supergroupUser != null)
                retVal = supergroupUser.SupergroupId;

            return retVal;
        }

        /// <summary>
        /// Both queries use AsNoTracking, so the returned supergroup is not tracked and edits to it
        /// are not saved by this context's SaveChanges. A user with no membership gives null.
        /// </summary>
        public static Supergroup GetSupergroupForUser(Garvelin2Entities ae, User user)
        {
            var supergroupUser = ae.SupergroupUsers.AsNoTracking().FirstOrDefault(sgu => sgu.UserId == user.Id);

            if (supergroupUser != null)
                return ae.Supergroups.AsNoTracking().FirstOrDefault(sg => sg.Id == supergroupUser.SupergroupId);
            else
                return null;
        }

        /// <summary>
        /// For each SharedClass whose ToSupergroupId is this supergroup, collects the UserId of
        /// users in the shared class's Supergroup whose ClassId equals FromSupergroupClassId. No
        /// Distinct is applied, so a user matched by two shared classes appears twice.
        /// </summary>
        public static List<int> GetUsersFromSupergroupsSharedClasses(Garvelin2Entities ae, int supergroupId)
        {
            return ae.SharedClasses.Where(sharedClass => sharedClass.ToSupergroupId == supergroupId)
                           .SelectMany(sharedClass =>
                                sharedClass.Supergroup.SupergroupUsers.Where(su => su.ClassId == sharedClass.FromSupergroupClassId)
                           ).Select(su => su.UserId).ToList();
        }
    }

    public static class SupergroupSetUserHelper
    {
        /// <summary>
        /// Returns an untracked, deferred query. It runs only when enumerated, with userIds turned
        /// into a Contains filter on UserId.
        /// </summary>
        public static IQueryable<SupergroupSetUser> GetSupergroupSetUsersForUserIds(Garvelin2Entities ae, IEnumerable<int> userIds)
        {
            return ae.SupergroupSetUsers.AsNoTracking().Where(ssu => userIds.Contains(ssu.UserId));
        }
    }

    /// <summary>
    /// Each method creates a control, attaches it to the given parent when one is passed, and
    /// returns it, so calls can be nested, e.g. Cell(Row(Table(page, "100%")), "50%", "Name").
    /// </summary>
    public static class TableFactory
    {
        public static HtmlTable Table(Control parent, string width = null)
        {
            var value = new HtmlTable();

            // A null parent leaves the table detached for the caller to place.
            if(parent != null)
                parent.Controls.Add(value);

            if(!string.IsNullOrEmpty(width))
                value.Width = width;

            return value;
        }

        public static HtmlTableRow Row(HtmlTable tableParent)
        {
            var value = new HtmlTableRow();
            if (tableParent != null)
                tableParent.Rows.Add(value);
            return value;
        }

        public static HtmlTableCell Cell(HtmlTableRow rowParent, string width = null, string innerText = null)
        {
            var value = new HtmlTableCell();
            InitialiseCell(value, rowParent, width, innerText);
            
            return value;
        }

        public static HtmlTableCell HeaderCell(HtmlTableRow rowParent, string width = null, string innerText = null)
        {
            // The "th" tag name makes this a header cell; otherwise it is set up exactly like
            // Cell.
            var value = new HtmlTableCell("th");
            InitialiseCell(value, rowParent, width, innerText);

            return value;
        }

        /// <summary>
        /// Null or empty width and text leave the cell's defaults untouched. InnerText is
        /// HTML-encoded by the control, so text is shown literally rather than as markup.
        /// </summary>
        private static void InitialiseCell(HtmlTableCell cell, HtmlTableRow rowParent, string width, string innerText)
        {
            if (rowParent != null)
                rowParent.Cells.Add(cell);

            if (!string.IsNullOrEmpty(width))
                cell.Width = width;

            if (!string.IsNullOrEmpty(innerText))
                cell.InnerText = innerText;
        }
    }
}
