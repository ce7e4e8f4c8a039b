/*
 * Entity Framework context for the configuration database, with one DbSet per configuration table.
 * The model must come from mapping metadata named in the connection string: OnModelCreating throws
 * UnintentionalCodeFirstException, so under Code First the context fails instead of inferring a
 * model from these classes.
 */
namespace MT4.Model
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public partial class dalsafenConfiguration : DbContext
    {
        /// <summary>
        /// Takes a connection string or a name= entry; ConfigDAL passes either the normal or the
        /// golden name= entry.
        /// </summary>
        public dalsafenConfiguration(string connectionString)
            : base(connectionString)
        {
        }
        /// <summary>
        /// The default constructor uses the named connection string entry dalsafenConfiguration.
        /// </summary>
        public dalsafenConfiguration()
            : base("name=dalsafenConfiguration")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Command> Commands { get; set; }
        public virtual DbSet<Context> Contexts { get; set; }
        public virtual DbSet<DrawingPadNode> DrawingPadNodes { get; set; }
        public virtual DbSet<Panel> Panels { get; set; }
        public virtual DbSet<ToolBox> ToolBoxes { get; set; }
        public virtual DbSet<TreeView> TreeViews { get; set; }
        public virtual DbSet<WelcomeIcon> WelcomeIcons { get; set; }
        public virtual DbSet<DrawingPadNodeRow> DrawingPadNodeRows { get; set; }
        public virtual DbSet<Enumeration> Enumerations { get; set; }
        public virtual DbSet<IdfTable> IdfTables { get; set; }
        public virtual DbSet<ReservedWord> ReservedWords { get; set; }
        public virtual DbSet<UserOption> UserOptions { get; set; }
        public virtual DbSet<Language> Languages { get; set; }
        public virtual DbSet<HowTo> HowToes { get; set; }
    }
}
