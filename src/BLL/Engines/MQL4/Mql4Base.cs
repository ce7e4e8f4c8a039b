/*
 * Wraps a diagram element (dtoElement) for MQL4 code generation. It keeps the element's name,
 * type, guid and an editable comment, and parses each of the element's dependencies into a
 * DependencyData record when it is built. Convert picks the wrapper subclass from the element's
 * type string. DependencyData splits the packed Type and Data strings of a dependency into
 * separate properties, such as TagName and Template, which Mql4Function reads when it inserts
 * calls into function code.
 */
namespace BLL.Engines.Mql4
{
    using System.Collections.Generic;
    using System.Linq;
    using UxDto;

    /// <summary>
    /// Mql4 Element Wrapper
    /// </summary>
    public class Mql4Base
    {
        protected List<Mql4Base> m_dependencies = new List<Mql4Base>();
        private dtoElement m_baseElement = null;
        private string m_comment = "";
        protected string m_generatedMql = "";
        private List<DependencyData> m_dependentData = new List<DependencyData>();

        public Mql4Base(dtoElement element)
        {
            m_baseElement = element;
            // Comment starts as the element's own comment. Mql4Branch later appends warnings to
            // this copy, not to the element.
            m_comment = m_baseElement.Comment;

            // element.Dependencies must not be null; each entry is parsed once here, in stored
            // order.
            foreach (dtoDependency depen in element.Dependencies)
            {
                DependentData.Add(new DependencyData(depen));
            }
        }

        /// <summary>
        /// Convert an element to an Mql4 expression / Block of code
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected Mql4Base Convert(dtoElement element)
        {
            Mql4Base ele = null;

            // Matching is exact and case-sensitive, and both "variable" and "end" map to
            // Mql4Variable. Any unlisted type is logged and null is returned, so callers must
            // check the result.
            switch (element.Type)
            {
                case "start":
                case "logic":
                    ele = new Mql4Base(element);
                    break;
                case "variable":
                case "end":
                    ele = new Mql4Variable(element);
                    break;
                case "system":
                case "function":
                case "function-drawing":
                case "function-mql":
                case "function-platform":
                case "function-icustom":
                    ele = new Mql4Function(element);
                    break;
                default:
                    Utils.Log("unsupported element type: " + element.Type + " for guid: " + element.ElementGuid);
                    break;
            }
            return ele;
        }

        #region Properties

        public List<DependencyData> DependentData
        {
            get { return m_dependentData; }
           
        }
        public string Comment
        {
            get { return m_comment; }
            set { m_comment = value; }
        }

        public string AutoComment
        {
            // Builds a one-line MQL comment such as "//logic Entry" from the type and name, with
            // no trailing newline.
            get { return "//" + m_baseElement.Type + " " + m_baseElement.Name; }
        }

        public string _T(string text)
        {
            return Utils._T(text, "");
        }

        public string Name
        {
            get { return m_baseElement.Name; }
        }

        public string ElementType
        {
            get { return m_baseElement.Type; }
        }

        /// <summary>
        /// The property is not virtual, so a Mql4Function seen through a Mql4Base reference still
        /// reports an empty string here.
        /// </summary>
        public string CodeType
        {
            get { return ""; }
        }

        public string Guid
        {
            get { return m_baseElement.ElementGuid; }
        }

        /// <summary>
        /// Reads and writes m_generatedMql. Mql4Function hides this property with a getter that
        /// returns its MQL text, so the value read depends on the reference type used.
        /// </summary>
        public string GeneratedCode
        {
            get { return m_generatedMql; }
            set { m_generatedMql = value; }
        }
        #endregion
    }

    /// <summary>
    /// Holds one parsed dependency of an element. Properties with no matching input stay null.
    /// </summary>
    public class DependencyData
    {
        public DependencyData(dtoDependency dtoDep)
        {
            Name = dtoDep.Name;
            ElementGuid = dtoDep.ElementGuid;
            DependencyGuid = dtoDep.DependencyGuid;             
            // Type is: E:D, where E=ElementType, D=DataType eg variable:double, eg function: system
            if (!string.IsNullOrWhiteSpace(dtoDep.Type))
            {
                // Split always yields at least one part, so ElementType is set whenever Type is
                // not blank, while DataType is set only when a colon is present. For example,
                // "variable:double" gives ElementType "variable" and DataType "double", and
                // "system" leaves DataType null.
                string[] elements = dtoDep.Type.Split(':');
                if (elements.Count() >= 1)
                    ElementType = elements[0].Trim();
                
                if (elements.Count() >= 2)
                    DataType = elements[1].Trim();

            }
            // the data holds the tag and the template
            // the template determines how variables are used if required on a custom 
            // eg indicator, or if the name of tag does not match the function name

            if (!string.IsNullOrWhiteSpace(dtoDep.Data))
            {
                // Data is a '|'-separated list of key=value pairs. Keys match by case-insensitive
                // prefix, a later pair with the same key overwrites an earlier one, and unknown
                // keys are ignored. Only the text between the first and second '=' is kept, and a
                // pair without '=' sets its property to an empty string. For example,
                // "tag=X|value=5" sets TagName "X" and Value "5".
                string[] ds = dtoDep.Data.Split('|');
                foreach (string d in ds)
                {
                    if (d.ToLower().StartsWith("value"))
                    {
                        string[] elements = d.Split('=');
                        Value = (elements.Count() < 2) ? "" : elements[1].Trim();
                    }
                    else if (d.ToLower().StartsWith("tag"))
                    {
                        string[] elements = d.Split('=');
                        TagName = (elements.Count() < 2) ? "" : elements[1].Trim();
                    }
                    else if (d.ToLower().StartsWith("template"))
                    {
                        string[] elements = d.Split('=');
                        Template = (elements.Count() < 2) ? "" : elements[1].Trim();
                    }
                    else if (d.ToLower().StartsWith("comment"))
                    {
                        string[] elements = d.Split('=');
                        Comment = (elements.Count() < 2) ? "" : elements[1].Trim();
                    }
                }
            }
        }

        public string ElementGuid { get; set; }
        public string DependencyGuid { get; set; }
        public string DataType { get; set; }
        public string ElementType { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
        public string Value { get; set; }
        public string TagName { get; set; }
        public string Template { get; set; }
        public string Comment { get; set; }

        public override string ToString()
        {
            return Name + ":" + Comment;
        }

    }
}
