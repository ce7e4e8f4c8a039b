/*
 * Turns the XML of a trading system into ITL lines and parses such lines into model objects.
 * cItlEngine.GetItlList finds each FUNCTION element and walks its node tree depth first. It writes
 * a BEGIN line before each element's children and a TERMINATE line after them, so the lines nest
 * like the XML. ItlData parses one colon-separated line, and SetDtoElement uses the line's guid to
 * load the element, variable or function and its dependencies from the platform database. ITL_DEFS
 * holds the separators and keywords that both the writing and the parsing depend on.
 */
using MT4.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace BLL.Engines
{
    /// <summary>
    /// 
    /// </summary>
    internal class ElementItl
    {
        /// <summary>
        /// One guid's record in the table that BuildElementItl fills: the XML node name, the guid
        /// and the value attribute.
        /// </summary>
        public string Name = string.Empty;
        public string Guid = string.Empty;
        public string Value = string.Empty;

        public ElementItl(string guid, string value)
        {
            Guid = guid;
            Value = value;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class ItlData
    {
        /// <summary>
        /// Static, so every instance shares it; only the parameterless constructor creates it.
        /// </summary>
        private static List<dtoElement> m_predefinedFunctions;

        public string Command = "none"; // Begin , Terminater 
        public string Type = "none";    // Element / Link
        public string Name = string.Empty;
        public string Guid = string.Empty;
        public string Value = string.Empty;
        public dtoElement Element = null;
      
        /// <summary>
        /// Each SetDtoElement call appends to this list and nothing clears it, so running
        /// SetDtoElement twice for one guid lists the dependencies twice.
        /// </summary>
        public List<dtoElement> Dependencies = new List<dtoElement>();

        public string RowType = "none";    // Null/Var/Function
        public string LinkName = string.Empty;
        public bool Entry = false;

        // Database private
        private string ElementType = "";

        /// <summary>
        /// 
        /// </summary>
        public ItlData()
        {
            if (m_predefinedFunctions == null)
            {
                m_predefinedFunctions = new List<dtoElement>();
            }
        }

        /// <summary>
        ///  BEGIN  : Element : EMA : D12B6E83 and enddata by Autor , id
        ///  TERMINATE : Element : EMA : D12B6E83 and enddata by Autor
        ///  RowData : Row : Element : 1,True
        /// </summary>
        /// <param name="itlLine"></param>
        public ItlData(string itlLine)
        {
            // Worked trace: GetLine plus the BEGIN prefix gives "BEGIN:logic:Cross:ABC:entry";
            // splitting on ':' yields five parts, so Command is "begin", Type "logic" becomes
            // "element", Name is "Cross", Guid is "ABC" and Entry is true.
            string[] parts = itlLine.Split(ITL_DEFS.CSEP);

            // A line with fewer than two fields keeps every default and skips the database lookup.
            if (parts.Count() < 2) return;

            Command = parts[0].Trim().ToLower();
            Type = parts[1].Trim().ToLower();

            // Any type other than none, row or link is treated as an element, because element
            // lines carry their real type in this field.
            if (Type != "none" && Type != "row" && Type != "link")
                Type = "element";

            if (Type == "row")
            {
                // Row and link lines keep only their third field, lower-cased; they set no guid,
                // so SetDtoElement loads nothing for them.
                if (parts.Count() > 2)
                    RowType = parts[2].Trim().ToLower();
            }
            else if (Type == "link")
            {
                if (parts.Count() > 2)
                    LinkName = parts[2].Trim().ToLower();
            }
            else // Element
            {
                // Name and guid need at least four fields; with fewer, both stay empty.
                if (parts.Count() >= 4)
                {
                    Name = parts[2].Trim();
                    Guid = parts[3].Trim();
                }

                if (parts.Count() >= 5)
                {
                    // The fifth field is trimmed and compared without regard to case, so "Entry"
                    // also counts.
                    if (parts[4].ToLower().Trim() == "entry")
                        Entry = true;
                }
            }

            SetDtoElement();
        }

        /// <summary>
        /// 
        /// </summary>
        public ItlData SetDtoElement(string guid="")
        {
            // A non-empty argument replaces the current guid and an empty one keeps it, so the
            // method can be rerun with a new guid or called plainly after parsing.
            if (!string.IsNullOrEmpty(guid)) Guid = guid;

            // With no guid nothing is loaded and Element stays null.
            if (!string.IsNullOrEmpty(Guid))
            {
                using (PlatformDAL<Element> pdal = new PlatformDAL<Element>())
                {
                    // Get ElementType
                    Element element = pdal.Table.Where(el => el.ElementGuid == Guid).FirstOrDefault();

                    if (element != null)
                    {
                        // ElementType chooses the table to load from below; a dependency guid that
                        // the table does not hold is skipped.
                        ElementType = element.Type;
                        foreach(Dependency x in element.Dependencies)
                        {
                            Element dependency = pdal.Table.Where(el => el.ElementGuid == x.DependencyGuid).FirstOrDefault();
                            if (dependency != null)
                            {
                                dtoElement d = new dtoElement("");
                                d.Set(dependency);
                                Dependencies.Add(d);
                            }
                        }
                    }
                }

                // An unfound guid leaves ElementType empty and falls through to the default case.
                switch (ElementType)
                {
                    case "start":
                    case "logic":
                        using (PlatformDAL<Element> pdal = new PlatformDAL<Element>())
                        {
                            Element element = pdal.Table.Where(el => el.ElementGuid == Guid).FirstOrDefault();

                            if (element != null)
                            {
                                Element = new dtoElement("");
                                Element.Set(element);
                            }
                        }
                        break;
                    case "variable":
                    case "end":
                        using (PlatformDAL<Variable> pdal = new PlatformDAL<Variable>())
                        {
                            Variable variable = pdal.Table.Where(el => el.ElementGuid == Guid).FirstOrDefault();

                            // Variables and end markers come from the Variable table instead of
                            // the Element table.
                            if (variable != null)
                                Element = new dtoVariable(variable, variable.ElementGuid);
                        }
                        break;
                    case "system":
                    case "function":
                    case "function-drawing":
                    case "function-mql":
                    case "function-platform":
                    case "function-icustom":
                    case "loop":
                        dtoFunction dtofunction = null ;
                        using (PlatformDAL<MT4.Model.Function> pdal = new PlatformDAL<MT4.Model.Function>())
                        {
                            MT4.Model.Function function = pdal.Table.Where(el => el.ElementGuid == Guid).FirstOrDefault();

                            if (function != null)
                            {
                                dtofunction = new dtoFunction(function, function.ElementGuid);

                                // If entry point is read from predefined library
                                if (function.EntryPoint)
                                {
                                    MT4.Model.Function predefinedEntry = pdal.Table.Where(el => el.bEntryPoint > 0 && el.Author != "user").FirstOrDefault();
                                    if (predefinedEntry != null)
                                    {
                                        dtofunction.Name = predefinedEntry.Name;
                                        dtofunction.ReturnType = predefinedEntry.ReturnType;
                                        dtofunction.CodeType = predefinedEntry.CodeType;
                                        if (predefinedEntry.Parameters != null && predefinedEntry.Parameters.Count > 0)
                                            dtofunction.Parameters = predefinedEntry.Parameters.ToList().ConvertAll(x => new dtoVariable(x, ""));

                                        if (predefinedEntry.Dependencies != null && predefinedEntry.Dependencies.Count > 0)
                                        {
                                            foreach (MT4.Model.Dependency dependency in predefinedEntry.Dependencies)
                                            {
                                                dtofunction.Dependencies.Add(new dtoDependency().Set(dependency));
                                            }
                                        }
                                    }
                                }


                               Element = dtofunction;
                            }
                        }
                        break;
                    default:
                        // Types registered with the extension service load exactly like logic
                        // elements; any other type is only logged, and Element stays null.
                        if (MT4.Engines.ExtensionService.Contains(ElementType)) goto case "logic";
                        Utils.Log("unsupported element type: " +  ElementType + " for guid: " + Guid);
                        break;
                }
            }
            // Returns this so that a caller can chain after setting a guid.
            return this;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class cItlEngine : EngineBase
    {
        #region Constructors

        public cItlEngine(IProgress<BuildProgress> progress, int startStep, int endStep)
            : base(progress, startStep, endStep)
        { }

        #endregion

        #region Core Functions

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public List<string> GetItlList(string xml)
        {
            // Maps each guid to an ElementItl, filled as a side effect while nodes are read, and
            // shared by every function in this XML.
            Hashtable ecodetable = new Hashtable();

            List<string> lines = new List<string>();

            // Null or empty XML gives an empty list.
            if (String.IsNullOrEmpty(xml)) return lines;

            try
            {
                using (TextReader sr = new StringReader(xml))
                {
                    XmlTextReader reader = new XmlTextReader(sr);
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    // Whitespace nodes are skipped, and no external entities or schemas are
                    // fetched.
                    reader.XmlResolver = null;

                    // ReadToFollowing moves to the next FUNCTION element, Read steps past it, and
                    // the loop stops once the input is exhausted.
                    do
                    {
                        if (reader.ReadToFollowing("FUNCTION"))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string guid = reader.GetAttribute(XML_DEFS.GUID);
                                // Each function hands the whole XML text to ReadXml, which parses
                                // it again and adds only that function's lines, so the lines
                                // follow the order of the FUNCTION elements.
                                ReadXml(xml, guid, ref ecodetable, ref lines);
                            }
                        }
                    }
                    while (reader.Read());

                    reader.Close();
                }

            }
            catch (Exception ex)
            {
                // When we catch invalid ecodes we provide extende log information               
                int errorLine = -1;
                int pos = -1;              

                // Only encoding errors get the extra detail: the line and position numbers are cut
                // out of the exception's message text.
                if (ex.Message.StartsWith("Invalid character in the given encoding"))
                {
                    string LineMatch = "Line ";
                    int end;
                    int start = ex.Message.IndexOf(LineMatch);
                    if (start > 0)
                    {
                        start = start + LineMatch.Length;
                        end = ex.Message.IndexOf(',', start);
                        if (end > 0)
                        {
                            errorLine = Convert.ToInt32(ex.Message.Substring(start, end - start).Trim());
                        }
                    }

                    LineMatch = " position ";
                    start = ex.Message.IndexOf(LineMatch);
                    if (start > 0)
                    {
                        start = start + LineMatch.Length;
                        end = ex.Message.IndexOf('.', start);
                        if (end > 0)
                        {
                            pos = Convert.ToInt32(ex.Message.Substring(start, end - start).Trim());
                            pos--; // Due to the XML pos begins with 0
                        }
                    }
                }
  
                string ch = string.Empty;
                // The XML is read again line by line up to the failing line to pick out the bad
                // character; a position past the end of that line leaves ch empty.
                if (errorLine >= 0 && pos >= 0)
                {
                    TextReader tr = new StringReader(xml);
                    
                    int line = 1;

                    while (line <= errorLine)
                    {
                        string strLine = tr.ReadLine();
                        if (line == errorLine)
                        {
                            if (pos < strLine.Length) ch = strLine[pos].ToString();
                            break;
                        }
                        line++;
                    }

                    tr.Close();
                }

                Log(ex);
                // Logs the whole XML together with the character; lines gathered before the
                // failure are still returned.
                Log(xml + Environment.NewLine + _T("Invalid character is") + "[" + ch + "]");
            }

            return lines;
        }

        #endregion

        #region ITL Functions

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="parentGuid"></param>
        /// <param name="ecodetable"></param>
        /// <param name="lines"></param>
        private void ReadXml(string xml, string parentGuid, ref Hashtable ecodetable, ref List<string> lines)
        {
            try
            {
                // Parses its own copy of the XML on each call; any failure is logged and keeps the
                // lines already added.
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml);

                // Starts at the first child of the document's first node and walks its siblings,
                // so only nodes at that level are matched against the guid.
                XmlNode current = doc.FirstChild.FirstChild; // Functions

                do
                {
                    // We may have all the nodes
                    string guid = GetGuid(current);

                    // Only a node whose guid equals parentGuid is expanded; all others are passed
                    // over.
                    if (guid == parentGuid)
                        ReadNodeRecursive(current, parentGuid, ref ecodetable, ref lines);

                    current = current.NextSibling;

                } while (current != null);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlnode"></param>
        /// <param name="parentGuid"></param>
        /// <param name="ecodetable"></param>
        /// <param name="lines"></param>
        private void ReadNodeRecursive(XmlNode xmlnode, string parentGuid, ref Hashtable ecodetable, ref List<string> lines)
        {
            // Each line is written twice, with BEGIN before the children and TERMINATE after them,
            // so the nesting can be rebuilt; a node that gives no line adds no markers, but its
            // children are still visited.
            string line = string.Empty;

            string guid = GetGuid(xmlnode);

            // The entry flag is set for the function's own node and for any descendant that
            // carries the same guid.
            if (xmlnode.NodeType == XmlNodeType.Element)
                line = GetItl(xmlnode, guid == parentGuid, ref ecodetable);

            if (!string.IsNullOrEmpty(line))
                lines.Add(ITL_DEFS.BEGIN + ITL_DEFS.SEP + line);
            
            // Child Nodes
            foreach (XmlNode node in xmlnode.ChildNodes)
                ReadNodeRecursive(node, parentGuid, ref ecodetable, ref lines);

            if (!string.IsNullOrEmpty(line))
                lines.Add(ITL_DEFS.TERMINATE + ITL_DEFS.SEP + line);
        }

        /// <summary>
        /// Build the command line
        /// </summary>
        /// <param name="xmlnode"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string GetItl(XmlNode xmlnode, bool entry, ref Hashtable ecodetable)
        {
            // BuildElementItl records the node in the guid table and returns NONAME, so the text
            // always comes from GetLine.
            string line = BuildElementItl(xmlnode, ref ecodetable);

            if (line == ITL_DEFS.NONAME)
                line = GetLine(xmlnode, entry);

            return line;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlnode"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string GetLine(XmlNode xmlnode, bool entry)
        {
            string Name = string.Empty;
            string Type = string.Empty;
            string Guid = string.Empty;

            // Get Attributes
            foreach (XmlAttribute attribute in xmlnode.Attributes)
            {
                // When both a link-number and a name attribute are present, the one that comes
                // later on the element wins.
                if (attribute.Name == XML_DEFS.LINKNUMBER)
                    Name = attribute.Value;
                if (attribute.Name == XML_DEFS.NAME)
                    Name = attribute.Value;
                if (attribute.Name == XML_DEFS.TYPE)
                    Type = attribute.Value;
                if (attribute.Name == XML_DEFS.GUID)
                {
                    Guid = attribute.Value;
                    // Appending ":entry" adds a fifth field, which ItlData turns into Entry =
                    // true.
                    if (entry) Guid += ":entry";
                }
            }

            // <line ln="127"/>
            if (string.IsNullOrEmpty(Type)) Type = xmlnode.Name; // If not type it should be a line

            // Because the type falls back to the node name, an element always yields at least its
            // type; e.g. an element named line with no type attribute gives "line:" plus the name
            // and guid fields, left empty when absent.
            if (!string.IsNullOrEmpty(Type) || !string.IsNullOrEmpty(Name))
                return Type + ITL_DEFS.SEP + Name + ITL_DEFS.SEP + Guid;
            else
                return string.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        private string BuildElementItl(XmlNode node, ref Hashtable table)
        {
            string name = string.Empty;
            string guid = string.Empty;
            string value = string.Empty;
            string nodename = string.Empty;

            if (!string.IsNullOrEmpty(node.Name))
                nodename = node.Name;
            
            // Get Attributes
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == XML_DEFS.NAME)
                    name = attribute.Value;
                if (attribute.Name == XML_DEFS.GUID)
                    guid = attribute.Value;
                if (attribute.Name == XML_DEFS.VALUE)
                    value = attribute.Value;
                if (attribute.Name == XML_DEFS.GUID)
                    guid = attribute.Value;
            }

            // Store Name in table
            ElementItl elementItl = null;

            // Only the first node seen with a given guid is stored; later nodes with that guid
            // leave the entry unchanged, and nodes without a guid are not stored.
            if (!string.IsNullOrEmpty(guid))
            {
                if (table.Contains(guid))
                    elementItl = table[guid] as ElementItl;
                else
                {
                    elementItl = new ElementItl(guid, value);
                    elementItl.Guid = guid;
                    elementItl.Name = nodename;
                    elementItl.Value = value;
                    table.Add(guid, elementItl);
                }
            }

            return ITL_DEFS.NONAME;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string GetGuid(XmlNode node)
        {
            // Returns the first guid attribute, or the empty string when the node has none.
            string Guid = string.Empty;

            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == XML_DEFS.GUID)
                {
                    Guid = attribute.Value;
                    break;
                }
            }

            return Guid;
        }

        #endregion
    }

    /// <summary>
    /// 
    /// </summary>
    public static class ITL_DEFS
    {
        /// <summary>
        /// Lines are joined with SEP and split on CSEP, so the two must stay the same character; a
        /// colon inside a name or guid would shift every later field.
        /// </summary>
        public static Char CSEP = ':';
        public static string SEP = CSEP.ToString();
        public static string START = "START";
        public static string END = "END";
        public static string SPACE = " ";
        public static string OPENP = "OPENP";
        public static string CLOSEP = "CLOSEP";
        public static string OPENB = "OPENB";
        public static string CLOSEB = "CLOSEB";
        public static string RETURN = "RETURN";
        public static string TRUE = "True";
        public static string FALSE = "False";

        public static string ELSE = "ELSE";
        public static string ROW = "ROW";
        public static string LINK = "LINK";
        /// <summary>
        /// Returned by BuildElementItl to signal that the line must be built by GetLine.
        /// </summary>
        public static string NONAME = "NONAME";
        public static string NL = "\n";
        public static string BEGIN = "BEGIN";
        public static string TERMINATE = "TERMINATE";

        public static string INDENT = "      ";
    }
}
