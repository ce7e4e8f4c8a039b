/*
 * Turns generated MQL source into a compiled expert. Compile writes the text to a .mq4 file named
 * after the selected system, runs the configured compiler on it with an optional include folder
 * and flags, and judges success from the compiler's standard output. GetAllPlatformFolders lists
 * the experts folder of each installed terminal found under the user's application data, and
 * CopyEngine uses these as extra copy targets. Problems are logged through EngineBase as progress
 * steps instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BLL.Engines
{
    /// <summary>
    /// 
    /// </summary>
    public class Ex4Engine : EngineBase
    {
        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="iProgress"></param>
        /// <param name="startStep"></param>
        /// <param name="endStep"></param>
        public Ex4Engine(IProgress<BuildProgress> iProgress, int startStep, int endStep)
            : base(iProgress, startStep, endStep)
        { }

        #endregion

        #region Functions

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mql"></param>
        /// <param name="stdout"></param>
        /// <param name="success"></param>
        /// <returns></returns>
        public string Compile(string mql, ref string stdout, ref bool success)
        {
            // Returned as the empty string when the compiler setting is missing or points to no
            // file, so the caller can tell that no source file was written.
            string mq4FileName = "";

            // Cleared at once, so every early return and every exception leaves success false.
            success = false;

            try
            {
                // Option values
                Options options = new Options();
                string compiler = options.GetValue("Compiler");

                if (string.IsNullOrEmpty(compiler))
                {
                    Log(_T("Compiler value not defined. Go to") + " Configuration->Compiler", true);
                    return mq4FileName;
                }

                if (!File.Exists(compiler))
                {
                    Log(compiler + " " + _T("Compiler executable file not found. Go to") + " Configuration->Compiler", true);
                    return mq4FileName;
                }

                // The platform option may name a file inside the target folder; in that case its
                // folder is used.
                string EAFolder = options.GetValue("platform");

                if (File.Exists(EAFolder)) EAFolder = Path.GetDirectoryName(EAFolder);

                // With no platform set, the file goes into the experts folder under the platform
                // service's base folder, which is created if needed.
                if (string.IsNullOrEmpty(EAFolder))
                {
                    EAFolder = Path.Combine(Interface.PlatformService.Instance.GetBaseFolder(), "experts");

                    if (!Directory.Exists(EAFolder)) Directory.CreateDirectory(EAFolder);

                    Log(_T("Platform not set. Saving file in") + ": " + EAFolder);
                }

                mq4FileName = Path.Combine(EAFolder, ProgramMain.Program.SelectedSystemName + ".mq4");

                // Overwrites any earlier file written for a system of the same name.
                File.WriteAllText(mq4FileName, mql);

                // Compiler parameters
                string includefolder = "";
                string opt_flags = options.GetValue("Include Folder");

                if (!string.IsNullOrEmpty(opt_flags))
                {
                    // Built as " /i:" followed by the option value; e.g. C:\inc gives "
                    // /i:C:\inc", and it is placed before the flags.
                    includefolder = " /i:" + opt_flags;
                }

                string compilerflags = "";
                opt_flags = options.GetValue("Compiler Flags");
                
                if (!string.IsNullOrEmpty(opt_flags))
                {
                    // Flags are passed on as written, after a single leading space.
                    compilerflags = " " +  opt_flags;
                }

                // compile Start
                string parameters = includefolder + compilerflags;
                string stderr = "";
                string log = "";

                // The compiler runs on the written file, and stdout is passed through by
                // reference, so the caller sees the same output text that is checked below.
                vProcess.Compile(compiler, parameters, mq4FileName, ref stdout, ref stderr, true, ref log);

                // Check for errors
                string errortext = " : error ";

                // Success rests only on the output text: any output containing " : error " leaves
                // success false, while output without it, warnings included, sets success true.
                if (!stdout.Contains(errortext))
                    success = true;
            }
            catch (Exception ex)
            {
                // An exception raised after the file was written still returns its path, but with
                // success false.
                Log(ex);
            }

            return mq4FileName;
        }

        /// <summary>
        /// Return all platform folders
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllPlatformFolders()
        {
            List<string> folders = new List<string>();

            // Each subfolder of the Terminal folder under application data is a candidate, and
            // only those that hold the nested experts folder are returned; a missing Terminal
            // folder gives an empty list.
            string terminals = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MetaQuotes", "Terminal");
            if (Directory.Exists(terminals))
                foreach (string terminal in Directory.GetDirectories(terminals))
                    if (Directory.Exists(Path.Combine(terminal, "MQL4", "Experts"))) folders.Add(Path.Combine(terminal, "MQL4", "Experts"));

            return folders;
        }

        #endregion
    }
}
