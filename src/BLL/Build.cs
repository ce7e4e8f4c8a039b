/*
 * Runs a fixed build pipeline that turns the selected system's stored drawings into MQL code,
 * compiles it and copies the result, while a modal form shows progress. Start builds the step list
 * through AssembleTasks and shows form_Build; ExecuteBuildSteps walks the packages and their steps
 * in order on a worker thread, and ExecuteStep dispatches each step by name. Steps pass data
 * forward through static fields: drawings become XML, the XML becomes an ITL table keyed by
 * element guid, the table becomes MQL text, and compiling yields a file name that the copy step
 * uses. Because this state is static, two overlapping builds would overwrite each other's data,
 * and each step relies on the ones before it having run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Interface;
using System.Drawing;
using System.Threading;
using ShellInterface;
using Model = MT4.Model;

namespace BLL
{
    public static class Build
    {
        /// <summary>
        /// Cached success image, loaded on first use by BuildSuccessImage and kept for later
        /// builds.
        /// </summary>
        private static Image _buildImage = null;

        /// <summary>
        /// Recreated by each AssembleTasks call; ExecuteBuildSteps sorts these by Order and their
        /// steps by Step.
        /// </summary>
        private static List<BuildPackage> _buildPackageList=new List<BuildPackage>();

        /// <summary>
        /// Filled by finddrawings with the selected system's drawings and read by genxml.
        /// </summary>
        private static List<MT4.Model.Function> _drawings=new List<Model.Function>();

        /// <summary>
        /// One entry per drawing with non-empty XML, produced by genxml and consumed by genitl.
        /// </summary>
        private static List<XmlData> _xmlList=new List<XmlData>();

        /// <summary>
        /// Keyed by XmlData.Guid; gencode passes the whole table to Mql4Engine.GetCode in one call.
        /// </summary>
        private static Hashtable _itlTable=new Hashtable();

        /// <summary>
        /// Generated MQL text; the compile step does nothing while this is empty.
        /// </summary>
        private static string _mql="";

        /// <summary>
        /// Path returned by the compiler, read by the copy step and exposed through MqlFileName.
        /// </summary>
        private static string _mqlFileName="";

        /// <summary>
        /// Compiler output filled by reference in compile and appended to the final status message;
        /// AssembleTasks clears it.
        /// </summary>
        private static string _stdout="";

        /// <summary>
        /// Set by Start and assigned to the complete step's StartTime.
        /// </summary>
        private static DateTime _startTime= DateTime.Now;

        /// <summary>
        /// Only compile and copy set this, and AssembleTasks resets it; it decides the final Status
        /// and whether copy runs.
        /// </summary>
        private static bool _failed=false;

        // Form that shows build progress
        private static BLL.Forms.form_Build _buildForm;

        /// <summary>
        /// Taken at the top of Start, before the system check, and used by the complete step to
        /// report total build time.
        /// </summary>
        private static DateTime _buildStartTime;

        /// <summary>
        /// Kept from Start so that steps running on the worker thread can reach the shell.
        /// </summary>
        private static IShellService _shellService;

        /// <summary>
        /// Starts the build task to convert the drawings to an Expert Advisor
        /// </summary>
        public static int Start(IShellService shellService, bool autoClose=false)
        {
            _shellService=shellService;

            _buildStartTime=DateTime.Now;

            // With no selected system there is nothing to build, so -1 is returned without showing
            // the form.
            if (string.IsNullOrEmpty(shellService.SelectedSystemGuid)) return -1;

            _startTime=DateTime.Now;

            // Holds the last step number (55 with the current list), which is passed to the form.
            var steps=AssembleTasks();

            using (_buildForm=new BLL.Forms.form_Build(steps, autoClose))
            {
                // ShowDialog blocks until the form closes, so the log and error count read below
                // belong to the finished build.
                _buildForm.ShowDialog();

                _shellService.Log(_T("build"), _buildForm.Log);

                return _buildForm.ErrorCount;
            }
        }

        /// <summary>
        /// A cancelable build task that performs the steps to build
        /// Used by form_build.cs 
        /// </summary>
        public static Task<BuildStatus> ExecuteBuildSteps(IProgress<BuildProgress> progress, CancellationToken ct)
        {
            // Runs on a thread-pool thread; because ct is also passed to Task.Run, a token that is
            // already canceled stops the task before any step runs.
            return Task.Run(() =>
            {
                // Packages run by Order: Preparation, then Drawings, then Build.
                var checkTasks = _buildPackageList.OrderBy(i=>i.Order).ToList();

                foreach (var task in checkTasks)
                {
                    // ToList snapshots the order, so the increments ExecuteStep makes to step.Step
                    // during the run don't reorder later steps. Cancellation is checked only
                    // between steps, so a step that is already running finishes first.
                    foreach (var step in task.Steps.OrderBy(i=>i.Step).ToList())
                    {
                        // cancellation
                        ct.ThrowIfCancellationRequested();
                        // An exception thrown by a step faults the task and skips every remaining
                        // step, including complete.
                        ExecuteStep(progress, step);
                    }
                }

                // Success depends only on _failed, which only the compile and copy steps set.
                string message = !_failed ? _T("Build Success") : _T("Build Failed");
                // The compiler output follows the headline; it stays empty when compile did not
                // run.
                message += Environment.NewLine + _stdout;
                return new BuildStatus() { Message = message, Status = !_failed };
            }, ct);
        }

        /// <summary>
        /// Stamps the step's start and reports it, does the work chosen by step.Name, then stamps
        /// the end and reports the elapsed time unless the step is complete.
        /// </summary>
        private static void ExecuteStep(IProgress<BuildProgress> progress, BuildStep step)
        {
            step.StartTime = DateTime.Now;

            // report the start of the step
            progress.Report(new BuildProgress() { Status = "(" + _T("Start") + ") " + step.Name + " " + step.Message + Environment.NewLine, Step = step.Step });


            // Dispatch uses Name, not Command; the Command values for copy and complete end in a
            // colon and would not match these cases.
            switch (step.Name)
            {
                case "loaddata":
                    // Only gives the form its success image; no data is read here.
                    if (_buildForm!=null) _buildForm.ImageSuccess = BuildSuccessImage;
                    break;

                case "savedrawings":
                    // Runs before finddrawings, which reads the drawings from the database.
                    _shellService.SaveAllDrawings();
                    break;

                case "finddrawings":
                    {
                        _drawings.Clear();
                        using (var dal = new Model.PlatformDAL<Model.Function>())
                        {
                        // The query excludes drawings with null DrawingXml; those with empty XML
                        // still come back and are skipped further down.
                        _drawings = dal.Table.Where(f => f.SystemGuid == _shellService.SelectedSystemGuid && f.DrawingXml != null).ToList();

                            if (_drawings!=null)
                        {
                                // The first drawing marked EntryPoint, if any, has its BuildNumber
                                // raised by one and saved; if there is none, no build number
                                // changes.
                                var entry = _drawings.Where(i => i.EntryPoint).FirstOrDefault();

                                if (entry!=null)
                                {
                                    entry.BuildNumber = entry.BuildNumber + 1;

                                    dal.SaveChanges();

                                    if (string.IsNullOrEmpty(_shellService.SelectedSystemGuid))
                                    {
                                        MessageBox.Show("SelectedSystem is null");
                                        return;
                                    }
                                }
                            }
                        }

                        // The Step test reduces to StepRange <= 1, so for this ten-wide step each
                        // report carries the current step.Step and then raises it. With
                        // finddrawings at 22 and three drawings, the reports carry 22, 23 and 24,
                        // and the closing report shows 25.
                        foreach (var drawing in _drawings)
                        {
                            // Only drawings whose XML has content are reported; this matches the
                            // filter genxml applies.
                            if (drawing.DrawingXml == null) continue;

                            if (drawing.DrawingXml != null && drawing.DrawingXml.Length == 0) continue;

                            // note there are no sub-steps here
                            progress.Report(new BuildProgress { Status = _T("Found") + ":" + drawing.Name + Environment.NewLine, Step = step.Step + 1 >= step.Step + step.StepRange ? step.Step : step.Step++ });
                        }

                        break;
                    }

                case "genxml":
                    {
                        _xmlList.Clear();

                        // For the default list the engine gets the range 32 to 42, computed before
                        // the loop below raises step.Step.
                        var xmlEngine = new Engines.cXmlEngine(progress, step.Step, step.Step + step.StepRange);

                        foreach (var drawing in _drawings)
                        {
                            if (drawing.DrawingXml == null) continue;

                            if (drawing.DrawingXml != null && drawing.DrawingXml.Length == 0) continue;

                            // Each stored drawing is converted through dtoFunction().Set before
                            // GetXml runs; Guid is the drawing's ElementGuid.
                            _xmlList.Add(new XmlData() {  Name = drawing.Name, Guid = drawing.ElementGuid, Xml = xmlEngine.GetXml(new dtoFunction().Set(drawing)) });

                            progress.Report(new BuildProgress { Status = _T("XML Generated") + ":" + drawing.Name + Environment.NewLine , Step=step.Step+1 >= step.Step+step.StepRange? step.Step: step.Step++ });
                        }

                        break;
                    }

                case "genitl":
                    {
                        _itlTable.Clear();

                        var itlEngine = new Engines.cItlEngine(progress, step.Step, step.Step + step.StepRange);

                        foreach (var xml in _xmlList)
                        {
                            // Hashtable.Add throws ArgumentException when two entries share an
                            // ElementGuid, which ends the build task.
                            _itlTable.Add(xml.Guid, itlEngine.GetItlList(xml.Xml));

                            // note there are no sub-steps here
                            progress.Report(new BuildProgress { Status = _T("XML Generated") + ":" + xml.Name + Environment.NewLine, Step= step.Step + 1 >= step.Step + step.StepRange ? step.Step : step.Step++ });

                        }

                        break;
                    }

                case "gencode":
                    {
                        _mql = "";

                        var mqlEngine = new Engines.Mql4Engine();

                        mqlEngine.Init(progress, step.Step, step.Step + step.StepRange);

                        // The whole ITL table is turned into code in one call, within the progress
                        // range given to Init.
                        _mql = mqlEngine.GetCode(_itlTable);

                        // Reports at the end of this step's range and carries the generated code
                        // in Data rather than in Status.
                        progress.Report( new BuildProgress { Status="mql" , Data=_mql + Environment.NewLine, Step = step.Step + step.StepRange });

                        _shellService.Log(_mql);

                        break;
                    }

                case "compile":
                    {
                        // With no MQL, this step does nothing and leaves _failed and _mqlFileName
                        // unchanged.
                        if (!string.IsNullOrEmpty(_mql))
                        {
                            var compiler = new Engines.Ex4Engine(progress, step.Step, step.Step + step.StepRange);

                            var result =true;

                            // this method produces the meta file for use by the copy engine
                            _mqlFileName = compiler.Compile(_mql, ref _stdout, ref result);

                            _shellService.Log(_stdout);

                            // A false result marks the build failed, which also keeps the copy
                            // step from running.
                            _failed = !result;

                        }
                        break;
                    }

                case "copy":
                    {
                        // Copies only after a compile that did not fail and that produced a file
                        // name; a false from CopyAll fails the build.
                        if (!_failed && !string.IsNullOrEmpty(_mqlFileName))
                        {
                            var engine = new Engines.CopyEngine(progress, step.Step, step.Step + step.StepRange);

                            _failed = !engine.CopyAll(_mqlFileName);
                        }
                        break;
                    }

                case "complete":
                    {
                        // complete does no work beyond its report; its StartTime is reset to the
                        // build start.
                        step.StartTime = _startTime;

                        // Measured from _buildStartTime and truncated by the int cast, so 1234.7
                        // ms is reported as 1234.
                        var time = DateTime.Now - _buildStartTime;

                        progress.Report(new BuildProgress()
                        {
                            Status = "("+_T("End")+")" + step.Name + " " + step.Message + Environment.NewLine +
                            _T("Build Time") + ": " + ((int)time.TotalMilliseconds).ToString() + _T(" MilliSeconds") + Environment.NewLine +
                             _T("Build Number") + ": " + _shellService.BuildNumber.ToString() + Environment.NewLine + Environment.NewLine, Step = step.Step
                        });

                        break;
                    }
            }

            // show step timing if not complete
            if (step.EndTime==default(DateTime)) step.EndTime = DateTime.Now;

            // complete already printed its own end line, so it is left out here; Duration is the
            // whole milliseconds from StartTime to EndTime.
            if (step.Name!="complete")  progress.Report(new BuildProgress {  Status="(" + _T("Complete") + ")" + step.Name + " " + step.Message + Environment.NewLine + _T("Elapsed MilliSeconds") + ":" + step.Duration.ToString() + Environment.NewLine, Step = step.Step});

        }

        /// <summary>
        /// Resets per-build state and recreates the three packages. Each Step is the counter after
        /// its +=, which gives loaddata 2, savedrawings 12, finddrawings 22, genxml 32, genitl 42,
        /// gencode 52, compile 53, copy 54 and complete 55, and 55 is returned.
        /// </summary>
        private static int AssembleTasks()
        {
            _failed = false;

            _stdout = "";

            BuildPackage package = null;

            int stepCounter = 1;

            try
            {
                _buildPackageList.Clear();

                package = new BuildPackage
                {
                    Name = _T("Preparation"),
                    Order = 1,
                    Steps = new List<BuildStep>()
                };

                package.Steps.Add(new BuildStep   { Name = "loaddata", Command = "loaddata", Message = _T("Loading data"), Step = stepCounter += 1, StepRange = 1 });

                _buildPackageList.Add(package);

                package = new BuildPackage
                {
                    Name = _T("Drawings"),
                    Order = 2,
                    Steps = new List<BuildStep>()
                };

                package.Steps.Add(new BuildStep   { Name = "savedrawings", Command = "savedrawings", Message = _T("Saving open drawings"), Step = stepCounter += 10, StepRange = 10 });

                package.Steps.Add(new BuildStep  { Name = "finddrawings", Command = "finddrawings", Message = _T("Finding all drawings"), Step = stepCounter += 10, StepRange = 10 });

                package.Steps.Add(new BuildStep { Name = "genxml", Command = "genxml", Message = _T("Generating XML"), Step = stepCounter += 10, StepRange=10});

                package.Steps.Add(new BuildStep  { Name = "genitl", Command = "genitl", Message = _T("Generating ITL"), Step = stepCounter += 10, StepRange = 10 });

                _buildPackageList.Add(package);

                package = new BuildPackage
                {
                    Name = _T("Build"),
                    Order = 3,
                    Steps = new List<BuildStep>()
                };

                package.Steps.Add(new BuildStep { Name = "gencode", Command = "gencode", Message = _T("Generating MQL"), Step = stepCounter += 10, StepRange=1 });

                package.Steps.Add(new BuildStep { Name = "compile", Command = "compile", Message = _T("Compiling MQL"), Step = stepCounter += 1, StepRange=1 });

                package.Steps.Add(new BuildStep { Name = "copy", Command = "copy:", Message = _T("Copying EA"), Step = stepCounter += 1, StepRange=1 });

                package.Steps.Add(new BuildStep { Name = "complete", Command = "complete:", Message = _T("Complete"), Step = stepCounter += 1, StepRange=1, StartTime= _startTime});

                _buildPackageList.Add(package);

            }
            catch (Exception ex)
            {
                // An exception leaves a partial list and returns the counter reached so far.
                _shellService.Log(ex);
            }

            return stepCounter;
        }

        /// <summary>
        /// Loaded once from the shell's resource manager and then kept in _buildImage.
        /// </summary>
        private static Image BuildSuccessImage
        {
            get
            {
                if (_buildImage == null) _buildImage = (Image)_shellService.ResourceManager.GetObject("refresh");

                return _buildImage;
            }
        }

        /// <summary>
        /// Routes every user-visible build string through Utils._T.
        /// </summary>
        private static string _T(string text)
        {
            return Utils._T(text);
        }

        /// <summary>
        /// Holds the path from the last compile until a later compile replaces it.
        /// </summary>
        public static string MqlFileName
        {
            get { return _mqlFileName; }
        }
    }

    /// <summary>
    /// One progress message. Step is a position on the same scale as the step numbers, and Data
    /// carries bulk text such as the generated MQL.
    /// </summary>
    public class BuildProgress
    {
        public string Status;
        public string Data;
        public int Step;
        public bool Error;
    }

    /// <summary>
    /// Result of ExecuteBuildSteps: the headline plus compiler output, with Status true unless
    /// _failed was set.
    /// </summary>
    public class BuildStatus
    {
        public string Message;
        public bool Status;
    }

    /// <summary>
    /// One pipeline step whose Step and StepRange mark its span of progress; finddrawings, genxml
    /// and genitl raise Step as they report.
    /// </summary>
    public class BuildStep
    {
        public string Name;
        public string Guid;
        public string Data;
        public string Command;
        public string Message;
        public int Step;
        public int StepRange;
        public bool Failed =false;
        public string Status;
        public List<BuildStep> SubSteps = new List<BuildStep>();
        public Model.Function Drawing;
        public DateTime StartTime;
        public DateTime EndTime;

        /// <summary>
        /// Whole milliseconds between StartTime and EndTime; ExecuteStep sets both.
        /// </summary>
        public int Duration
        {
            get{
                return (int)(EndTime-StartTime).TotalMilliseconds;
            }
        }
    }
    
    /// <summary>
    /// Groups steps; Order decides when this package runs relative to the others.
    /// </summary>
    public class BuildPackage
    {
        public string Name;
        public int Order;
        public List<BuildStep> Steps;
    }

    /// <summary>
    /// Guid holds the drawing's ElementGuid and becomes the key in the ITL table.
    /// </summary>
    public class XmlData
    {
        public string Xml;
        public string Guid;
        public string Name;
    }


}
