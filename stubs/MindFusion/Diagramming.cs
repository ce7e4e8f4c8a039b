// Stand-in for MindFusion.Diagramming, the diagram library the drawings are stored with (a commercial
// library that cannot be had here): the types the XML engine walks, read from a plain XML format of
// its own. A drawing (Function.DrawingXml) is:
//
//   <Diagram Tag="main">
//     <Node Id="n1" Caption="Start" Tag="{element guid}">
//       <Row><Cell /><Cell /><Cell>True</Cell></Row>      (one Row per table row, its Cells by column)
//     </Node>
//     <Link From="n1" Row="0" To="n2" Text="1" />         (from a row of one node to another node)
//   </Diagram>
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MindFusion.Diagramming
{
    public class Diagram
    {
        public List<DiagramNode> Nodes = new List<DiagramNode>();

        public object Tag { get; set; }

        /// <summary>
        /// Reads the nodes, their rows and cells, and the links of a drawing.
        /// </summary>
        public void LoadFromString(string xml)
        {
            var root = XElement.Parse(xml);
            Tag = (string)root.Attribute("Tag") ?? "";
            var byId = new Dictionary<string, TableNode>();
            Nodes.Clear();
            foreach (var node in root.Elements("Node"))
            {
                var table = new TableNode { Caption = (string)node.Attribute("Caption") ?? "", Tag = (string)node.Attribute("Tag") };
                foreach (var row in node.Elements("Row"))
                    table.Rows.Add(new TableNode.Row { Cells = row.Elements("Cell").Select(c => new TableNode.Cell { Text = c.Value }).ToList() });
                byId[(string)node.Attribute("Id")] = table;
                Nodes.Add(table);
            }
            foreach (var link in root.Elements("Link"))
            {
                var from = byId[(string)link.Attribute("From")];
                TableNode to;
                byId.TryGetValue((string)link.Attribute("To"), out to);
                from.Rows[(int)link.Attribute("Row")].OutgoingLinks.Add(new DiagramLink { Text = (string)link.Attribute("Text") ?? "", Destination = to });
            }
        }
    }

    public class DiagramNode
    {
        public object Tag { get; set; }
    }

    public class TableNode : DiagramNode
    {
        public class Cell
        {
            public string Text = "";
        }

        public class Row
        {
            public List<Cell> Cells = new List<Cell>();
            public DiagramLinkCollection OutgoingLinks = new DiagramLinkCollection();
        }

        public List<Row> Rows = new List<Row>();

        public string Caption { get; set; }

        public string CaptionPlainText
        {
            get { return Caption; }
        }

        public int RowCount
        {
            get { return Rows.Count; }
        }

        public Cell this[int column, int row]
        {
            get { return column < Rows[row].Cells.Count ? Rows[row].Cells[column] : new Cell(); }
        }
    }

    public class DiagramLink
    {
        public string Text { get; set; }
        public DiagramNode Destination { get; set; }
    }

    public class DiagramLinkCollection : IEnumerable<DiagramLink>
    {
        private readonly List<DiagramLink> _links = new List<DiagramLink>();

        public void Add(DiagramLink link)
        {
            _links.Add(link);
        }

        public IEnumerator<DiagramLink> GetEnumerator()
        {
            return _links.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
