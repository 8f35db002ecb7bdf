using System.Data.Entity;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// The ThunderCloud database. The connection string is named Garvelin2Entities; tables are
    /// named after the sets. The schema is not created by Entity Framework: it ships as
    /// Garvelin2.sql, which the host runs on first start.
    /// </summary>
    public class Garvelin2Entities : DbContext
    {
        static Garvelin2Entities()
        {
            Database.SetInitializer<Garvelin2Entities>(null);
        }

        public Garvelin2Entities()
            : base("name=Garvelin2Entities")
        {
        }

        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<UserSubscription> UserSubscriptions { get; set; }
        public virtual DbSet<Subscription> Subscriptions { get; set; }
        public virtual DbSet<SubscriptionType> SubscriptionTypes { get; set; }
        public virtual DbSet<WebsiteSetting> WebsiteSettings { get; set; }
        public virtual DbSet<Group> Groups { get; set; }
        public virtual DbSet<GroupType> GroupTypes { get; set; }
        public virtual DbSet<GroupUser> GroupUsers { get; set; }
        public virtual DbSet<Supergroup> Supergroups { get; set; }
        public virtual DbSet<SupergroupUser> SupergroupUsers { get; set; }
        public virtual DbSet<SupergroupSuperuser> SupergroupSuperusers { get; set; }
        public virtual DbSet<SupergroupClass> SupergroupClasses { get; set; }
        public virtual DbSet<SupergroupSet> SupergroupSets { get; set; }
        public virtual DbSet<SupergroupSetUser> SupergroupSetUsers { get; set; }
        public virtual DbSet<SharedClass> SharedClasses { get; set; }
        public virtual DbSet<UserLevel> UserLevels { get; set; }
        public virtual DbSet<UserFile> UserFiles { get; set; }
        public virtual DbSet<SharedUserFile> SharedUserFiles { get; set; }
        public virtual DbSet<UserFileCategory> UserFileCategories { get; set; }
    }
}
