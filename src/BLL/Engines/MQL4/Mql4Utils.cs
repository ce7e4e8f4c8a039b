/*
 * Hands out generated variable names from two static lists shared by every caller, and shortens
 * MQL-like type names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BLL.Engines.Mql4
{
    public static class Mql4Utils
    {

        private static List<string> _nextNames = new List<string>();
        private static List<Tuple<string, string>> _globalNames = new List<Tuple<string, string>>();

        public static string GetNextName(string basename)
        {
            int i = 0;
            // Numbering starts at 1: the first call for "x" returns "x1". The next call finds "x1"
            // taken, adds it again, and returns "x2".
            while (_nextNames.Contains(basename + (++i).ToString()))
                _nextNames.Add(basename + i.ToString());
            _nextNames.Add(basename + i.ToString());

            return basename + i.ToString();
        }

        public static string GetGlobalName(string basename)
        {
            Tuple<string, string> global = _globalNames.Where(i => i.Item1 == basename).FirstOrDefault();

            if (global != null)
                return global.Item2;
            else
            {
                // The first request for a base name appends six characters of a new GUID; later
                // requests reuse that mapping.
                string globalName = basename + Guid.NewGuid().ToString().Substring(0, 6);
                _globalNames.Add(new Tuple<string, string>(basename, globalName));
                return globalName;
            }
        }

        public static string GetMql4DataType(string type)
        {
            string dataType = type.ToLower().Trim();

            // Only the "int" and "bool" prefixes are shortened, so "integer" becomes "int"; other
            // types come back unchanged and not lowercased.
            if (dataType.StartsWith("int"))
                return "int";
            else if (dataType.StartsWith("bool"))
                return "bool";
            else
                return type;
        }
    }
}
