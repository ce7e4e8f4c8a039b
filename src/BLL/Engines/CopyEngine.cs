/*
 * Copies one built file into the configured output folder and, when the AllPlatforms option is
 * "true", also into every experts folder that Ex4Engine.GetAllPlatformFolders finds. CopyAll
 * builds the list of destinations from Options and calls CopyTo for each one. CopyTo creates
 * missing folders, replaces an existing target and copies the file. It logs each step through
 * EngineBase, so every action also moves the progress step on. A failure is caught separately for
 * each destination and becomes a false result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace BLL.Engines
{
    public class CopyEngine : EngineBase
    {
        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="iProgress"></param>
        /// <param name="startStep"></param>
        /// <param name="endStep"></param>
        public CopyEngine(IProgress<BuildProgress> iProgress, int startStep, int endStep)
            : base(iProgress, startStep, endStep)
        { }

        #endregion

        #region Functions

        /// <summary>
        /// 
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool CopyAll(string source)
        {
            // Starts true and can only be lowered, so the result is true only when every
            // destination copy succeeded.
            bool OK = true;
            Options options = new Options();

            List<string> destinations = new List<string>();

            // The output folder keeps only the source's file name; e.g. source C:\build\Sys.ex4
            // with EAOutput D:\out gives D:\out\Sys.ex4.
            destinations.Add(Path.Combine(options.GetValue("EAOutput"), Path.GetFileName(source)));

            // Compared with the exact string "true", so "True" or "1" leave the extra platform
            // folders out.
            if (options.GetValue("AllPlatforms") == "true") // AllPlatform is true
            {
                foreach (string folder in Ex4Engine.GetAllPlatformFolders())
                {
                    destinations.Add(Path.Combine(folder, Path.GetFileName(source)));
                }
            }

            foreach (string destination in destinations)
            {
                // CopyTo stands before the && so that an earlier failure does not short-circuit
                // later copies; every destination is still attempted.
                OK = CopyTo(source, destination) && OK;
            }

            return OK;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public bool CopyTo(string source, string destination)
        {
            bool ok = true;
            
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(source)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(source));
                    Log(DateTime.Now, _T("Create folder") + ": " + Path.GetDirectoryName(source));
                }

                // A destination with no folder part, such as a bare file name, gives an empty
                // directory name, so no folder is created and the copy goes relative to the
                // working directory.
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(destination).Trim()))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(destination)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destination));
                        Log(DateTime.Now, _T("Create folder") + ": " + Path.GetDirectoryName(destination));
                    }
                }

                // File.Copy without an overwrite flag throws when the target exists, so an
                // existing file is deleted first.
                if (File.Exists(destination)) // if destination exist delete it
                {
                    File.Delete(destination);
                    Log(DateTime.Now, _T("Delete exisitng file") + ": " + destination);
                }

                File.Copy(source, destination);
                Log(DateTime.Now, _T("Copy from") + ": " + source + " " + _T("to") + " " + destination);
            }
            catch (Exception ex)
            {
                // Any failure in folder creation, delete or copy is logged as an error step and
                // returned as false instead of propagating.
                ok = false;
                Log(ex);
            }

            return ok;
        }

        #endregion
    }
}
