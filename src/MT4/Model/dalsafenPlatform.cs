/*
 * Entity Framework context for the platform database, with sets for dependencies, display info,
 * elements, messages, NVPs, offsets, tags, user icons, managers and conditions. As with the other
 * contexts, OnModelCreating throws UnintentionalCodeFirstException, so the model must come from
 * mapping metadata.
 */
namespace MT4.Model
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public partial class dalsafenPlatform : DbContext
    {
        /// <summary>
        /// PlatformDAL passes a bare name for the normal database and a name= entry for the golden
        /// one.
        /// </summary>
        public dalsafenPlatform(string connectionString)
            : base(connectionString)
        {
        }
        public dalsafenPlatform()
            : base("name=dalsafenPlatform")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Dependency> Dependencies { get; set; }
        public virtual DbSet<DisplayInfo> DisplayInfoes { get; set; }
        public virtual DbSet<Element> Elements { get; set; }
        public virtual DbSet<Message> Messages { get; set; }
        public virtual DbSet<NVP> NVPs { get; set; }
        public virtual DbSet<Offset> Offsets { get; set; }
        public virtual DbSet<Tag> Tags { get; set; }
        public virtual DbSet<UserIcon> UserIcons { get; set; }
        public virtual DbSet<Manager> Managers { get; set; }
        public virtual DbSet<Condition> Conditions { get; set; }
    }
}
