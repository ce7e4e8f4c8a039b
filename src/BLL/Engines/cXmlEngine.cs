/*
 * Exports a function's flow diagram as an XML fragment. GetXml loads the stored drawing into a
 * diagram and writes a root element plus a FUNCTION element carrying the function's attributes.
 * XmlMapRecursive then walks the diagram from its start node. Each table node becomes an element
 * named after its element type, each table row a ROW, and each outgoing link of that row a LINK
 * containing the node it leads to. Links are visited in the numeric order of their text, and
 * element data are read from the platform database by the guid in each node's tag.
 */
namespace BLL.Engines
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Data;
    using System.IO;
    using System.Xml;
    using System.Text;
    using System.Windows.Forms;
    using MindFusion.Diagramming;
    using System.Linq;
    using MT4.Model;
    using UxDto;

    public class cXmlEngine : EngineBase
    {
        public cXmlEngine(IProgress<BuildProgress> iProgress, int startStep, int endStep)
            : base(iProgress, startStep, endStep)
        {

        }


        #region XML Methods

        public string GetXml(dtoFunction dtoFunc)
        {
            Log(DateTime.Now, _T("Start XML") + ": " + dtoFunc.Name, false, false);

            MindFusion.Diagramming.Diagram diagram = new MindFusion.Diagramming.Diagram();
            // The drawing bytes are decoded as ASCII before loading. With a missing or empty
            // drawing the diagram stays empty, so no start node will be found.
            if (dtoFunc.DrawingXml != null && dtoFunc.DrawingXml.Length > 0)
                diagram.LoadFromString(System.Text.Encoding.ASCII.GetString(dtoFunc.DrawingXml));

            StringBuilder sb = new StringBuilder();
            try
            {

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = Encoding.GetEncoding("ISO-8859-1");
                settings.ConformanceLevel = ConformanceLevel.Fragment;

                // Passed as null so that XmlMapRecursive searches the diagram for the start node
                // itself.
                TableNode seed = null;
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    writer.WriteStartElement(XML_DEFS.E_ROOT);// Root node

                    writer.WriteStartElement(XML_DEFS.FUNCTION);
                    WriteElement(dtoFunc, seed, writer);
                    XmlMapRecursive(ref diagram, seed, writer);
                    writer.WriteEndElement();

                    writer.WriteEndElement();

                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception exp)
            {
                // Any failure is logged instead of thrown, and whatever text reached the builder
                // is returned.
                Log(exp);
            }

            Log(DateTime.Now, _T("End Xml") + ": " + dtoFunc.Name, false, false);
            return sb.ToString();
        }

        private void XmlMapRecursive(ref MindFusion.Diagramming.Diagram diagram, TableNode seed, XmlWriter writer)
        {

            // With no seed given, the first table node whose caption is "start" (any case,
            // ignoring outer spaces) becomes the root of the walk.
            if (seed == null)
            {
                foreach (DiagramNode node in diagram.Nodes)
                {
                    if (node is TableNode)
                    {
                        TableNode seedNode = node as TableNode;
                        if (seedNode.CaptionPlainText.ToLower().Trim() == "start")
                        {
                            seed = node as TableNode;
                            break;
                        }

                    }
                }

            }
            if (seed == null)
            {
                Log("Can not find start element on " + diagram.Tag.ToString(), false);
                return;
            }

            dtoElement element = null;
            using (PlatformDAL<MT4.Model.Element> pdal = new PlatformDAL<MT4.Model.Element>())
            {
                // A node's tag holds either the element guid as text or a uxDtoTagType carrying
                // it.
                string guid = seed.Tag.ToString();
                if (seed.Tag is uxDtoTagType)
                    guid = (seed.Tag as uxDtoTagType).ElementGuid;
                var elm = pdal.Table.Where(el => el.ElementGuid == guid).FirstOrDefault();
                if (elm != null)
                {
                    element = new dtoElement(elm.ElementGuid);
                    element.Set(elm);
                }
            }
            // An unknown guid ends this branch. Nothing is written for the node, so the enclosing
            // LINK stays empty.
            if (element == null)
            {
                // failed to retrieve element
                Log("element not found:" + seed.Caption, false);
                return;
            }

            // The XML element is named after the element's type, such as <logic>, so the type text
            // must be a valid XML name or the writer throws.
            writer.WriteStartElement(element.Type);
            WriteElement(element, seed, writer);

            // Each row becomes a ROW named by the text in its cell at column index 2. LOGICNAME
            // carries the element's name only for logic elements and is empty otherwise.
            for (int ct = 0; ct < seed.RowCount; ct++)
            {
                writer.WriteStartElement(XML_DEFS.E_ROW);
                writer.WriteAttributeString(XML_DEFS.ROWNAME, seed[2, ct].Text);
                if (element != null)
                {
                    if (element.Type.ToLower() == "logic")
                        writer.WriteAttributeString(XML_DEFS.LOGICNAME, element.Name);
                    else
                        writer.WriteAttributeString(XML_DEFS.LOGICNAME, string.Empty);
                }
                DiagramLinkCollection Links = seed.Rows[ct].OutgoingLinks;

                // Visited nodes are not tracked, so a node reached through several links is
                // written again under each of them.
                Links = SortLinks(Links);
                foreach (DiagramLink link in Links)
                {
                    writer.WriteStartElement(XML_DEFS.E_LINK);

                    writer.WriteAttributeString(XML_DEFS.LINKNUMBER, link.Text);

                    if (link.Destination != null && link.Destination is TableNode)
                        XmlMapRecursive(ref diagram, (TableNode)link.Destination, writer);

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Based on the value of each link, SEND .Text property
        /// sort into order.  Values are in string format so 
        /// we have to sort them as integers.
        /// </summary>
        /// <param name="links"></param>
        /// <returns></returns>
        private DiagramLinkCollection SortLinks(DiagramLinkCollection links)
        {
            // Empty link text counts as 1, and a number already taken moves to the next free one,
            // so every link keeps a place. For example, texts "2", "", "1" map to 2, 1 and then 3
            // (1 and 2 are taken), giving the order "", "2", "1".
            SortedList sl = new SortedList();
            DiagramLinkCollection sortedLinks = new DiagramLinkCollection();

            foreach (DiagramLink dl in links)
            {
                int linkNumber = 1;
                if (!string.IsNullOrEmpty(dl.Text))
                    linkNumber = Convert.ToInt32(dl.Text.Trim());
                while (sl.ContainsKey(linkNumber)) linkNumber++;
                sl.Add(linkNumber, dl);
            }

            for (int ct = 0; ct < sl.Count; ct++)
            {
                sortedLinks.Add((DiagramLink)sl.GetByIndex(ct));
            }

            return sortedLinks;
        }

        private void WriteElement(dtoElement dtoEle, TableNode node, XmlWriter writer)
        {
            List<NVP> attribs = GetAttributes(dtoEle, node);
            foreach (NVP nvp in attribs)
                writer.WriteAttributeString(nvp.Name, nvp.Value);
        }

        /// <summary>
        /// Every element gets the same five attributes, and VALUE is always empty.
        /// </summary>
        private List<NVP> GetAttributes(dtoElement dtoEle, TableNode node)
        {
            List<NVP> attribs = new List<NVP>();
            attribs.Add(new NVP(XML_DEFS.NAME, dtoEle.Name));
            attribs.Add(new NVP(XML_DEFS.VERSION, dtoEle.Version));
            attribs.Add(new NVP(XML_DEFS.TYPE, dtoEle.Type));
            attribs.Add(new NVP(XML_DEFS.GUID, dtoEle.ElementGuid));
            attribs.Add(new NVP(XML_DEFS.VALUE, ""));
            return attribs;
        }


        #endregion
    }

    /// <summary>
    /// Name and Value call ToString on the stored strings, so a null name or value passed in makes
    /// them throw.
    /// </summary>
    public class NVP
    {
        private Pair m_pair = null;

        public NVP(string name, string value)
        {
            m_pair = new Pair(name, value);
        }

        public string Name
        {
            get { return m_pair.First.ToString(); }
        }

        public string Value
        {
            get { return m_pair.Second.ToString(); }
        }
    }


    #region XML Defs


    public class Pair
    {
        public Pair(string first, string second)
        {
            First = first;
            Second = second;
        }
        public string First;
        public string Second;
    }

    /// <summary>
    /// ROWNAME and NAME share the text "NAME", so rows and elements use the same attribute name.
    /// </summary>
    static public class XML_DEFS
    {
        // Nodes
        static public string E_ROOT = "XML_ROOT";
        static public string E_LINK = "LINK";
        static public string E_ROW = "ROW";
        // Attributes
        static public string ROWNAME = "NAME";
        static public string LOGICNAME = "LOGICNAME";
        static public string LINKNUMBER = "LINKNUMBER";
        static public string NAME = "NAME";
        static public string TYPE = "TYPE";
        static public string VERSION = "VERSION";
        static public string FUNCTION = "FUNCTION";
        static public string GUID = "GUID";
        static public string VALUE = "VALUE";
    }

    #endregion XML Defs
}
