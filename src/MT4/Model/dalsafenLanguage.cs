/*
 * Entity Framework context for the language database, exposing Translations; OnModelCreating
 * throws UnintentionalCodeFirstException, so the model must come from mapping metadata.
 */
namespace MT4.Model
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public partial class dalsafenLanguage : DbContext
    {
        /// <summary>
        /// LanguageDAL passes a bare name here.
        /// </summary>
        public dalsafenLanguage(string connectionString)
            : base(connectionString)
        {
        }
        public dalsafenLanguage()
            : base("name=dalsafenLanguage")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Translation> Translations { get; set; }
    }
}
