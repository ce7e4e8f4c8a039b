/*
 * Generates the return statement that ends a function: "return;" when the end variable's data type
 * is void in any case, otherwise "return (" plus its value plus ");".
 */
namespace BLL.Engines.Mql4
{
    using System.Collections.Generic;
    using ExtensionInterfaces;
    using UxDto;

    public class Mql4End : Mql4Base, INativeCode
    {
        private dtoVariable m_variable = null;

        public Mql4End(dtoElement end)
            : base(end)
        {
            // The element must be a dtoVariable; otherwise m_variable is null and Call throws.
            m_variable = end as dtoVariable;
        }

        public List<uxDtoElement> Dependencies
        {
            get { return new List<uxDtoElement>(); }
        }

        public string Declaration
        {
            get { return ""; }
        }

        public string Prototype
        {
            get { return ""; }
        }

        public string Code
        {
            get { return ""; }
        }

        public string Call
        {
            get { return "return " + ((m_variable.DataType.ToLower() == "void") ? "" : "(" + m_variable.Value + ")") + ";"; }
        }

    }
}
