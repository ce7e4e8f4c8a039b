/*
 * Holds one element and collects the variables it needs in a Dependencies list, while MqlPre and
 * MqlPost return empty strings. MqlUtils hands out names made unique by a numeric suffix, tracked
 * in a static list shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLL;

namespace MT4.Engines.Mql4.Mq4Classes
{
    public class MqlMessage
    {
        private dtoElement m_element;
        /// <summary>
        /// Filled only by GetMql, which appends one global string variable per call.
        /// </summary>
        private List<dtoElement> m_dependencies = new List<dtoElement>();

        public MqlMessage(dtoElement element)
        {
            m_element = element;
        }

        public string MqlPre
        {
            get
            {
                return "";
            }
        }

        public string MqlPost
        {
            get
            {
                return "";
            }
        }

        public List<dtoElement> Dependencies
        {
            get { return m_dependencies; }
        }

        private string GetMqlPre()
        {
            string result = "";
            // Each listed type, and any other, leaves result untouched, so the method returns "".
            switch (m_element.Type)
            {
                case "end":
                case "branch":
                case "logic":
                    {

                    }
                    break;
                case "variable":
                case "system":
                case "function":
                case "function-drawing":
                case "function-mql":
                case "function-platform":
                case "function-icustom":
                    {
                    }
                    break;
            }
            return result;
        }

        private string GetMql()
        {
            // The base name is the element's string form with "_msg" appended.
            var name = MqlUtils.GetNextName(m_element + "_msg");
            m_dependencies.Add(new dtoVariable() { Name = name, DataType = "string", Type = "global" });
            return "";
        }

    }

    public static class MqlUtils
    {
        private static List<string> _nextNames = new List<string>();

        public static string GetNextName(string basename)
        {
            // Steps i up from 1 until basename plus i is unused. For example, after "a1" was given
            // out, GetNextName("a") checks "a1" (taken, added again), then "a2" (free), and
            // returns "a2".
            var i = 0;
            while (_nextNames.Contains(basename + ++i)) _nextNames.Add(basename + i);
            _nextNames.Add(basename + i);
            return basename + i;
        }
    }
}
