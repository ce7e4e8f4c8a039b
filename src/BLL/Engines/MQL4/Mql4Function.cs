/*
 * Generates MQL4 for a function element: its prototype, its body text and the statement that calls
 * it. The constructor fixes the body once, taking either the stored code or the lines passed in,
 * wrapped in the prototype and braces. It then replaces each dependency's tag inside that body
 * with a generated call. Call builds the invocation anew on each read and assigns the result to a
 * "_" + Name variable when the function returns a value. A native snippet has no body unless lines
 * are passed in, and its Call is its stored code.
 */
namespace BLL.Engines.Mql4
{
    using ExtensionInterfaces;
    using System.Collections.Generic;
    using System.Linq;
    using UxDto;

    public class Mql4Function : Mql4Base, INativeCode
    {
        private string m_mql;
        private dtoFunction m_function = null;

        private string m_returnVariableName = "";

        public Mql4Function(dtoElement function, List<string> itlMql = null)
            : base(function)
        {
            // The element must be a dtoFunction; otherwise m_function is null and the next line
            // throws.
            m_function = function as dtoFunction;
            // For example, a function Calc returning double gets the return variable "_Calc",
            // while an empty or "void" return type gets none.
            m_returnVariableName = ((string.IsNullOrEmpty(m_function.ReturnType) || m_function.ReturnType == "void") ? "" : "_" + m_function.Name);
            if (m_function.CodeType == "native-snippet")
                MQL = "";
            else
                MQL = m_function.Code;

            // Lines passed in replace whatever the previous step chose, native snippets included.
            // They are wrapped as prototype, opening brace, the lines joined by newlines, and
            // closing brace.
            if (itlMql != null)
            {
                MQL = Prototype + System.Environment.NewLine + "{" + System.Environment.NewLine;

                MQL += string.Join(System.Environment.NewLine, itlMql.ToArray());

                MQL += System.Environment.NewLine + "}" + System.Environment.NewLine;
            }

            // Runs last because it rewrites the body text set above.
            InsertDependencyCalls();
        }

        public List<uxDtoElement> Dependencies
        {
            get { return new List<uxDtoElement>(); }
        }

        public string LibraryFunctionName
        {
            get { return m_function.LibraryFunctionName; }
        }

        public Mql4Variable ReturnVariable
        {	
            get
            {
                // Built fresh on each read from the return variable name and return type; for a
                // void function its name is empty.
                dtoVariable retVal = new dtoVariable();
                retVal.Name = m_returnVariableName;
                retVal.DataType = m_function.ReturnType;
                return new Mql4Variable(retVal);
            }
        }

        public string Prototype
        {
            get
            {
                // Parameters follow DisplayOrder, their types pass through
                // Mql4Utils.GetMql4DataType, and the trailing comma is cut. For example, Calc
                // returning double with parameters period and level gives "double Calc(T1
                // period,T2 level)", where T1 and T2 are the mapped types. An empty return type
                // becomes void.
                string retType = string.IsNullOrEmpty(m_function.ReturnType) ? "void" : m_function.ReturnType;
                string parameters = "";
                foreach (dtoVariable vr in m_function.Parameters.OrderBy(p => p.DisplayOrder))    
                    parameters +=  Mql4Utils.GetMql4DataType(vr.DataType) + " " +  vr.Name + ",";

                if (parameters.Length>0)
                    parameters = parameters.Substring(0, parameters.Length-1);
                return retType + " " + m_function.Name + "(" + parameters.Trim() + ")";
            }
        }

        public string Declaration
        {
            get { return ""; }
        }

        public string Code
        {
            get 
            { 
                return GeneratedCode; 
            }
        }

        public string Call
        {
            get
            {
                string function_call;
                // A native snippet's stored code is returned unchanged, with no assignment or
                // argument list.
                if (m_function.CodeType == "native-snippet")
                    function_call = m_function.Code;
                else
                {
                    string leftOperand = (m_returnVariableName == "") ? "" : m_returnVariableName + " = ";
                    // Pairs each double parameter whose name starts with "d" with an int parameter
                    // named without that first letter. Unless the double has an enabled offset,
                    // its value moves to the int and the double is set to "0". For example, dShift
                    // "3" with int Shift gives Shift "3" and dShift "0". These writes change the
                    // function's own parameter objects, so they remain after Call returns.
                    List<dtoVariable> doubles = m_function.Parameters.Where(i => i.DataType == "double" && i.Name.StartsWith("d")).ToList();
                    if (doubles != null)
                    {
                        foreach (dtoVariable vr in doubles)
                        {
                            string iname = vr.Name.Remove(0, 1);
                            dtoVariable intParameter = m_function.Parameters.Where(i => i.DataType == "int" && i.Name == iname).FirstOrDefault();
                            if (intParameter != null)
                            {
                                if (vr.Offset != null && vr.Offset.bOffsetEnabled)
                                {

                                }
                                else
                                {
                                    intParameter.Value = vr.Value;
                                    vr.Value = "0";
                                }
                            }
                        }
                    }

                    string parameters = "";
                    // Each parameter is rendered through Mql4Variable.Value in DisplayOrder and
                    // joined by commas.
                    foreach (dtoVariable par in m_function.Parameters.OrderBy(p => p.DisplayOrder))
                        parameters += new Mql4Variable(par).Value + ",";

                    // blank variables are accepted.
                    if (parameters.Length > 0)
                        parameters = parameters.Substring(0, parameters.Length - 1);

                    // A non-empty LibraryFunctionName is called instead of Name. Trimming the
                    // assignment drops its final space, so the result reads like "_Calc
                    // =Calc(...);".
                    function_call = leftOperand.Trim() + ((string.IsNullOrEmpty(m_function.LibraryFunctionName)) ? m_function.Name : m_function.LibraryFunctionName) + "(" + parameters.Trim() + ");";
                }

                return function_call;

            }
        }

        /// <summary>
        /// Hides the base property. Reading returns MQL, which is also what Code returns, while
        /// writing goes to the base field that this getter does not read.
        /// </summary>
        public string GeneratedCode
        {
            get { return MQL; }
            set { m_generatedMql = value; }
        }

        public string MQL
        {
            get { return m_mql; }
            set { m_mql = value; }
        }

        /// <summary>
        /// Falls back to the default value when the variable's value is empty or whitespace.
        /// </summary>
        private string GetValue(dtoVariable dtoVar)
        {
            return string.IsNullOrWhiteSpace(dtoVar.Value) ? dtoVar.DefaultValue : dtoVar.Value;
        }

        public string CodeType
        {
            get { return m_function.CodeType; }
            set { m_function.CodeType = value; }
        }

        public bool IsEntry
        {
            get { return m_function.bEntryPoint; }
        }

        public string NativeCode
        {
            get { return m_function.Code; }
            set { m_function.Code = value; }
        }


        public List<dtoVariable> Parameters
        {
            get { return m_function.Parameters; }
        }

        /// <summary>
        /// Insert function calls according to tags.
        /// </summary>
        private void InsertDependencyCalls()
        {
            // Nothing is inserted into an empty body, which includes a native snippet built
            // without lines.
            if (!string.IsNullOrEmpty(MQL))
            {
                foreach (DependencyData depen in DependentData)
                {
                    if (!string.IsNullOrEmpty(depen.TagName))
                    {
                        string call = "";
                        // With a template, the call is "Name ( a,b );" plus a newline, with one
                        // argument per comma-separated field resolved by GetValue. Without a
                        // template the call stays empty, so the tag is just removed. For example,
                        // Name "Foo" with template "V:10,V:20" gives "Foo ( 10,20 );". Fields are
                        // not trimmed, so a field with a leading space keeps its marker.
                        if (!string.IsNullOrWhiteSpace(depen.Template))
                        {
                            // format of template is V:<VALUE>,L:<Lib *But Expert class* Option>,O:<Option>
                            call = depen.Name + " ( ";
                            // split template into fields, V:field1,V:field2,... +
                            string[] variables = depen.Template.Split(',');
                            foreach (string field in variables)
                            {
                                // get value of variable on element
                                call += GetValue(field) + ",";
                            }

                            call = call.Substring(0, call.Length - 1); // remove last , added above
                            call = call + " );" + System.Environment.NewLine;
                        }

                        // Replaces every case-sensitive occurrence of the tag in the body.
                        MQL = MQL.Replace(depen.TagName, call);


                    }
                }
            }
        }

        /// <summary>
        /// L: and V: fields give their text with the marker removed, and Replace drops every
        /// occurrence, not only the prefix. O: fields are looked up among the "Expert Advisor"
        /// options by case-insensitive name and give the trimmed value, or the default when the
        /// value is blank. An unknown option gives the bare name, and any other field is returned
        /// unchanged.
        /// </summary>
        private string GetValue(string val)
        {
            if (val.StartsWith("L:"))// Expert property e.g binary property, MQL4::BIN
            {
                return val.Replace("L:", "");
            }
            else if (val.StartsWith("O:"))// Option 
            {
                string name = val.Replace("O:", "");
                Options o = new Options();
                dtoOption option = o.GetAll().Where(i => i.Category == "Expert Advisor").Where(i => i.Name.ToLower() == name.ToLower()).FirstOrDefault();
                if (option != null)
                {
                    string value = string.IsNullOrWhiteSpace(option.Value) ? option.DefaultValue : option.Value;
                    return value.Trim();
                }
                else
                    return name;
            }
            else if (val.StartsWith("V:"))
            {
                return val.Replace("V:", "");
            }
            else
                return val;
        }
    }
}
