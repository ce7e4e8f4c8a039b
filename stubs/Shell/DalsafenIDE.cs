// Stand-in for the DALSAFEN IDE shell (a host program that cannot be had here): a plain main window
// that is the IShellService of the platform module it is started with. It lists the systems, makes
// new ones, builds the selected one and shows what is logged. It has no drawing pads.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using PlatformInterface;
using ShellInterface;
using UxDto;

namespace Shell.Main
{
    public class DalsafenIDE : Form, IShellService
    {
        #region Fields

        private readonly IPlatformService _platform;
        private List<uxDtoFunction> _systems = new List<uxDtoFunction>();
        private readonly ResourceManager _resources = new PlaceholderResources();

        public readonly ListBox Systems = new ListBox { Dock = DockStyle.Left, Width = 240 };
        public readonly TextBox SystemName = new TextBox { Width = 160 };
        public readonly Button NewSystemButton = new Button { Text = "New System", AutoSize = true };
        public readonly Button BuildButton = new Button { Text = "Build", AutoSize = true };
        public readonly TextBox Output = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };

        #endregion

        #region Constructors

        public DalsafenIDE(IPlatformService platformService)
        {
            _platform = platformService;
            Globals.Active.PlatformService = platformService;
            Globals.Active.ShellService = this;

            Text = _platform.GetProductNameForWindowFrame();
            Size = new Size(900, 600);
            var commands = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            commands.Controls.AddRange(new Control[] { SystemName, NewSystemButton, BuildButton });
            Controls.Add(Output);
            Controls.Add(Systems);
            Controls.Add(commands);

            NewSystemButton.Click += (s, e) => NewSystem();
            BuildButton.Click += (s, e) => Build();
            RefreshSystems();
        }

        #endregion

        #region Commands

        public IShellService GetShellService()
        {
            return this;
        }

        /// <summary>
        /// Lists the latest systems, newest first.
        /// </summary>
        public void RefreshSystems()
        {
            _systems = _platform.GetLatestSystem(100);
            Systems.Items.Clear();
            foreach (var system in _systems) Systems.Items.Add(system.Name);
        }

        public void NewSystem()
        {
            var system = _platform.NewSystem(SystemName.Text.Trim());
            RefreshSystems();
            Systems.SelectedIndex = _systems.FindIndex(s => s.ElementGuid == system.ElementGuid);
        }

        public int Build()
        {
            if (Selected == null)
            {
                Log("Select a system to build");
                return -1;
            }
            string mqlFileName = "";
            int errors = _platform.StartBuild(this, ref mqlFileName);
            Log("Build of " + SelectedSystemName + ": " + errors + " error(s) " + mqlFileName);
            return errors;
        }

        #endregion

        #region IShellService

        private uxDtoFunction Selected
        {
            get { return Systems.SelectedIndex < 0 ? null : _systems[Systems.SelectedIndex]; }
        }

        public string SelectedSystemGuid
        {
            get { return Selected == null ? "" : Selected.ElementGuid; }
        }

        public string SelectedSystemName
        {
            get { return Selected == null ? "" : Selected.Name; }
        }

        public string Culture
        {
            get { return "en"; }
        }

        public int BuildNumber
        {
            get
            {
                var entry = _platform.GetEntryFunction();
                return entry == null ? 0 : entry.BuildNumber;
            }
        }

        public ResourceManager ResourceManager
        {
            get { return _resources; }
        }

        public void Log(string message)
        {
            if (Output.IsHandleCreated && Output.InvokeRequired) Output.BeginInvoke(new Action<string>(Log), message);
            else Output.AppendText(message + Environment.NewLine);
        }

        public void Log(Exception ex)
        {
            Log(ex.ToString());
        }

        public void Log(string name, string text)
        {
            File.AppendAllText(_platform.GetLogFile(name), text + Environment.NewLine);
        }

        /// <summary>
        /// The stand-in has no drawing pads open, so there is nothing to save.
        /// </summary>
        public void SaveAllDrawings()
        {
        }

        #endregion

        /// <summary>
        /// The shell's images: "refresh" is a blank placeholder for the missing art.
        /// </summary>
        private class PlaceholderResources : ResourceManager
        {
            public override object GetObject(string name)
            {
                return name == "refresh" ? new Bitmap(32, 32) : null;
            }
        }
    }
}
