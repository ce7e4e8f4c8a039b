/*
 * Parses the prototype text in a function element's Code into its return type, library name and
 * typed parameter list, and writes these back onto the same dtoFunction. A leading "//depend:"
 * line is split off first and turned into dependency records through a platform database lookup,
 * and only then is the rest parsed. When the parsed parameters differ from those already on the
 * element, the element's list is replaced. User-entered values are carried over by name, or by
 * position for a renamed parameter. Parsing changes the passed object in place and returns
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UxDto;

namespace BLL.Engines.Mql4
{
    /// <summary>
    /// generate mql4 code for a function
    /// </summary>
    public class Mql4FunctionCode
    {
        /// <summary>
        /// Set by the constructor; ParseFunctionPrototype is static and works only on the
        /// dtoFunction passed to it.
        /// </summary>
        private dtoFunction m_function = null;

        public string ReturnType = "";
        public List<dtoVariable> Parameter = new List<dtoVariable>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="function"></param>
        public Mql4FunctionCode( dtoFunction function )
	    {
            m_function = function;
	    }

        /// <summary>
        /// Marker that, when found on the first line of Code, lists the names of functions this one
        /// depends on, separated by commas.
        /// </summary>
        private static string _depend = @"//depend:";

        /// <summary>
        /// parse function prototype for parameters
        /// </summary>
        /// <param name="dtoFunc"></param>
        public static void ParseFunctionPrototype(dtoFunction dtoFunc)
        {
            string returnType = "void";

            // A null or empty Code leaves the element untouched, including its ReturnType and
            // parameters.
            if (!string.IsNullOrEmpty(dtoFunc.Code))
            {
                /// set icon of last display info
                dtoFunc.DisplayInfoes.Last().IconIndexMedium = 6;

                List<dtoVariable> parameters = new List<dtoVariable>();

                string prototype = dtoFunc.Code;

                // Splitting on both newline characters leaves empty entries between CR and LF;
                // they disappear once the lines are rejoined and whitespace is collapsed below.
                string[] lines = prototype.Split(Environment.NewLine.ToCharArray());
                if (lines.Count() > 0 && lines[0].Contains(_depend))
                {
                    CreateDependency(dtoFunc, lines[0]);
                    // The dependency line is dropped so its text is not read as part of the
                    // prototype.
                    lines = lines.Skip(1).ToArray();
                }

                if (lines.Count() > 0)
                {
                    // Collapsing each whitespace run to one space lets the later splits on a
                    // single space give one token per word, e.g. "double  MyFunc(\n int a)"
                    // becomes "double MyFunc( int a)".
                    prototype = System.Text.RegularExpressions.Regex.Replace(string.Join("\n", lines), @"\s+", " ");
                }

                // If the text after the dependency line is blank, parsing ends here, after
                // dependencies were recorded but before ReturnType is set.
                if (string.IsNullOrWhiteSpace(prototype))
                    return;

                prototype = prototype.Trim();

                string[] space = prototype.Split(new char[] { ' ' });

                /// split first part (return type) of prototype
                if (space.Count() > 0)
                {
                    // For "double MyFunc(int period, double price=0.5);" the first token gives the
                    // return type "double".
                    returnType = space[0].Trim();

                    // Only the first '(' and the first ')' are used, so the parameter text is
                    // whatever lies between them.
                    int indexLeftParen = prototype.IndexOf('(');
                    int indexRightParen = prototype.IndexOf(')');

                    /// is prototype is valid
                    if( indexRightParen > indexLeftParen )
                    {
                        /// no code - define as platform function
                        if (prototype.Trim().EndsWith(";"))
                        {
                            dtoFunc.DisplayInfoes.Last().IconIndexMedium = 3;
                            dtoFunc.FunctionTypeType = "function-platform";
                        }

                        // The last word before '(' is taken as the name, e.g. "MyFunc" from
                        // "double MyFunc".
                        dtoFunc.LibraryFunctionName = prototype.Substring(0, indexLeftParen).Trim().Split(' ').Last();

                        /// get parameter string - from inside ( and ) from prototype
                        string parm = prototype.Substring(indexLeftParen + 1, (indexRightParen - (indexLeftParen + 1)));

                        // An empty parameter list gives one empty entry, which the two-word check
                        // below skips.
                        string[] parms = parm.Split(new char[] { ',' });

                        /// iterate over each one
                        int NthParm = 1;
                        foreach (string p in parms)
                        {
                            string ptrim = p.Trim();

                            string defaultValue = string.Empty;

                            int indexEquals = ptrim.IndexOf('=');
                            // A default needs at least one character before '='; "double
                            // price=0.5" yields the default "0.5" and leaves "double price".
                            if (indexEquals > 0)
                            {
                                defaultValue = ptrim.Substring(indexEquals + 1).Trim();

                                ptrim = ptrim.Substring(0, indexEquals).Trim();
                            }

                            /// split param by space - at least 2 elements. [modifier space] type space name
                            string[] split = ptrim.Split(new char[] { ' ' });
                            // Type and name are the last two words, so leading modifiers are
                            // ignored. A single word is not a parameter and does not advance the
                            // display order.
                            if (split.Length >= 2)
                            {
                                string type = split[split.Length - 2].Trim();
                                string pname = split[split.Length - 1].Trim();

                                /// look for an existing parameter value stored from earlier
                                dtoVariable existingParm = dtoFunc.Parameters.Where(v => v.Name == pname).FirstOrDefault();

                                /// add parameter object to list
                                dtoVariable newParm = new dtoVariable(Guid.NewGuid().ToString(), (ProgramMain.Program.SelectedSystemName == null ? "" : ProgramMain.Program.SelectedSystemName), pname)
                                                         {
                                                             FunctionParameterGuid = dtoFunc.ElementGuid,
                                                             DataType = type,
                                                             Value = defaultValue,
                                                             EnumName = existingParm != null ? existingParm.EnumName : "",
                                                             VarType = "parameter",
                                                             DisplayOrder = NthParm++,
                                                             ParmCategory = "parameter",
                                                             Author = "MetaQuotes"
                                                         };

                                // In the example, price gets Value and DefaultValue "0.5" and the
                                // advanced category, while period stays a plain parameter with
                                // DisplayOrder 1.
                                if (!string.IsNullOrEmpty(defaultValue))
                                {
                                    newParm.DefaultValue = defaultValue;
                                    // show default value as advanced by default
                                    newParm.ParmCategory = "advanced";
                                }

                                parameters.Add( newParm );
                            }
                        }
                    }

                    /// set dto property
                    dtoFunc.ReturnType = returnType;

                    /// compare parameter collections - if different between function and prototype
                    if ((
                        /// if there are different counts of parameters
                        parameters.Count != dtoFunc.Parameters.Count ||

                        /// if any parameter names don't match
                           parameters.Any(p => dtoFunc.Parameters.All(p2 => p2.Name != p.Name)) || 

                        /// or any parm categories are different
                           parameters.Any(p => dtoFunc.Parameters.All(p2 => p2.ParmCategory != p.ParmCategory))

                        ) ||

                        /// otherwise if a prototype contains a default value that doesn't equal the function's default value
                        parameters.Any(p => dtoFunc.Parameters.All(p2 => p2.DefaultValue != p.DefaultValue))
                        )
                    {
                        // Old parameters are copied out first because the list is cleared before
                        // their values are read back.
                        List<dtoVariable> savedParameters = new List<dtoVariable>();

                        /// save off parameters from function
                        foreach (dtoVariable p in dtoFunc.Parameters)
                            savedParameters.Add(p);

                        /// clear out dto parameters and copy over new ones
                        dtoFunc.Parameters.Clear();

                        /// copy over assorted parameters
                        foreach (var p in parameters)
                            dtoFunc.Parameters.Add(p);

                        /// load value into any new parameters: by name, else from a renamed one at the same place
                        foreach (var p in dtoFunc.Parameters)
                        {
                            // A parameter found by name takes its saved value if that value is
                            // nonblank; a blank saved value keeps the default parsed from the
                            // prototype.
                            string savedValue = savedParameters.Where(i => i.Name == p.Name).Select(i => i.Value).FirstOrDefault();
                            if (!string.IsNullOrWhiteSpace(savedValue))
                                p.Value = savedValue;
                            else if (!savedParameters.Any(i => i.Name == p.Name))
                            {
                                // A newly named parameter takes the value of the old parameter at
                                // the same DisplayOrder whose name no longer exists. For example,
                                // old "len" at order 1 renamed to "period" keeps the user's value;
                                // with no such match the parsed default stays.
                                p.Value = savedParameters.Where(i => i.DisplayOrder == p.DisplayOrder && parameters.All(n => n.Name != i.Name)).Select(i => i.Value).FirstOrDefault() ?? p.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up each name after the marker as a platform function whose LibraryFunctionName or
        /// Name matches, and adds a "function" dependency on its ElementGuid unless one is already
        /// recorded.
        /// </summary>
        private static void CreateDependency(dtoFunction function, string line)
        {
            string[] depStrs = line.Replace(_depend, "").Replace(System.Environment.NewLine, "").Split(new char[] { ',' }).Select(d => d.Trim()).ToArray();

            List<string> depFuncGuids = new List<string>();

            foreach (string dep in depStrs)
            {
                // A new data access object is opened and disposed for each listed name; a name
                // with no match is skipped.
                using (MT4.Model.PlatformDAL<MT4.Model.Function> functions = new MT4.Model.PlatformDAL<MT4.Model.Function>())
                {
                    string guid = functions.Table.Where(f => f.LibraryFunctionName == dep || f.Name == dep)
                                               .Select(f => f.ElementGuid)
                                               .FirstOrDefault();

                    if (!string.IsNullOrEmpty(guid))
                        depFuncGuids.Add(guid);
                }
            }

            foreach (var guid in depFuncGuids)
            {
                // This check also removes duplicates when two names resolve to the same function,
                // because the first is added before the second is checked.
                if (!function.Dependencies.Any(d => d.ElementGuid == function.ElementGuid && d.DependencyGuid == guid))
                {
                    dtoDependency newDependency = new dtoDependency()
                    {
                        ElementGuid = function.ElementGuid,
                        DependencyGuid = guid,
                        Type = "function",
                        Name = "mql code dep"
                    };

                    function.Dependencies.Add(newDependency);
                }                
            }            
        }
    }
}
