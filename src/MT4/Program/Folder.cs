/*
 * Resolves the app's working folders under a base inside the local application-data folder and
 * creates each one on first use. The public static path fields are computed once when the class
 * initialises. DatabaseFolder is checked on every read, and HelpFile is searched for until a file
 * is found.
 */
using System;
using System.IO;
using System.Linq;

namespace ProgramMain
{
    #region Folder

    public static class Folder
    {
        public static string DatabaseFolder
        {
            get
            {
                string directory = Path.Combine(Base, "database");
                // Each read checks the folder and creates it if it is missing.
                if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                return directory;
            }
        }

        /// <summary>
        /// For example, name "build" gives build.txt inside the Log folder.
        /// </summary>
        public static string Logfile(string name)
        {
            return Path.Combine(Log, name + ".txt");
        }

        public static string HelpFile
        {
            get
            {
                // Until a .chm is found, the value stays "" and the folder is searched again on
                // the next read.
                if (string.IsNullOrWhiteSpace(m_helpfile))
                {
                    var files = Directory.GetFiles(Help, "*.chm");
                    // Takes the first file GetFiles reports, so with several .chm files the choice
                    // follows that order.
                    if (files.Count() > 0) m_helpfile = files[0];
                }
                return m_helpfile;
            }
        }

        #region private - GetPath

        private static string m_helpfile = "";

        private static string GetPath(string path)
        {
            return GetPath(new[] {path});
        }

        private static string GetPath(string[] paths)
        {
            try
            {
                var directory = Path.Combine(Base, Path.Combine(paths));
                if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                return directory;
            }
            catch (Exception ex)
            {
                Program.Log(ex);
            }
            // On any failure the error is logged and the path becomes "", so the field that asked
            // for it holds "".
            return "";
        }

        #endregion

        #region private - Base

        /// <summary>
        /// Declared above the path fields, so its "" is set before their initialisers call Base;
        /// Base then fills it and nothing resets it.
        /// </summary>
        private static string _base = "";

        public static string Base
        {
            get
            {
                // Built once as LocalApplicationData\iEA_dev\ followed by Program.Platform.
                if (string.IsNullOrEmpty(_base))
                    _base = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "iEA_dev", Program.Platform);
                return _base;
            }
        }

        #endregion

        public static string Compiler = GetPath("tools");
        public static string Image = GetPath("images");
        public static string Log = GetPath("logs");
        public static string Elements = GetPath("elements");
        public static string Help = GetPath("help");
        public static string Tools = GetPath("tools");
        /// <summary>
        /// All three SQL paths are the same database folder, read once at class initialisation.
        /// </summary>
        public static string SqlPlatform = DatabaseFolder;
        public static string SqlConfiguration = DatabaseFolder;
        public static string SqlLanguage = DatabaseFolder;
        public static string Translations = GetPath("translations");
    }

    #endregion
}
