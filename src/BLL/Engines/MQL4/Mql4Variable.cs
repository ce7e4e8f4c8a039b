/*
 * Renders a variable element as MQL4 text: a declaration with optional extern scope and initial
 * value, a plain assignment for Call, and a value expression that can add, subtract or multiply an
 * offset scaled by Point. Designer type names are mapped to MQL4 types, and empty defaults are
 * filled with a per-type value. When SetValue is on, Declaration writes that filled default back
 * into the element, so later reads see it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BLL.Engines.Mql4
{
    using ExtensionInterfaces;
    using UxDto;

    public class Mql4Variable : Mql4Base, INativeCode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="variable"></param>
        public Mql4Variable(dtoElement variable) : base( variable )
        {
            // An element that is not a dtoVariable leaves this null.
            m_variable = variable as dtoVariable;
        }

        public List<uxDtoElement> Dependencies
        {
            get { return new List<uxDtoElement>(); }
        }


        /// <summary>
        /// if true - set assignment in the declaration
        /// </summary>
        public bool SetValue
        {
            get { return m_SetValue; }
            set { m_SetValue = value; }
        }

        /// <summary>
        /// A string variable whose value is not a quoted literal is initialized from DefaultValue
        /// instead, unless the value names another variable in the list. For Value "hello" and
        /// DefaultValue "\"hi\"" on a variable s, the result is "string s = \"hi\";".
        /// </summary>
        public string GetDeclaration(List<Mql4Base> list)
        {
            /// to empty initialize a string we must use these weird directions
            /// a variable MUST have been declared above in order for this to work
            if (m_variable != null && m_variable.VarType != null)
            {
                if (m_variable.DataType.ToLower() == "string")
                {
                    if (!m_variable.Value.StartsWith("\"") || !m_variable.Value.EndsWith("\""))
                    {
                        /// see if value is a string variable
                        if (list.Where(e => e.ElementType.ToLower() == "variable" && e.Name == m_variable.Value).FirstOrDefault() != null)
                        {
                            return Declaration;
                        }
                        // Quotes are stripped from the default and added back, so they are not
                        // doubled.
                        return _declaration + " = \"" + DefaultValue.Trim('"') + "\";";
                    }
                }
            }
            return Declaration;
        }

        public string DefaultValue
        {
            get
            {
                string value = m_variable.DefaultValue;

                // A blank or whitespace-only default falls back to the type default, e.g. "0" for
                // an integer.
                if (value.Trim().ToCharArray().Count() == 0)
                {
                    value = DefaultValueByDataType;
                }

                return value;
            }
        }

        public string Declaration
        {
            get 
            {
                if (!SetValue)
                    return _declaration + ";";
                else
                {
                    // Only a null or empty default is written back; one made of spaces stays
                    // stored, but DefaultValue still replaces it when read.
                    if (string.IsNullOrEmpty(m_variable.DefaultValue))
                        m_variable.DefaultValue = DefaultValueByDataType;

                    return _declaration + " = " + DefaultValue + ";";
                }
            }
        }

        private string _declaration
        {
            get 
            {
                // An extern integer "Period" on the input list gives "extern int Period".
                return Scope + DataType + " " + m_variable.Name;
            }
        }

        public string Scope
        {
            get 
            { 
                string scope = "";

                if (m_variable != null && m_variable.VarType != null)
                {
                    // Both conditions are needed; an extern variable not on the input list is
                    // declared without a scope.
                    if (m_variable.VarType.ToLower() == "extern" && m_variable.bOnInputList)
                        scope = "extern ";
                }

                return scope;
            }
        }

        public string Prototype
        {
            get { return Declaration; }
        }

        public string Code
        {
            get { return ""; }
        }

        public string Call
        {
            get { return m_variable.Name + " = " + Value + ";"; }
        }

        public string Value
        {
            get
            {
                // first check for offset

                string value = string.IsNullOrEmpty( m_variable.Value ) ? m_variable.DefaultValue : m_variable.Value;

                if (m_variable.Offset.bOffsetEnabled)
                {
                    if (!string.IsNullOrWhiteSpace(m_variable.Offset.OffsetValue))
                    {
                        // value assignment
                        if (m_variable.Offset.Action.Contains("+"))
                        {
                            // The offset expression is built on the raw Value, not on the fallback
                            // above. Value "Bid", action "+", offset "10" and point "*" give "Bid
                            // + ( 10* Point() )".
                            value = m_variable.Value + " + ( " + m_variable.Offset.OffsetValue;
                        }
                        else if (m_variable.Offset.Action.Contains("-"))
                        {
                            value = m_variable.Value + " - ( " + m_variable.Offset.OffsetValue;
                        }
                        else if (m_variable.Offset.Action.Contains("*"))
                        {
                            value = m_variable.Value + " * ( " + m_variable.Offset.OffsetValue;
                        }

                        // points apply
                        if (m_variable.Offset.Point.ToLower().Contains("*"))
                        {
                            value += "* Point() )";
                        }
                        else if (m_variable.Offset.Point.ToLower().Contains("/"))
                        {
                            value += "/ Point() )";
                        }
                        else
                            value += " )";
                    }
                }

                // A value still blank here becomes DefaultValue, so Call gets the type default
                // when nothing else is set.
                if (value.Trim().Count() == 0)
                    value = DefaultValue;

                return value;
            }
        }

        public string DataType
        {
            get
            {
                // Any type not listed, including "double" itself, maps to double; "literal" maps
                // to char.
                string type = "double";

                switch (m_variable.DataType.ToLower())
                {
                    case "integer":
                        type = "int";
                        break;
                    case "boolean":
                        type = "bool";
                        break;
                    case "string":
                        type = "string";
                        break;
                    case "color":
                        type = "color";
                        break;
                    case "datetime":
                        type = "datetime";
                        break;
                    case "literal":
                        type = "char";
                        break;
                    case "void":
                        type = "void";
                        break;
                }

                return type;
            }
        }

        public string DefaultValueByDataType
        {
            get
            {
                // Both designer names and MQL4 names are accepted, e.g. "integer" and "int" both
                // give "0"; unknown types also give "0".
                switch (m_variable.DataType.ToLower())
                {
                    case "int":
                    case "integer":
                    case "uint":
                    case "ulong":
                    case "short":
                    case "ushort":
                    case "long":
                        return "0";
                    case "literal":
                    case "char":
                    case "uchar":
                        return "c";
                    case "bool":
                    case "boolean":
                        return "false";
                    case "string":
                        return "\"\"";
                    case "color":
                        return "Black";
                    case "datetime":
                        return "01/01/0001";
                    case "void":
                        return "";
                    default:
                        return "0";
                }
            }
        }

        private dtoVariable m_variable = null;

        /// <summary>
        /// Defaults to true, so declarations carry an initial value unless a caller turns this off.
        /// </summary>
        private bool m_SetValue = true;
    }
}
