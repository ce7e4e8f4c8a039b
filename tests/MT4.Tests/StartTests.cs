/*
 * Checks the state that ProgramTest's startup steps leave: a working folder under Home,
 * DataDirectory pointing at a database folder that holds the platform database, and the Compiler
 * and Include Folder options pointing into the copied tools. It then checks the IDE's title,
 * system list and new-system command, and that running LoadExportFiles again leaves a file the
 * user changed untouched.
 */
using System.IO;
using System.Linq;
using ProgramMain;
using Xunit;

namespace MT4.Tests
{
    /// <summary>
    /// The start of the program, through the steps Main takes
    /// </summary>
    public class StartTests : ProgramTest
    {
        [Fact]
        public void StartCopiesExportSetsToolsAndOpensTheIdeWithTheSystems()
        {
            Assert.StartsWith(Home, Folder.Base);
            Assert.Equal(Folder.DatabaseFolder, System.AppDomain.CurrentDomain.GetData("DataDirectory"));
            Assert.True(File.Exists(Path.Combine(Folder.DatabaseFolder, "dalsafenPlatform.db")));
            Assert.Equal(Path.Combine(Folder.Base, "tools", "mql.exe"), Platform.GetOptionValue("Compiler"));
            Assert.Equal(Path.Combine(Folder.Base, "tools", "mql4", "include"), Platform.GetOptionValue("Include Folder"));

            var system = Platform.NewSystem("StartSystem");
            // The system was made through the platform rather than the IDE, so the list must be
            // refreshed before it shows up.
            Ide.RefreshSystems();
            Assert.Equal(Program.ProductNameForWindowFrame, Ide.Text);
            Assert.Contains("StartSystem", Ide.Systems.Items.Cast<string>());

            // NewSystem takes the name from the SystemName box and selects the system it creates.
            Ide.SystemName.Text = "StartSystem2";
            Ide.NewSystem();
            Assert.Equal("StartSystem2", Ide.SelectedSystemName);
            Assert.Equal("StartSystem2", Platform.GetSystem(Ide.SelectedSystemGuid).Name);
        }

        [Fact]
        public void StartKeepsWhatTheUserHasInTheWorkingFolder()
        {
            var include = Path.Combine(Folder.Base, "tools", "mql4", "include", "stdlib.mqh");
            File.WriteAllText(include, "// the user's own");

            // the next start of the program
            System.AppDomain.CurrentDomain.SetData("DataDirectory", null);
            Step("LoadExportFiles");

            // The user's text survives the second LoadExportFiles, so files already present in the
            // working folder are not overwritten by the copy.
            Assert.Equal("// the user's own", File.ReadAllText(include));
        }
    }
}
