/*
 * Starts the desktop application. It allows one running instance through a named mutex plus a
 * locked temp file, then sets the Nevron license and wires a UI-thread exception handler. Next it
 * asks whether to use the production database, copies export files into the working folder and
 * points DataDirectory at its database folder, then fills tool options that are empty or stale.
 * Finally it builds the shell form and runs the message loop. Once the shell exists, its service
 * backs the Culture, selected-system and Log members, which return defaults before that. The
 * Mapper property builds one AutoMapper configuration on first use and converts between the model,
 * business-layer dto and UI dto types.
 */
using Nevron;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using PlatformInterface;
using PlatformEnum;
using System.IO;
using AutoMapper;
using UxDto;
using BLL;
using ShellInterface;
using System.Threading;

namespace ProgramMain
{
    /// <summary>
    /// Holds process-wide state as static members. ShellService stays null until Main has built the
    /// shell, so every member that reads it checks for null first.
    /// </summary>
    static class Program
    {
        static public string ProductNameForWindowFrame = "AI EA Builder for MT4 (AI Powered Code Generation)";
        static public string ProductAndFolderName = "Visual Trader Studio EA Builder for MT4";
        static public string Platform = "MT4";
        /// <summary>
        /// The same value names both the system mutex and the temp lock file, so both
        /// single-instance checks stay keyed to one identity.
        /// </summary>
        static string mt4guid = "49bc9a99-3f9a-40e2-8c76-6bb85643f2c6-0002";
        static string guid = mt4guid;
        static public IShellService ShellService = null;
        static public bool UseGoldenDatabase = false;
        /// <summary>
        /// Created during type initialization and not owned at first; Main acquires it with
        /// WaitOne, so a second process sees it as taken.
        /// </summary>
        static Mutex mutex = new Mutex(false, guid);
        /// <summary>
        /// Kept in a static field so the stream, and the byte-range lock held on it, stays open for
        /// the life of the process rather than being closed when collected.
        /// </summary>
        static FileStream instanceLock;
        /// <summary>
        /// Text trace of the export copy step: each entry ends with a newline, and only
        /// LoadExportFiles appends to it here.
        /// </summary>
        static string m_log = "";
        /// <summary>
        /// Records the data directory value as read before LoadExportFiles overwrites the AppDomain
        /// DataDirectory entry.
        /// </summary>
        static string m_datadirSave = "";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // WaitOne waits at most 5 ms. Because of the short-circuit, LockInstance only runs
            // when the mutex was acquired, and failing either check shows the message and ends
            // Main without starting anything.
            if (mutex.WaitOne(5, false) == false || !LockInstance())
            {
                MessageBox.Show("DALSAFEN is already running", "DALSAFEN is already running");
                return;
            }

            try
            {
                // The license is set and locked before any form is built, so controls created
                // later by the shell already see it.
                NLicense lic = new NLicense("YOUR-NEVRON-LICENSE-KEY");
                NLicenseManager.Instance.SetLicense(lic);
                NLicenseManager.Instance.LockLicense = true;

                // Both calls must come before the first window is created, which is why they
                // precede building the shell.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Registered before Application.Run, so an exception that escapes a UI event
                // handler goes to ProcessThrException, which shows it and ends the process.
                Application.ThreadException += new ThreadExceptionEventHandler(ProcessThrException);

                // The default button is the second one, No, so pressing Enter leaves
                // UseGoldenDatabase false.
                DialogResult result = MessageBox.Show("Use PRODUCTION Database?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.Yes)
                {
                    UseGoldenDatabase = true;
                }

                // Order matters: this copies the export tree into Folder.Base and sets
                // DataDirectory before SetTools searches Folder.Base for tools, and before the
                // platform service and shell are created.
                LoadExportFiles();
                SetTools();  

                // The shell takes the platform service instance. Its shell service is stored
                // before Application.Run, so Log, Culture and the selected-system properties use
                // the shell from the first message on.
                IPlatformService platformService = Interface.PlatformService.Instance;
                Shell.Main.DalsafenIDE ide = new Shell.Main.DalsafenIDE(platformService);               
                ShellService = ide.GetShellService();
                // Blocks until the main form closes.
                Application.Run(ide);
            }
            catch (Exception ex)
            {
                // ExitMessage ends the process with Environment.Exit, so when this path is taken
                // the finally block below does not get to run.
                ExitMessage(ex);
            }
            finally
            {
                // Reached after the form closes normally; releases the mutex acquired by WaitOne
                // at the top of Main.
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Mono's named mutexes hold within one process only: a lock on a file keeps the program to one instance there too
        /// </summary>
        private static bool LockInstance()
        {
            // Opening with FileShare.ReadWrite lets a second instance open the same file. The
            // exclusion comes from the one-byte Lock, which throws IOException when another
            // process already holds that range.
            try
            {
                // The file lives in the user's temp folder, named after the guid with a .lock
                // suffix, and is created on first run.
                instanceLock = File.Open(Path.Combine(Path.GetTempPath(), guid + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                instanceLock.Lock(0, 1);
                return true;
            }
            catch (IOException)
            {
                // Any IOException, whether from opening the file or from locking it, counts as
                // another instance running.
                return false;
            }
        }

        /// <summary>
        /// Copies the Export folder under the data directory into Folder.Base, then redirects
        /// DataDirectory to Folder.DatabaseFolder. ADO.NET substitutes that AppDomain value for
        /// |DataDirectory| in connection strings, so connection strings resolved after this point
        /// use the working database folder.
        /// </summary>
        private static void LoadExportFiles()
        {
            // A failure shows its message and is appended to m_log, and startup continues. If the
            // copy throws, the DataDirectory redirect below is skipped as well.
            try
            {
                //Copy the original export folder files to the working location.
                string documentFolder = Path.Combine(BLL.Utils.GetDataDirectory(), "Export");
                // Destination of the copy, and also the root that SetTools searches for tools and
                // wizards.
                string destination = Folder.Base;

                m_log = m_log + "Copy All:" + documentFolder + " -> " + destination + Environment.NewLine;

                BLL.Utils.Copy(documentFolder, destination);

                // Captured before SetData below replaces the DataDirectory entry.
                m_datadirSave = BLL.Utils.GetDataDirectory();
                AppDomain.CurrentDomain.SetData("DataDirectory", Folder.DatabaseFolder);
                m_log = m_log + "DataDirectory:" + Folder.DatabaseFolder + Environment.NewLine;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                m_log = m_log + "ex:" + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Fills three stored options from folders under Folder.Base, each only when the stored
        /// value is unusable. Any exception is logged and ends the method, so a missing tools
        /// folder makes Directory.GetFiles throw and skips the include and functional-test steps
        /// too.
        /// </summary>
        private static void SetTools()
        {
            try
            {
                // Options is the store that the three GetValue/SetValue pairs below read and
                // write.
                BLL.Options options = new BLL.Options();

                //Set Compiler
                string compiler = "";
                // Searches only the top level of the tools folder for that exact file name. When
                // several matches exist, the first one returned is used.
                string[] files = Directory.GetFiles(System.IO.Path.Combine(Folder.Base, "tools"), "mql.exe");
                if (files != null && files.Count() > 0) compiler = files[0];
                // With no match, compiler stays empty and File.Exists returns false, so the stored
                // option is left alone.
                if (System.IO.File.Exists(compiler))
                {
                    string path = options.GetValue("Compiler");
                    // A stored path is replaced only when it is empty or no longer points to an
                    // existing file. For example, a saved compiler path on a removed drive is
                    // reset to the bundled one, while a valid custom path is kept.
                    if (string.IsNullOrEmpty(path) || System.IO.File.Exists(path) == false)
                        options.SetValue("Compiler", compiler, true);
                }

                //Set Include
                string include = System.IO.Path.Combine(Folder.Base, "tools", "mql4", "include");
                // The include folder is used only if it exists and holds at least one .mqh file
                // directly inside it.
                if (System.IO.Directory.Exists(include))
                {
                    files = Directory.GetFiles(include, "*.mqh");
                    if (files != null && files.Count() > 0)
                    {
                        string path = options.GetValue("Include Folder");
                        // As with the compiler, an existing custom folder is kept and only an
                        // empty or missing folder is replaced.
                        if (string.IsNullOrEmpty(path) || System.IO.Directory.Exists(path) == false)
                            options.SetValue("Include Folder", include, true);
                    }
                }

                //Set Functional Tests
                string functionalTestFolder = System.IO.Path.Combine(Folder.Base, "Wizards", "FunctionalTests");
                // Unlike the two steps above, the stored value is replaced only when it is empty,
                // not when it points to a folder that no longer exists.
                if (System.IO.Directory.Exists(functionalTestFolder))
                {
                    string option = "FunctionalTestFolder";
                    string path = options.GetValue(option);
                    if (string.IsNullOrEmpty(path))
                        options.SetValue(option, functionalTestFolder, true);
                }



            }
            catch (Exception ex)
            {
                // Called before the shell exists, so this goes to Debug.Write rather than the
                // shell log.
                Log(ex);
            }


        }



        /// <summary>
        /// Backing field for Mapper: null until the first read, then reused for every later read.
        /// </summary>
        static private IMapper _mapper = null;
        static public string Culture
        {
            // Returns "en" until Main has assigned ShellService.
            get { if (ShellService != null) return ShellService.Culture; return "en"; }
        }
        static public string SelectedSystemName
        {
            // Empty string until a shell service exists.
            get { if (ShellService != null) return ShellService.SelectedSystemName; return ""; }
        }
        static public string SelectedSystemGuid
        {
            get { if (ShellService != null) return ShellService.SelectedSystemGuid; return ""; }
        }
        static public void Log(string message)
        {
            // Debug.Write is compiled only into debug builds, so messages logged before the shell
            // exists are dropped in release builds.
            if (ShellService != null) ShellService.Log(message);
            else Debug.Write(message);
        }
        static public void Log(Exception ex)
        {
            // Without a shell, only the message is written, not the stack trace or inner
            // exceptions.
            if (ShellService != null) ShellService.Log(ex);
            else Debug.Write(ex.Message);
        }
        #region ExceptionHandling
        /// <summary>
        /// Matches the AppDomain unhandled-exception signature and forwards the exception object to
        /// ExitMessage. A null event or object is ignored.
        /// </summary>
        private static void ProcessAppException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e != null && e.ExceptionObject != null)
            {
                ExitMessage(e.ExceptionObject);
            }
        }

        /// <summary>
        /// Handler registered in Main for UI-thread exceptions: it prefixes the message, passes the
        /// stack trace separately, and the called overload then exits the process.
        /// </summary>
        private static void ProcessThrException(object sender, ThreadExceptionEventArgs e)
        {
            if (e != null && e.Exception != null)
            {
                ExitMessage("Thread Exception:" + e.Exception.Message, e.Exception.StackTrace);
            }
        }

        /// <summary>
        /// For an Exception, it gathers the message of it and of each inner exception, outermost
        /// first, and uses only the outermost stack trace. Any other object type produces no
        /// message and no exit.
        /// </summary>
        private static void ExitMessage(object ExceptionObject)
        {
            if (ExceptionObject is System.Exception)
            {
                System.Exception ex = ExceptionObject as System.Exception;
                string trace = ex.StackTrace;
                List<string> list = new List<string>();
                // For an outer exception "A" wrapping "B", the list is "[A]\n" then "[B]\n",
                // joined with "\n", so each message sits in brackets with a blank line between
                // them.
                do
                {
                    list.Add("[" + ex.Message + "]\n");
                    ex = ex.InnerException;
                } while (ex != null);
                string msg = string.Join("\n", list);
                ExitMessage(msg, "\nSTACKTRACE:" + trace);
            }
        }

        /// <summary>
        /// Shows one message box with a fixed apology, then the message and trace when each is
        /// non-empty, and then ends the process.
        /// </summary>
        private static void ExitMessage(string msg, string trace)
        {
            string str = "Sorry, something bad happened. Please send this info to support@tradingtools.example";
            if (!string.IsNullOrEmpty(msg)) str = str + "\n" + msg;
            if (!string.IsNullOrEmpty(trace)) str = str + "\n" + trace;
            MessageBox.Show(str);
            // Terminates at once with exit code -1. No code after this call runs, and the message
            // box above is the only report made.
            Environment.Exit(-1);
        }
        #endregion

        /// <summary>
        /// Built on first read and cached in _mapper, so every mapping below is registered once and
        /// later reads share the same IMapper.
        /// </summary>
        public static IMapper Mapper
        {
            get
            {
                // configure AutoMapper
                if (_mapper == null)
                {
                    // Most types get a plain map in each direction, matching members by name. The
                    // ForMember entries handle members whose types differ between sides: nullable
                    // int flags in the model become bool in the UI dto, and nullable counters
                    // become plain values.
                    var config = new MapperConfiguration(cfg =>
                    {
                        #region Context
                        // Context and Command are mapped only between the model and UI dto types,
                        // with no business-layer dto.
                        cfg.CreateMap<MT4.Model.Context, uxDtoContext>();
                        cfg.CreateMap<uxDtoContext, MT4.Model.Context>();
                        #endregion
                        #region Command
                        cfg.CreateMap<MT4.Model.Command, uxDtoCommand>();
                        cfg.CreateMap<uxDtoCommand, MT4.Model.Command>();
                        #endregion
                        #region Drawing
                        cfg.CreateMap<MT4.Model.DrawingPadNode, uxDtoDrawingPadNode>();

                        cfg.CreateMap<uxDtoDrawingPadNode, MT4.Model.DrawingPadNode>();
                        cfg.CreateMap<MT4.Model.DrawingPadNodeRow, uxDtoDrawingPadNodeRow>();

                        cfg.CreateMap<uxDtoDrawingPadNodeRow, MT4.Model.DrawingPadNodeRow>();
                        #endregion
                        #region Tree
                        cfg.CreateMap<MT4.Model.TreeView, uxDtoTreeView>();
                        cfg.CreateMap<uxDtoTreeView, MT4.Model.TreeView>();
                        cfg.CreateMap<MT4.Model.ToolBox, uxDtoToolBox>();
                        cfg.CreateMap<uxDtoToolBox, MT4.Model.ToolBox>();
                        cfg.CreateMap<MT4.Model.Panel, uxDtoPanel>();
                        cfg.CreateMap<uxDtoPanel, MT4.Model.Panel>();
                        cfg.CreateMap<MT4.Model.Function, uxDtoFunction>();
                        cfg.CreateMap<uxDtoFunction, MT4.Model.Function>();
                        #endregion
                        #region Function
                        // The business-layer function dto maps to and from the same UI dto as the
                        // model Function.
                        cfg.CreateMap<BLL.dtoFunction, uxDtoFunction>();
                        cfg.CreateMap<uxDtoFunction, BLL.dtoFunction>();
                        cfg.CreateMap<MT4.Model.Function, uxDtoFunction>()
                            .ForMember(dest => dest.bEntryPoint, opt => opt.MapFrom(src => src.bEntryPoint > 0 ? true : false));
                        cfg.CreateMap<uxDtoFunction, MT4.Model.Function>()
                            .ForMember(dest => dest.bEntryPoint, opt => opt.MapFrom(src => src.bEntryPoint == true ? 1 : 0));

                        cfg.CreateMap<MT4.Model.Function, uxDtoFunction>()
                            .ForMember(dest => dest.Configured, opt => opt.MapFrom(src => src.Configured.HasValue && src.Configured > 0 ? true : false));
                        cfg.CreateMap<uxDtoFunction, MT4.Model.Function>()
                            .ForMember(dest => dest.Configured, opt => opt.MapFrom(src => src.Configured == true ? 1 : 0));

                        cfg.CreateMap<MT4.Model.Function, uxDtoFunction>()
                            .ForMember(dest => dest.BuildNumber, opt => opt.MapFrom(src => src.BuildNumber.HasValue ? src.BuildNumber : 0));
                        cfg.CreateMap<uxDtoFunction, MT4.Model.Function>()
                            .ForMember(dest => dest.BuildNumber, opt => opt.MapFrom(src => src.BuildNumber));

                        cfg.CreateMap<MT4.Model.Function, uxDtoFunction>()
                            .ForMember(dest => dest.bReadOnly, opt => opt.MapFrom(src => src.bReadOnly.HasValue && src.bReadOnly > 0 ? true : false));
                        cfg.CreateMap<uxDtoFunction, MT4.Model.Function>()
                            .ForMember(dest => dest.bReadOnly, opt => opt.MapFrom(src => src.bReadOnly == true ? 1 : 0));

                        cfg.CreateMap<MT4.Model.Function, uxDtoFunction>()
                            .ForMember(dest => dest.bAllowClone, opt => opt.MapFrom(src => src.bAllowClone.HasValue && src.bAllowClone > 0 ? true : false));
                        cfg.CreateMap<uxDtoFunction, MT4.Model.Function>()
                            .ForMember(dest => dest.bAllowClone, opt => opt.MapFrom(src => src.bAllowClone == true ? 1 : 0));
                        #endregion
                        #region Variable
                        cfg.CreateMap<MT4.Model.Variable, uxDtoVariable>();
                        cfg.CreateMap<uxDtoVariable, MT4.Model.Variable>();
                        cfg.CreateMap<BLL.dtoVariable, uxDtoVariable>();
                        cfg.CreateMap<uxDtoVariable, BLL.dtoVariable>();

                        cfg.CreateMap<MT4.Model.Variable, uxDtoVariable>()
                            .ForMember(dest => dest.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder.HasValue ? src.DisplayOrder : 0));
                        cfg.CreateMap<uxDtoVariable, MT4.Model.Variable>()
                            .ForMember(dest => dest.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder));

                        cfg.CreateMap<uxDtoVariable, MT4.Model.Variable>()
                            .ForMember(dest => dest.Category, opt => opt.MapFrom(src => src.ParmCategory));

                        cfg.CreateMap<MT4.Model.Variable, uxDtoVariable>()
                            .ForMember(dest => dest.ParmCategory, opt => opt.MapFrom(src => src.Category));
                        #endregion
                        #region Element
                        cfg.CreateMap<MT4.Model.Element, uxDtoElement>();
                        cfg.CreateMap<uxDtoElement, MT4.Model.Element>();
                        cfg.CreateMap<BLL.dtoElement, uxDtoElement>();
                        cfg.CreateMap<uxDtoElement, BLL.dtoElement>();

                        cfg.CreateMap<MT4.Model.Element, uxDtoElement>()
                            .ForMember(dest => dest.bReadOnly, opt => opt.MapFrom(src => src.bReadOnly.HasValue && src.bReadOnly > 0 ? true : false));
                        cfg.CreateMap<uxDtoElement, MT4.Model.Element>()
                            .ForMember(dest => dest.bReadOnly, opt => opt.MapFrom(src => src.bReadOnly == true ? 1 : 0));

                        cfg.CreateMap<MT4.Model.Element, uxDtoElement>()
                            .ForMember(dest => dest.bAllowClone, opt => opt.MapFrom(src => src.bAllowClone.HasValue && src.bAllowClone > 0 ? true : false));
                        cfg.CreateMap<uxDtoElement, MT4.Model.Element>()
                            .ForMember(dest => dest.bAllowClone, opt => opt.MapFrom(src => src.bAllowClone == true ? 1 : 0));
                        #endregion
                        #region DisplayInfo
                        cfg.CreateMap<MT4.Model.DisplayInfo, uxDtoDisplayInfo>();
                        cfg.CreateMap<uxDtoDisplayInfo, MT4.Model.DisplayInfo>();
                        cfg.CreateMap<BLL.dtoDisplayInfo, uxDtoDisplayInfo>();
                        cfg.CreateMap<uxDtoDisplayInfo, BLL.dtoDisplayInfo>();

                        cfg.CreateMap<MT4.Model.DisplayInfo, uxDtoDisplayInfo>()
                            .ForMember(dest => dest.IconIndexSmall, opt => opt.MapFrom(src => src.IconIndexSmall.HasValue ? src.IconIndexSmall : 0));
                        cfg.CreateMap<uxDtoDisplayInfo, MT4.Model.DisplayInfo>()
                            .ForMember(dest => dest.IconIndexSmall, opt => opt.MapFrom(src => src.IconIndexSmall));

                        cfg.CreateMap<MT4.Model.DisplayInfo, uxDtoDisplayInfo>()
                            .ForMember(dest => dest.IconIndexMedium, opt => opt.MapFrom(src => src.IconIndexMedium.HasValue ? src.IconIndexMedium : 0));
                        cfg.CreateMap<uxDtoDisplayInfo, MT4.Model.DisplayInfo>()
                            .ForMember(dest => dest.IconIndexMedium, opt => opt.MapFrom(src => src.IconIndexMedium));

                        cfg.CreateMap<MT4.Model.DisplayInfo, uxDtoDisplayInfo>()
                            .ForMember(dest => dest.IconIndexLarge, opt => opt.MapFrom(src => src.IconIndexLarge.HasValue ? src.IconIndexLarge : 0));
                        cfg.CreateMap<uxDtoDisplayInfo, MT4.Model.DisplayInfo>()
                            .ForMember(dest => dest.IconIndexLarge, opt => opt.MapFrom(src => src.IconIndexLarge));
                        #endregion
                        #region Dependency
                        // Dependency, NVP, Manager, Tag and Language are plain by-name maps across
                        // all three layers, with no member overrides.
                        cfg.CreateMap<BLL.dtoDependency, uxDtoDependency>();
                        cfg.CreateMap<uxDtoDependency, BLL.dtoDependency>();
                        cfg.CreateMap<MT4.Model.Dependency, uxDtoDependency>();
                        cfg.CreateMap<uxDtoDependency, MT4.Model.Dependency>();
                        #endregion
                        #region Message
                        cfg.CreateMap<BLL.dtoMessage, uxDtoMessage>();
                        cfg.CreateMap<uxDtoMessage, BLL.dtoMessage>();
                        cfg.CreateMap<MT4.Model.Message, uxDtoMessage>();
                        cfg.CreateMap<uxDtoMessage, MT4.Model.Message>();

                        cfg.CreateMap<MT4.Model.Message, uxDtoMessage>()
                            .ForMember(dest => dest.bEnabled, opt => opt.MapFrom(src => src.bEnabled.HasValue && src.bEnabled > 0 ? true : false));
                        cfg.CreateMap<uxDtoMessage, MT4.Model.Message>()
                            .ForMember(dest => dest.bEnabled, opt => opt.MapFrom(src => src.bEnabled == true ? 1 : 0));

                        cfg.CreateMap<MT4.Model.Message, uxDtoMessage>()
                            .ForMember(dest => dest.bLastError, opt => opt.MapFrom(src => src.bLastError.HasValue && src.bLastError > 0 ? true : false));
                        cfg.CreateMap<uxDtoMessage, MT4.Model.Message>()
                            .ForMember(dest => dest.bLastError, opt => opt.MapFrom(src => src.bLastError == true ? 1 : 0));

                        cfg.CreateMap<MT4.Model.Message, uxDtoMessage>()
                            .ForMember(dest => dest.bThisValue, opt => opt.MapFrom(src => src.bThisValue.HasValue && src.bThisValue > 0 ? true : false));
                        cfg.CreateMap<uxDtoMessage, MT4.Model.Message>()
                            .ForMember(dest => dest.bThisValue, opt => opt.MapFrom(src => src.bThisValue == true ? 1 : 0));
                        #endregion
                        #region NVP
                        cfg.CreateMap<BLL.dtoNVP, uxDtoNVP>();
                        cfg.CreateMap<uxDtoNVP, BLL.dtoNVP>();
                        cfg.CreateMap<MT4.Model.NVP, uxDtoNVP>();
                        cfg.CreateMap<uxDtoNVP, MT4.Model.NVP>();
                        #endregion
                        #region Manager
                        cfg.CreateMap<BLL.dtoManager, uxDtoManager>();
                        cfg.CreateMap<uxDtoManager, BLL.dtoManager>();
                        cfg.CreateMap<MT4.Model.Manager, uxDtoManager>();
                        cfg.CreateMap<uxDtoManager, MT4.Model.Manager>();
                        #endregion
                        #region Condition
                        cfg.CreateMap<BLL.dtoCondition, uxDtoCondition>();
                        cfg.CreateMap<uxDtoCondition, BLL.dtoCondition>();
                        cfg.CreateMap<MT4.Model.Condition, uxDtoCondition>();
                        cfg.CreateMap<uxDtoCondition, MT4.Model.Condition>();
                        cfg.CreateMap<MT4.Model.Condition, uxDtoCondition>()
                            .ForMember(dest => dest.NumCloseParenthesis, opt => opt.MapFrom(src => src.NumCloseParenthesis.HasValue ? src.NumCloseParenthesis : 0));
                        cfg.CreateMap<uxDtoCondition, MT4.Model.Condition>()
                            .ForMember(dest => dest.NumCloseParenthesis, opt => opt.MapFrom(src => src.NumCloseParenthesis));
                        cfg.CreateMap<MT4.Model.Condition, uxDtoCondition>()
                            .ForMember(dest => dest.NumOpenParenthesis, opt => opt.MapFrom(src => src.NumOpenParenthesis.HasValue ? src.NumOpenParenthesis : 0));
                        cfg.CreateMap<uxDtoCondition, MT4.Model.Condition>()
                            .ForMember(dest => dest.NumOpenParenthesis, opt => opt.MapFrom(src => src.NumOpenParenthesis));
                        #endregion
                        #region Offset
                        cfg.CreateMap<BLL.dtoOffset, uxDtoOffset>();
                        cfg.CreateMap<uxDtoOffset, BLL.dtoOffset>();
                        cfg.CreateMap<MT4.Model.Offset, uxDtoOffset>();
                        cfg.CreateMap<uxDtoOffset, MT4.Model.Offset>();
                        cfg.CreateMap<MT4.Model.Offset, uxDtoOffset>()
                            .ForMember(dest => dest.bOffsetEnabled, opt => opt.MapFrom(src => src.bOffsetEnabled.HasValue && src.bOffsetEnabled > 0 ? true : false));
                        cfg.CreateMap<uxDtoOffset, MT4.Model.Offset>()
                            .ForMember(dest => dest.bOffsetEnabled, opt => opt.MapFrom(src => src.bOffsetEnabled == true ? 1 : 0));
                        #endregion
                        #region Tag
                        cfg.CreateMap<BLL.dtoTag, uxDtoTag>();
                        cfg.CreateMap<uxDtoTag, BLL.dtoTag>();
                        cfg.CreateMap<MT4.Model.Tag, uxDtoTag>();
                        cfg.CreateMap<uxDtoTag, MT4.Model.Tag>();
                        #endregion
                        #region UserOption
                        // User options map to uxDtoOption from both the business dto and the model
                        // UserOption. Their DisplayOrder below gets the null-to-0 rule.
                        cfg.CreateMap<BLL.dtoOption, uxDtoOption>();
                        cfg.CreateMap<uxDtoOption, BLL.dtoOption>();
                        cfg.CreateMap<MT4.Model.UserOption, uxDtoOption>();
                        cfg.CreateMap<uxDtoOption, MT4.Model.UserOption>();
                        cfg.CreateMap<MT4.Model.UserOption, uxDtoOption>()
                            .ForMember(dest => dest.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder.HasValue ? src.DisplayOrder : 0));
                        cfg.CreateMap<uxDtoOption, MT4.Model.UserOption>()
                            .ForMember(dest => dest.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder));
                        #endregion
                        #region Language
                        cfg.CreateMap<BLL.dtoLanguage, uxDtoLanguage>();
                        cfg.CreateMap<uxDtoLanguage, BLL.dtoLanguage>();
                        cfg.CreateMap<MT4.Model.Language, uxDtoLanguage>();
                        cfg.CreateMap<uxDtoLanguage, MT4.Model.Language>();
                        #endregion
                        #region Logic
                        cfg.CreateMap<BLL.dtoLogic, uxDtoLogic>();
                        cfg.CreateMap<uxDtoLogic, BLL.dtoLogic>();
                        // The UI logic dto is built from the model Element type, not from a
                        // separate model type.
                        cfg.CreateMap<MT4.Model.Element, uxDtoLogic>();
                        cfg.CreateMap<uxDtoLogic, MT4.Model.Element>();
                        #endregion
                        #region Welcome
                        // These two are mapped one way only, from model to UI dto.
                        cfg.CreateMap<MT4.Model.WelcomeIcon, uxDtoWelcomeIcon>();
                        cfg.CreateMap<MT4.Model.HowTo, uxDtoHowTo>();
                        #endregion
                        #region Loop
                        cfg.CreateMap<BLL.dtoLoop, uxDtoLoop>();
                        cfg.CreateMap<uxDtoLoop, BLL.dtoLoop>();
                        // Loops in the UI dto are read from and written to the model Function
                        // type.
                        cfg.CreateMap<MT4.Model.Function, uxDtoLoop>();
                        cfg.CreateMap<uxDtoLoop, MT4.Model.Function>();
                        #endregion
                    });
                    // CreateMapper is called once on the finished configuration, and the result is
                    // cached for later reads.
                    _mapper = config.CreateMapper();
                }
                return _mapper;
            }
        }
    }
}
