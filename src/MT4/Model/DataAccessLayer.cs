/*
 * Three data-access classes bind BaseDAL to the configuration, language and platform contexts.
 * Each picks a normal or a golden connection when it is constructed, based on
 * ProgramMain.Program.UseGoldenDatabase.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Windows.Forms;

namespace MT4.Model
{
    public class ConfigDAL<DataType> : BaseDAL<dalsafenConfiguration, DataType>
        where DataType : class, new()
    {
        public ConfigDAL()
        {
            // The golden flag is read at each construction, so changing it affects only DALs
            // created afterwards.
            if (!ProgramMain.Program.UseGoldenDatabase)
                _context = new dalsafenConfiguration("name=dalsafenConfiguration");
            else
                _context = new dalsafenConfiguration("name=dalsafenConfigurationGolden");
        }
    }
    
    public class LanguageDAL<DataType> : BaseDAL<dalsafenLanguage, DataType>
        where DataType : class, new()
    {
        public LanguageDAL()
        {
            // Entity Framework looks up a bare name first among the connection strings in the
            // configuration file; the name= form requires that entry to exist.
            if (!ProgramMain.Program.UseGoldenDatabase)
                _context = new dalsafenLanguage("dalsafenLanguage");
            else
                _context = new dalsafenLanguage("dalsafenLanguageGolden");
        }
    }
    
    
    public class PlatformDAL<DataType> : BaseDAL<dalsafenPlatform, DataType>
        where DataType : class, new()
    {
        public PlatformDAL()
        {
            if (!ProgramMain.Program.UseGoldenDatabase)
                _context = new dalsafenPlatform("dalsafenPlatform");
            else
                _context = new dalsafenPlatform("name=dalsafenPlatformGolden");
        }
    }
}
