/*
 * Turns a loop element into MQL4 text: a for or while header, built from the element's name-value
 * pairs or its first condition, wrapped around body lines supplied by the caller. Declaration,
 * Prototype and Dependencies are empty, and Call is only a comment line.
 */
using ExtensionInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using UxDto;

namespace BLL.Engines.Mql4
{
    public class Mql4Loop : Mql4Base, INativeCode
    {
        private List<string> m_itlMql = null;
        private dtoElement m_loop = null;

        public Mql4Loop( dtoElement element, List<string> itlMql = null ) : base( element )
        {
            m_loop = element;
            m_itlMql = itlMql;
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
            get
            {

                string start = "";
                // With type "for", name "i", start "0", end "10" and increment "1", this gives
                // "for( int i = 0; i < 10; i+=1 )" followed by an opening brace.
                if (LoopType == "for")
                {
                    start = "for( int " + CounterName + " = " + StartValue + "; " + CounterName + " < " + EndValue + "; " + CounterName + "+=" + IncrementValue + " )\n{\n";
                }
                else
                {
                    if (m_loop.Conditions.Count > 0)
                    {
                        // Only the first condition is used, and the operands are joined to the
                        // operator text with no spaces added.
                        dtoCondition condition = m_loop.Conditions.ToList()[0];

                        /// add branch condition
                        start = "while (" + condition.LeftOperand + Mql4Branch.GetMqlOperator( condition.Operator ) + condition.RightOperand + ")\n{\n";
                    }
                }

                // The body lines are taken from the constructor argument as given; no indentation
                // is added.
                string code = string.Join("\n", m_itlMql);

                return start + Environment.NewLine + code + "\n}\n";
            }
        }

        public string Call
        {
            get { return "// loop Call for " + m_loop.Name; }
        }

        public dtoNVP GetNvp(string name)
        {
            // The first pair with the exact name wins; GetNvpValue turns a missing pair into an
            // empty string, so an unset field appears blank in the generated code.
            return m_loop.NVPs.Where(n => n.Name == name).FirstOrDefault();
        }

        public string GetNvpValue(string name)
        {
            dtoNVP nvp = GetNvp(name);
            return nvp == null ? "" : nvp.Value;
        }

        public string LoopType
        {
            get { return GetNvpValue("type"); }
        }

        public string CounterName
        {
            get { return GetNvpValue("name"); }
        }

        public string StartValue
        {
            get { return GetNvpValue("start"); }
        }

        public string IncrementValue
        {
            get { return GetNvpValue("increment"); }
        }

        public string EndValue
        {
            get { return GetNvpValue("end"); }
        }
    }
}
