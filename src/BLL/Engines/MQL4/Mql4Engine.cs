/*
 * Turns a table of ITL command lines into one MQL4 source text. GetCode first gathers extern
 * variables and the selected system's elements and their dependencies into a name-keyed element
 * list. It then turns each ITL entry into a function or a loop body, pulls in library-function
 * dependencies, and writes #define lines, variable declarations and function bodies in that order.
 * Loop bodies are held aside and spliced in at the end, replacing the LOOP__ placeholders that
 * ParseElement leaves in the calling code. The element list, loop map and recursion counter are
 * instance state shared by every step, so the call order in GetCode matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using BLL.Engines.Mql4;

using ExtensionInterfaces;

using MT4.Engines;
using MT4.Model;

using PlatformInterface;

namespace BLL.Engines
{
    public class Mql4Engine : EngineBase, iNativeCodeEngineBase
    {
        #region Constants
        /// <summary>
        /// Caps how many ReGetDependencies calls run under one top-level dependency; it bounds
        /// total visits, not depth, since the counter never goes down.
        /// </summary>
        const int m_maxRecursion = 100;
        #endregion

        #region Static functions

        /// <summary>
        /// Builds a function wrapper with no body lines just to read its prototype text, so nothing
        /// is added to any engine's element list.
        /// </summary>
        public static string GetCode(dtoFunction function)
        {
            return new Mql4Function(function, null).Prototype;
        }
        #endregion

        #region Properties

        public string TargetLanguage { get { return "MT4"; } }
        #endregion

        #region Private Data

        /// <summary>
        /// Every element that ends up in the output; Add keeps at most one entry per Name, and the
        /// list order is the order of declarations and functions in the output.
        /// </summary>
        private List<Mql4Base> m_elementList = new List<Mql4Base>();
        /// <summary>
        /// Counts ReGetDependencies calls since the last reset in GetDependencies.
        /// </summary>
        private int m_recursion = 0;
        /// <summary>
        /// Loop name to generated loop body, filled by ProcessItl and substituted for "LOOP__" +
        /// name after all sections are written; Dictionary.Add throws on a repeated loop name, so a
        /// second GetCode call on the same instance fails for any loop already stored.
        /// </summary>
        private Dictionary<string, string> m_loopCode = new Dictionary<string, string>();
        #endregion

        #region Methods

        /// <summary>
        /// Extern variables and system dependencies are collected before the ITL is parsed.
        /// Elements added later with the same Name replace them, so ITL-derived functions and
        /// variables take precedence.
        /// </summary>
        public string GetCode(Hashtable itlTable)
        {
            // These two calls run outside the try block, so their exceptions reach the caller
            // without being logged here.
            GetExterns();
            GetDependencies();
            StringBuilder mqlCode = new StringBuilder();
            try
            {
                ProcessItl(itlTable);
                // Must run after ProcessItl, because it reads the functions that the ITL parsing
                // registered in m_elementList.
                GetDependencies(true);
                // Section order fixes the text layout: defines, then variable declarations, then
                // function bodies; the header, include, DLL, input and manager steps currently add
                // nothing.
                GetDefines(mqlCode);
                GetManagers(null);
                GetVariables(mqlCode);
                GetHeader(mqlCode);
                GetIncludes(mqlCode);
                GetDLLs(mqlCode);
                GetInputs(mqlCode);
                GetFunctions(mqlCode);
            }
            catch (Exception ex)
            {
                Log(ex);
                throw;
            }
            // Runs only if generation succeeded, since the catch rethrows. StringBuilder.Replace
            // swaps every occurrence of each placeholder for its loop body.
            foreach (var item in m_loopCode)
            {
                var code = "LOOP__" + item.Key;

                mqlCode.Replace(code, item.Value);
            }
            return mqlCode.ToString();
        }

        /// <summary>
        /// Adds the selected system's variables whose VarType is "extern" (any case), in name
        /// order, as declarations with no prefix.
        /// </summary>
        private void GetExterns()
        {
            using (var vDal = new MT4.Model.PlatformDAL<MT4.Model.Variable>())
            {
                var vars = vDal.Table.Where(v => v.VarType.ToLower() == "extern" && v.SystemGuid == ProgramMain.Program.SelectedSystemGuid).OrderBy(v => v.Name).ToList();
                foreach (var v in vars)
                {
                    var dto = new dtoVariable(v, "");
                    var mql = new Mql4Variable(dto);
                    Add(mql);
                }
            }
        }

        private void GetDrawingDependencies()
        {
        }

        /// <summary>
        /// Without drawingOnly, seeds the guid list from all elements of the selected system plus
        /// the platform functions. With it, seeds from library functions (Name equal to
        /// LibraryFunctionName) already in the element list. Both cases then share the resolution
        /// loop below.
        /// </summary>
        private void GetDependencies(bool drawingOnly = false)
        {
            string systemGuid = ProgramMain.Program.SelectedSystemGuid;
            var elementGuids = new List<string>();

            if (!drawingOnly)
            {
                using (var eDal = new MT4.Model.PlatformDAL<MT4.Model.Element>())
                {
                    elementGuids.AddRange(eDal.Table.Where(i => i.SystemGuid == systemGuid).Select(i => i.ElementGuid).ToList());
                }

                using (var fDal = new MT4.Model.PlatformDAL<MT4.Model.Function>())
                {
                    var platformFunctions = fDal.Table.Where(i => i.FunctionTypeType == "function-platform" && i.Name.StartsWith("On") || i.Name == "fnWriteComment").ToList();
                    // Platform functions are registered unconditionally and their guids queued so
                    // that their own dependencies are also resolved.
                    platformFunctions.ForEach(Add); // always taken in
                    elementGuids.AddRange(platformFunctions.Select(i => i.ElementGuid).ToList());
                }
            }
            else
            {
                // Deferred query over function names; it is materialised by ToList in the foreach
                // below, after the guid loop has run.
                var funcs = from e in m_elementList
                            where e.ElementType == "function"
                            select e.Name;

                foreach (var item in m_elementList)
                {
                    if (item.ElementType == "function")
                    {
                        var func = item as Mql4Function;
                        if (func.Name == func.LibraryFunctionName) elementGuids.Add(func.Guid);
                    }
                }

                using (var fDal = new MT4.Model.PlatformDAL<MT4.Model.Function>())
                {
                    foreach (var fname in funcs.ToList().AsReadOnly())
                    {
                        // Looks the name up again in the database so that library functions known
                        // only by name also contribute their element guid.
                        var f = fDal.Table.Where(f1 => f1.Name == fname && f1.Name == f1.LibraryFunctionName).FirstOrDefault();
                        if (f != null) elementGuids.Add(f.ElementGuid);
                    }
                }
            }

            using (var eDal = new MT4.Model.PlatformDAL<MT4.Model.Element>())
            {
                // Distinct avoids resolving the same element twice when both seed sources listed
                // it.
                foreach (var guid in elementGuids.Distinct())
                {
                    foreach (var e in eDal.Table.Where(el => el.ElementGuid == guid).ToList())
                    {
                        if (e is MT4.Model.Function)
                        {
                            var f = e as MT4.Model.Function;
                            // A non-void function gets a global variable "_" + name, initialised
                            // to 0 under a fresh guid. Add replaces any earlier variable of that
                            // name.
                            if (!string.IsNullOrEmpty(f.ReturnType) && f.ReturnType != "void")
                            {
                                var funcVar = new dtoVariable();
                                funcVar.Name = "_" + f.Name;
                                funcVar.DataType = f.ReturnType;
                                funcVar.Value = "0";
                                funcVar.ElementGuid = Guid.NewGuid().ToString();
                                Add(funcVar);
                            }
                        }
                        try
                        {
                            foreach (var dep in e.Dependencies)
                            {
                                var element = eDal.Table.Where(el => el.ElementGuid == dep.DependencyGuid).FirstOrDefault();
                                // Falls back to a lookup by name when the dependency guid matches
                                // no element.
                                if (element == null) element = eDal.Table.Where(el => el.Name == dep.Name).FirstOrDefault();
                                if (element != null)
                                {
                                    // The counter is reset per dependency, so each dependency tree
                                    // gets its own budget of calls.
                                    m_recursion = 0;
                                    ReGetDependencies(eDal, element);
                                }
                                else
                                {
                                    // An unresolvable dependency becomes a global only when its
                                    // data marks it as a variable; any other kind is silently
                                    // skipped.
                                    var depData = new DependencyData(new dtoDependency().Set(dep));
                                    if (depData.ElementType == "variable")
                                    {
                                        var depVar = new dtoVariable();
                                        depVar.Name = dep.Name;
                                        depVar.DataType = depData.DataType;
                                        depVar.Value = depData.Value;
                                        depVar.ElementGuid = Guid.NewGuid().ToString();
                                        Add(depVar);
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // A failure on one element's dependencies is logged and the loop moves
                            // on to the next element.
                            Log(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers the element, then follows each of its dependencies by name (not guid),
        /// depth-first. Example: the counter starts at 0, calls pass while its pre-increment value
        /// is at most 100, so 101 elements are visited and the 102nd call logs and returns. This
        /// also stops reference cycles.
        /// </summary>
        private void ReGetDependencies(PlatformDAL<Element> eDal, Element element)
        {
            if (m_recursion++ > m_maxRecursion)
            {
                Log("ReGetDependecies m_maxRecursion met:" + m_maxRecursion.ToString(), false);
                return;
            }
            Add(element);

            foreach (var dep in element.Dependencies)
            {
                var el = eDal.Table.Where(e => e.Name == dep.Name).FirstOrDefault();
                if (el != null)
                {
                    ReGetDependencies(eDal, el);
                }
            }
        }

        public void GetManagers(List<object> list)
        {
        }

        public void GetHeader(StringBuilder mqlCode)
        {
        }

        public void GetIncludes(StringBuilder mqlCode)
        {
        }

        public void GetDLLs(StringBuilder mqlCode)
        {
        }

        public void GetDefines(StringBuilder mqlCode)
        {
            // This Define fixes a bug with CHART usage in mql code
            // currently OrderPrintFunction is the only function we are aware of
            // that uses the variable CHART but also can supply a default value.

            mqlCode.Append("#define CHART NULL" + Environment.NewLine);

            // Gathers the parameter guids of every library function in the element list, so enums
            // used only by library parameters still get defines.
            var parms = new List<string>();
            using (var fDal = new MT4.Model.PlatformDAL<MT4.Model.Function>())
            {
                foreach (var name in m_elementList.Where(e => e.ElementType == "function").Select(e => e.Name).ToList())
                {
                    var func = fDal.Table.Where(f => f.Name == name && f.Name == f.LibraryFunctionName).FirstOrDefault();
                    if (func != null) parms.AddRange(func.Parameters.Select(p => p.ElementGuid).ToList());
                }
            }

            var enumNames = new List<string>();
            using (var vDal = new MT4.Model.PlatformDAL<MT4.Model.Variable>())
            {
                // Starts from distinct enum names on the system's own parameter variables, then
                // adds names from the library parameters, skipping duplicates.
                enumNames = vDal.Table.Where(v => v.SystemGuid == ProgramMain.Program.SelectedSystemGuid && v.VarType == "parameter" && ! String.IsNullOrEmpty(v.EnumName)).Select(v => v.EnumName).Distinct().ToList();
                foreach (var parmGuid in parms)
                {
                    var enumName = vDal.Table.Where(v => v.ElementGuid == parmGuid && !String.IsNullOrEmpty(v.EnumName)).Select(v => v.EnumName).FirstOrDefault();
                    if (! string.IsNullOrEmpty(enumName) && ! enumNames.Contains(enumName)) enumNames.Add(enumName);
                }
            }

            using (var cDal = new ConfigDAL<Enumeration>())
            {
                foreach (var enumName in enumNames)
                {
                    // Matches enumerations whose Name begins with the enum name and whose EnumType
                    // is not "metaquotes" in any case. Each becomes "#define Value UserValue", in
                    // DisplayOrder.
                    foreach (var e in cDal.Table.Where(c => c.Name.StartsWith(enumName) && c.EnumType.ToLower() != "metaquotes").OrderBy(c => c.DisplayOrder))
                    {
                        mqlCode.Append("#define " + e.Value + " " + e.UserValue + Environment.NewLine);
                    }
                }
            }
        }

        public void GetInputs(StringBuilder mqlCode)
        {
        }

        public void GetVariables(StringBuilder mqlCode)
        {
            foreach (var item in m_elementList.Where(e => e.ElementType == "variable").ToList())
            {
                var variable = item as Mql4Variable;
                // Each declaration receives the whole element list.
                var code = variable.GetDeclaration(m_elementList);
                mqlCode.AppendLine(code);
            }
        }

        /// <summary>
        /// Functions without a LibraryFunctionName are always emitted. Among those sharing one,
        /// only the first in list order is. Example: two functions both named library "X" give one
        /// body, because "X" enters libFuncs after the first.
        /// </summary>
        public void GetFunctions(StringBuilder mqlCode)
        {
            var libFuncs = new List<string>();
            foreach (var element in m_elementList.Where(e => e is Mql4Function).ToList())
            {
                var function = element as Mql4Function;
                if (string.IsNullOrEmpty(function.LibraryFunctionName) ||
                    ! string.IsNullOrEmpty(function.LibraryFunctionName) && ! libFuncs.Contains(function.LibraryFunctionName))mqlCode.AppendLine(function.GeneratedCode);
                if (!string.IsNullOrEmpty(function.LibraryFunctionName)) libFuncs.Add(function.LibraryFunctionName);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Two passes: first every entry's ITL lines are parsed into MQL lines, then each parsed
        /// entry becomes a loop or a function. Entry keys are element identifiers read by
        /// ItlData.SetDtoElement; values must be lists of ITL lines. Hashtable order is
        /// unspecified, so entries arrive in no fixed order.
        /// </summary>
        private void ProcessItl(Hashtable itlTable)
        {
            Hashtable mqlTable = new Hashtable();
            try
            {
                foreach (DictionaryEntry entry in itlTable)
                {
                    MqlList<string> commandLines = new MqlList<string>();

                    // MqlList drops blank single adds, but its AddRange is the base List method,
                    // so blank lines can still arrive from ParseElement.
                    foreach (string itlLine in entry.Value as List<string>)
                        ParseItl(itlLine, ref commandLines);

                    mqlTable.Add(entry.Key, commandLines);
                }
                foreach (DictionaryEntry entry in mqlTable)
                {
                    ItlData itlData = new ItlData().SetDtoElement(entry.Key.ToString());

                    if (itlData.Element.Type == "loop")
                    {
                        // The blank filter removes the empty strings that AddRange in ParseElement
                        // can insert.
                        Mql4Loop loop = new Mql4Loop(itlData.Element, (entry.Value as List<string>).Where(s => s.Trim().Length > 0).ToList());

                        // Loop bodies are not added as functions; they are inlined later through
                        // the LOOP__ placeholder.
                        m_loopCode.Add(loop.Name, loop.Code);
                    }
                    else
                    {
                        Mql4Function function = new Mql4Function(itlData.Element, (entry.Value as List<string>).Where(s => s.Trim().Length > 0).ToList());

                        Add(function);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Entry lines with an element only add marker comments: "begin" appends a start marker,
        /// "terminate" inserts an end marker before the last line collected so far. An empty list
        /// gets no end marker. Other lines dispatch on their command.
        /// </summary>
        private void ParseItl(string itlLine, ref MqlList<string> mqlList)
        {
            ItlData itlData = new ItlData(itlLine);
            if (itlData.Entry)
            {
                if (itlData.Element != null)
                {
                    if (itlData.Command.ToLower() == "begin")
                        mqlList.Add("//__DALSAFEN_" + itlData.Element.Name.ToUpper() + "_START__" + Environment.NewLine);

                    if (itlData.Command.ToLower() == "terminate")
                    {
                        int count = mqlList.Count;
                        if (count > 0)
                            mqlList.Insert(count - 1, "//__DALSAFEN_" + itlData.Element.Name.ToUpper() + "_END__" + Environment.NewLine);
                    }
                }
            }
            else
            {
                switch (itlData.Command)
                {
                    case "begin":
                        ParseBegin(itlData, ref mqlList);
                        break;
                    case "terminate":
                        ParseTerminate(itlData, ref mqlList);
                        break;
                    default:
                        Log("Malformed ITL, command not found: " + itlData.Command, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Elements are expanded through ParseElement, rows become branch row text, and links
        /// produce nothing. The trailing Add of an empty string is discarded by MqlList.Add.
        /// </summary>
        private void ParseBegin(ItlData itlData, ref MqlList<string> mqlList)
        {
            string mql = string.Empty;

            switch (itlData.Type)
            {
                case "element":
                    ParseElement(itlData, ref mqlList);
                    break;
                case "link":
                    break;
                case "row":
                    mql = Mql4Branch.GetMqlRow(itlData.RowType, itlData.Command);
                    break;
                default:
                    Log(_T("Malformed ITL, type not found") + ": " + itlData.Type, false);
                    break;
            }
            mqlList.Add(mql);
        }

        /// <summary>
        /// Like ParseBegin, except element and link terminations produce no text; only rows emit a
        /// closing row.
        /// </summary>
        private void ParseTerminate(ItlData itlData, ref MqlList<string> mqlList)
        {
            string mql = string.Empty;
            switch (itlData.Type)
            {
                case "element":
                    break;
                case "link":
                    break;
                case "row":
                    mql = Mql4Branch.GetMqlRow(itlData.RowType, itlData.Command);
                    break;
                default:
                    Log(_T("Malformed ITL, type not found") + ": " + itlData.Type, false);
                    break;
            }
            mqlList.Add(mql);
        }

        /// <summary>
        /// Wraps the element's call in the message's pre and post code, registers anything the call
        /// needs, then splits the text into lines on '\n'. With a null element the split yields one
        /// empty string.
        /// </summary>
        private void ParseElement(ItlData itlData, ref MqlList<string> mqlList)
        {
            string code = string.Empty;

            if (itlData.Element != null)
            {
                var mqlMessage = new Mql4Message(itlData.Element);
                code += mqlMessage.MqlPre;

                switch (itlData.Element.Type)
                {
                    case "variable":
                        // Parameter variables produce no code and are not registered.
                        if ((itlData.Element as dtoVariable).VarType.ToLower() != "parameter")
                        {
                            var mqlVariable = new Mql4Variable(itlData.Element);
                            code += mqlVariable.Call;
                            Add(mqlVariable);
                        }
                        break;
                    case "end":
                        var mqlEnd = new Mql4End(itlData.Element);
                        code += mqlEnd.Call;
                        break;
                    case "branch":
                    case "logic":
                        var mqlBranch = new Mql4Branch(itlData.Element);
                        code += mqlBranch.Call;
                        break;
                    case "system":
                    case "function":
                    case "function-drawing":
                    case "function-mql":
                    case "function-platform":
                    case "function-icustom":
                        var mqlFunction = new Mql4Function(itlData.Element, null);
                        Add(mqlFunction);
                        code += mqlFunction.Call;
                        // The function's return variable is registered only when it has a name and
                        // a non-void type.
                        if (mqlFunction.ReturnVariable.Name != "" && mqlFunction.ReturnVariable.DataType.ToLower() != "void") Add(mqlFunction.ReturnVariable);
                        break;
                    case "loop":
                        var mqlLoop = new Mql4Loop(itlData.Element, null);
                        Add(mqlLoop);
                        // Placeholder text that GetCode later replaces with this loop's body from
                        // m_loopCode.
                        code += "LOOP__" + mqlLoop.Name;
                        break;
                    default:
                        // Unknown types are looked up in the extension service; if none matches,
                        // only the message's pre and post code is emitted.
                        if (ExtensionService.Contains(itlData.Element.Type))
                        {
                            var funcExt = ExtensionService.Get<INativeCode>(itlData.Element.Type);
                            if (funcExt != null)
                            {
                                code += funcExt.Call;
                            }
                        }
                        break;
                }
                code += mqlMessage.MqlPost;
                AddRange(mqlMessage.Dependencies);
            }
            mqlList.AddRange(code.Split('\n'));
        }

        /// <summary>
        /// Normalises Mql4 wrappers, dto objects and model entities into Mql4 wrappers; any other
        /// object is ignored. An entry with the same Name is removed first, so the newest element
        /// wins and moves to the end of the list.
        /// </summary>
        private void Add(object element)
        {
            Mql4Base mql4Element = null;

            if (element is Mql4Base)
            {
                mql4Element = element as Mql4Base;
            }
            else if (element is dtoElement)
            {
                if (element is dtoVariable)
                {
                    mql4Element = new Mql4Variable(element as dtoVariable);
                }
                else if (element is dtoFunction)
                {
                    mql4Element = new Mql4Function(element as dtoFunction, null);
                }
                else
                {
                    mql4Element = new Mql4Base(element as dtoElement);
                }
            }
            else if (element is MT4.Model.Element)
            {
                if (element is MT4.Model.Variable)
                {
                    mql4Element = new Mql4Variable(new dtoVariable().Set(element as MT4.Model.Variable));
                }
                else if (element is MT4.Model.Function)
                {
                    mql4Element = new Mql4Function(new dtoFunction().Set(element as MT4.Model.Function), null);
                }
                else
                {
                    mql4Element = new Mql4Base(new dtoElement("").Set(element as MT4.Model.Element));
                }
            }
            if (mql4Element != null)
            {
                var doomed = m_elementList.Where(f => f.Name == mql4Element.Name).FirstOrDefault();
                if (doomed != null) m_elementList.Remove(doomed);
                m_elementList.Add(mql4Element);
            }
        }

        private void AddRange(List<Mql4Base> elements)
        {
            foreach (var element in elements)
                Add(element);
        }

        private void AddRange(List<dtoElement> elements)
        {
            foreach (var element in elements)
                Add(element);
        }
        #endregion
    }
}
