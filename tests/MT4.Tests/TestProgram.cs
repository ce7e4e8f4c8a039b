using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MT4.Tests
{
    /// <summary>
    /// The program started as Main starts it (but for its question), in a working folder of its own:
    /// the Export folder copied there, DataDirectory pointed at its databases, the tools set, the IDE window made.
    /// </summary>
    public abstract class ProgramTest
    {
        /// <summary>
        /// A fresh folder for each run, shared by every test class.
        /// </summary>
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "mt4-tests-" + System.Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The IDE window the program opens, as the program's shell
        /// </summary>
        protected static readonly Shell.Main.DalsafenIDE Ide;

        /// <summary>
        /// Runs once for all test classes, so they share one program and one window; hence parallel
        /// runs are disabled.
        /// </summary>
        static ProgramTest()
        {
            // These are set before any step, so the program's folders land under Home.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            // LoadExportFiles copies the Export folder before SetTools points the tool options
            // into that copy.
            Step("LoadExportFiles");
            Step("SetTools");
            Ide = new Shell.Main.DalsafenIDE(Platform);
            ProgramMain.Program.ShellService = Ide.GetShellService();
        }

        protected static void Step(string name)
        {
            // Only private static parameterless methods match; a renamed step makes GetMethod
            // return null.
            typeof(ProgramMain.Program).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>
        /// This name hides the System.Guid type here, so that type is written in full.
        /// </summary>
        protected static string Guid()
        {
            return System.Guid.NewGuid().ToString();
        }

        protected static Interface.PlatformInstance Platform
        {
            get { return Interface.PlatformService.Instance; }
        }

        /// <summary>
        /// A new system, selected in the IDE
        /// </summary>
        protected static UxDto.uxDtoFunction NewSelectedSystem(string name)
        {
            Ide.SystemName.Text = name;
            Ide.NewSystem();
            return Platform.GetSystem(Ide.SelectedSystemGuid);
        }
    }
}
