/*
 * Connects the shell to the stored data. Queries go through Platform or Config, which open a data
 * access object for the platform or configuration database, filter with the expression given and
 * map the rows to ux dtos with Program.Mapper. Saves go through the private generic Save, which
 * looks the element up by guid and then updates it or adds it. Translation uses _languageTables,
 * loaded from the language database on first use and then kept. Every method here that opens a
 * data access object catches its own exceptions, logs them and returns an empty list, null, zero
 * or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Script.Serialization;
using BLL.Engines.Mql4;
using MT4.Model;
using PlatformEnum;
using ProgramMain;
using UxDto;

namespace BLL
{
    /// <summary>
    /// The platform's services to the shell and to the engines: the elements of the systems, the options,
    /// the configuration and language data, translation, logging and folders
    /// </summary>
    public static class Utils
    {
        #region Fields

        /// <summary>
        /// The version an element is written with
        /// </summary>
        public const string ElementVersion = "1.0";

        /// <summary>
        /// Maps each culture to a table of original text and translated text; null until the first
        /// translation, then filled once and not reloaded unless BuildLanguageTables is called
        /// again.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _languageTables;

        #endregion

        #region Log and translation

        public static void Log(string message)
        {
            // Logging and the current culture both belong to Program; these methods only pass
            // through to it.
            Program.Log(message);
        }

        public static void Log(Exception ex)
        {
            Program.Log(ex);
        }

        public static string _T(string text)
        {
            return _T(text, Program.Culture);
        }

        /// <summary>
        /// The text translated for the culture (the current one when empty), the text itself where there is no translation
        /// </summary>
        public static string _T(string text, string culture)
        {
            // A null or empty culture falls back to the program's current one.
            if (string.IsNullOrEmpty(culture)) culture = Program.Culture;
            // The tables load lazily on the first call; if loading fails they end up empty, so
            // every text comes back untranslated.
            if (_languageTables == null) BuildLanguageTables();
            Dictionary<string, string> table;
            string translated;
            // A null text, an unknown culture, a missing entry or an empty translation all give
            // the text back unchanged.
            if (text != null && _languageTables.TryGetValue(culture, out table) && table.TryGetValue(text, out translated) && !string.IsNullOrEmpty(translated))
                return translated;
            return text;
        }

        /// <summary>
        /// Loads the translations of every culture from the language database
        /// </summary>
        public static void BuildLanguageTables()
        {
            var tables = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                using (var dal = new LanguageDAL<Translation>())
                {
                    // All rows are read into memory first; if an original text repeats within a
                    // culture, the last row read wins.
                    foreach (var t in dal.Table.ToList())
                    {
                        if (!tables.ContainsKey(t.Culture)) tables[t.Culture] = new Dictionary<string, string>();
                        tables[t.Culture][t.OriginalText] = t.TranslatedText;
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            // Assigned even after an error, so a failed load is not retried on every call.
            _languageTables = tables;
        }

        #endregion

        #region Conversions

        /// <summary>
        /// Flags are stored as numbers; these overloads turn a bool into 1 or 0 and back, where any
        /// positive value is true and null, zero or a negative value is false.
        /// </summary>
        public static int Convert(bool flag)
        {
            return flag ? 1 : 0;
        }

        public static bool Convert(int? flag)
        {
            return flag.GetValueOrDefault() > 0;
        }

        public static bool Convert(decimal? flag)
        {
            return flag.GetValueOrDefault() > 0;
        }

        public static void Set<TSource, TTarget>(TSource source, ref TTarget target)
        {
            // The mapper's result is assigned back, so the caller's variable ends up holding
            // whatever object Map returns.
            target = Program.Mapper.Map(source, target);
        }

        public static string DefaultValue(string type)
        {
            // The default text for a data type comes from the Mql4 engine's variable wrapper,
            // built around a new dtoVariable of that type, so Program.Platform must be set as for
            // any element.
            return new Mql4Variable(new dtoVariable { DataType = type }).DefaultValueByDataType;
        }

        public static ParamterDataType GetParameterDataType(string type)
        {
            // Matching ignores case and surrounding spaces; null counts as empty, and any type not
            // listed, float and double included, falls to Double.
            switch ((type ?? "").ToLower().Trim())
            {
                case "int": case "integer": case "uint": case "long": case "ulong": case "short": case "ushort":
                    return ParamterDataType.Integer;
                case "bool": case "boolean":
                    return ParamterDataType.Boolean;
                case "string":
                    return ParamterDataType.String;
                case "color":
                    return ParamterDataType.Color;
                case "datetime":
                    return ParamterDataType.DateTime;
                case "char": case "uchar": case "literal":
                    return ParamterDataType.Literal;
                case "void":
                    return ParamterDataType.Void;
                default:
                    return ParamterDataType.Double;
            }
        }

        #endregion

        #region Folders

        /// <summary>
        /// The DataDirectory, else the folder of the program
        /// </summary>
        public static string GetDataDirectory()
        {
            // A DataDirectory set on the app domain wins; otherwise the program's own folder is
            // used.
            var directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
            return string.IsNullOrEmpty(directory) ? AppDomain.CurrentDomain.BaseDirectory : directory;
        }

        /// <summary>
        /// Copies a folder tree, keeping the files the target already has
        /// </summary>
        public static void Copy(string sourceDirectory, string targetDirectory)
        {
            // Existing files in the target are never overwritten, so running this twice only fills
            // in what is missing; subfolders are copied by recursion.
            Directory.CreateDirectory(targetDirectory);
            foreach (var file in Directory.GetFiles(sourceDirectory))
            {
                var target = Path.Combine(targetDirectory, Path.GetFileName(file));
                if (!File.Exists(target)) File.Copy(file, target);
            }
            foreach (var directory in Directory.GetDirectories(sourceDirectory))
                Copy(directory, Path.Combine(targetDirectory, Path.GetFileName(directory)));
        }

        public static string GetExtensionDirectory()
        {
            // The folder is created if it is absent, and its full path is returned.
            return Directory.CreateDirectory(Path.Combine(Folder.Base, "extensions")).FullName;
        }

        public static string GetAppVersion()
        {
            // The version of the assembly that holds this code.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        #endregion

        #region Systems

        /// <summary>
        /// A new system: the entry function of its drawings, whose guid is the system's
        /// </summary>
        public static uxDtoFunction NewSystem(string name = "")
        {
            var system = new dtoFunction(Guid.NewGuid().ToString(), "");
            // With no name given, the next free one is taken, so if system1 and system2 exist the
            // new system is named system3.
            system.Name = string.IsNullOrWhiteSpace(name) ? GetNextName("system") : name.Trim();
            system.Type = "system";
            system.SystemGuid = system.ElementGuid;
            system.SystemName = system.Name;
            system.ReturnType = "void";
            system.bEntryPoint = true;
            system.ToolTip = system.Name;
            system.SetDisplayInfo(system.Name, "treeview-function", Interface.PlatformService.Instance.TreeviewFunctionMenu, 3);
            var ux = Program.Mapper.Map<uxDtoFunction>(system);
            // The new system is returned only after it is saved; a failed save returns null.
            return Save(ux) ? ux : null;
        }

        public static uxDtoFunction GetSystem(string guid)
        {
            // Only a function of type system matches, so the guid of a plain function gives null.
            return Platform<Function, uxDtoFunction>(f => f.ElementGuid == guid && f.Type == "system").FirstOrDefault();
        }

        /// <summary>
        /// The systems last saved first
        /// </summary>
        public static List<uxDtoFunction> GetLatestSystem(int count)
        {
            // Timestamps are parsed as dates one by one in memory; one that does not parse sorts
            // as the oldest.
            return Platform<Function, uxDtoFunction>(f => f.Type == "system")
                .OrderByDescending(f => { DateTime time; return DateTime.TryParse(f.TimeStamp, out time) ? time : DateTime.MinValue; })
                .Take(count).ToList();
        }

        /// <summary>
        /// Deletes the system and all its elements
        /// </summary>
        public static int DeleteSystem(string guid)
        {
            int count = 0;
            try
            {
                using (var dal = new PlatformDAL<Element>())
                {
                    // Every element whose SystemGuid is the guid is removed, together with the
                    // system element itself, in one SaveChanges.
                    var elements = dal.Table.Where(e => e.SystemGuid == guid || e.ElementGuid == guid).ToList();
                    dal.Table.RemoveRange(elements);
                    dal.SaveChanges();
                    // The count is the number of elements found; after an error it stays 0 even if
                    // rows were read.
                    count = elements.Count;
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            return count;
        }

        public static List<uxDtoElement> GetSystemElements(string guid, string type)
        {
            // A null or empty type returns elements of every type.
            return Platform<Element, uxDtoElement>(e => e.SystemGuid == guid && (string.IsNullOrEmpty(type) || e.Type == type));
        }

        public static uxDtoFunction GetEntryFunction()
        {
            var guid = Program.SelectedSystemGuid;
            // Works on the selected system; entry flags are stored as numbers, so any positive
            // value marks the entry function.
            return Platform<Function, uxDtoFunction>(f => f.SystemGuid == guid && f.bEntryPoint > 0).FirstOrDefault();
        }

        public static List<uxDtoFunction> GetDrawingFunctions(string guid)
        {
            // A function counts as a drawing when it has stored drawing XML.
            return Platform<Function, uxDtoFunction>(f => f.SystemGuid == guid && f.DrawingXml != null);
        }

        public static List<uxDtoFunction> GetFunctions(string systemGuid)
        {
            return Platform<Function, uxDtoFunction>(f => f.SystemGuid == systemGuid);
        }

        public static List<uxDtoVariable> GetVariables(string systemGuid)
        {
            return Platform<Variable, uxDtoVariable>(v => v.SystemGuid == systemGuid && v.VarType != "parameter");
        }

        public static List<uxDtoElement> GetElements(string systemGuid)
        {
            return Platform<Element, uxDtoElement>(e => e.SystemGuid == systemGuid);
        }

        /// <summary>
        /// The managers of the system's elements, each with its element
        /// </summary>
        public static List<uxDtoManager> GetManagers(string systemGuid)
        {
            var list = new List<uxDtoManager>();
            foreach (var element in GetElements(systemGuid))
                foreach (var manager in element.Managers)
                {
                    // Each manager gets a link back to its element, so Save(uxDtoManager) can save
                    // through it without a second lookup.
                    manager.Element = element;
                    list.Add(manager);
                }
            return list;
        }

        #endregion

        #region Elements

        public static bool Save(uxDtoFunction function)
        {
            // Each typed Save names the model type and how to fill it from the ux dto; the generic
            // Save does the rest.
            return Save<Function>(function, f => f.Set(function));
        }

        public static bool Save(uxDtoVariable variable)
        {
            return Save<Variable>(variable, v => v.Set(variable));
        }

        public static bool Save(uxDtoLogic logic)
        {
            return Save<Element>(logic, e => e.Set(logic));
        }

        public static bool Save(uxDtoElement element)
        {
            // The runtime type picks the model: functions and variables are saved as Function or
            // Variable rows, and anything else as a plain Element.
            if (element is uxDtoFunction) return Save((uxDtoFunction)element);
            if (element is uxDtoVariable) return Save((uxDtoVariable)element);
            return Save<Element>(element, e => e.Set(element));
        }

        /// <summary>
        /// Saves a manager with its element
        /// </summary>
        public static bool Save(uxDtoManager manager)
        {
            // A manager saved on its own has its element looked up by guid; if no element is
            // found, nothing is saved.
            var element = manager.Element ?? GetUxElement(manager.ElementGuid);
            if (element == null) return false;
            // An element keeps at most one manager of each type, so the old one of the same type
            // is replaced.
            element.Managers.RemoveAll(m => m.ManagerTypeType == manager.ManagerTypeType);
            element.Managers.Add(manager);
            return Save(element);
        }

        /// <summary>
        /// Updates the stored element, or adds a new one; its offset and tag are its own
        /// </summary>
        private static bool Save<T>(uxDtoElement element, Action<T> set) where T : Element, new()
        {
            var guid = element.ElementGuid;
            // The offset and tag are rekeyed to the element first, so a copy keeps no link to its
            // source's parts.
            if (element.Offset != null) element.Offset.ElementGuid = guid;
            if (element.Tag != null) element.Tag.ElementGuid = guid;
            try
            {
                using (var dal = new PlatformDAL<T>())
                {
                    var model = dal.Table.FirstOrDefault(e => e.ElementGuid == guid);
                    if (model == null)
                    {
                        // A new row gets an empty offset and tag before set runs.
                        model = new T { Offset = new Offset(), Tag = new Tag() };
                        set(model);
                        dal.Table.Add(model);
                    }
                    else set(model);
                    dal.SaveChanges();
                    // Success means the context has nothing left unsaved after SaveChanges; any
                    // exception is logged and reported as false.
                    return !dal.Context.ChangeTracker.HasChanges();
                }
            }
            catch (Exception ex)
            {
                Log(ex);
                return false;
            }
        }

        public static uxDtoElement GetUxElement(string guid)
        {
            return Platform<Element, uxDtoElement>(e => e.ElementGuid == guid).FirstOrDefault();
        }

        public static uxDtoLogic GetUxLogic(string guid)
        {
            return Platform<Element, uxDtoLogic>(e => e.ElementGuid == guid).FirstOrDefault();
        }

        public static uxDtoLoop GetUxLoop(string guid)
        {
            // A loop is read from the function table by its guid.
            return Platform<Function, uxDtoLoop>(f => f.ElementGuid == guid).FirstOrDefault();
        }

        public static uxDtoVariable GetVariable(string guid)
        {
            return Platform<Variable, uxDtoVariable>(v => v.ElementGuid == guid).FirstOrDefault();
        }

        public static uxDtoElement GetElementByName(string elementName, string systemName = "")
        {
            // With no system name, the first element with this name in any system is returned,
            // which may be any one of several.
            return Platform<Element, uxDtoElement>(e => e.Name == elementName && (systemName == "" || e.SystemName == systemName)).FirstOrDefault();
        }

        public static uxDtoFunction GetFunctionByName(string functionName, string systemName = "")
        {
            return Platform<Function, uxDtoFunction>(f => f.Name == functionName && (systemName == "" || f.SystemName == systemName)).FirstOrDefault();
        }

        public static uxDtoLogic GetLogicByName(string logicName, string systemName = "")
        {
            return Platform<Element, uxDtoLogic>(e => e.Type == "logic" && e.Name == logicName && (systemName == "" || e.SystemName == systemName)).FirstOrDefault();
        }

        public static uxDtoVariable GetVariableByName(string varName, string systemName = "")
        {
            return Platform<Variable, uxDtoVariable>(v => v.Name == varName && (systemName == "" || v.SystemName == systemName)).FirstOrDefault();
        }

        public static string GetFunctionReturnType(string guid)
        {
            var function = Platform<Function, uxDtoFunction>(f => f.ElementGuid == guid).FirstOrDefault();
            // An unknown guid gives an empty return type rather than null.
            return function == null ? "" : function.ReturnType;
        }

        public static List<uxDtoCondition> GetConditionsByGuid(string guid)
        {
            return Platform<Condition, uxDtoCondition>(c => c.ElementGuid == guid).OrderBy(c => c.ConditionOrder).ToList();
        }

        public static List<uxDtoVariable> GetVariablesByFunctionParameterGuid(string functionParameterGuid)
        {
            // A function's parameters come back ordered by DisplayOrder.
            return Platform<Variable, uxDtoVariable>(v => v.FunctionParameterGuid == functionParameterGuid).OrderBy(v => v.DisplayOrder).ToList();
        }

        public static List<string> GetAllPlatformFunctions()
        {
            // Names are distinct and sorted, so a name shared by several functions appears once.
            return Platform<Function, uxDtoFunction>(f => f.FunctionTypeType == "function-platform").Select(f => f.Name).Distinct().OrderBy(n => n).ToList();
        }

        /// <summary>
        /// The elements shown in the favorites tree
        /// </summary>
        public static List<uxDtoElement> GetTreeviewFavorites()
        {
            // An element counts as a favorite when any of its display rows names the favorites
            // tree.
            return Platform<Element, uxDtoElement>(e => e.DisplayInfoes.Any(d => d.TreeviewName == "treeview-favorite"));
        }

        /// <summary>
        /// The functions shown in the function tree
        /// </summary>
        public static List<uxDtoFunction> GetTreeViewFunctions()
        {
            return Platform<Function, uxDtoFunction>(f => f.DisplayInfoes.Any(d => d.TreeviewName == "treeview-function"));
        }

        /// <summary>
        /// Names the elements that depend on the element or draw it
        /// </summary>
        public static string GetReferences(string guid)
        {
            var names = new List<string>();
            try
            {
                // Two kinds of reference are collected: elements that list the guid as a
                // dependency, and drawings whose XML contains the guid as text.
                using (var dal = new PlatformDAL<Element>())
                    names.AddRange(dal.Table.Where(e => e.Dependencies.Any(d => d.DependencyGuid == guid)).Select(e => e.Name));
                // Drawings are loaded, then decoded as ASCII in memory before the text search; the
                // function's own drawing is skipped.
                using (var dal = new PlatformDAL<Function>())
                    names.AddRange(dal.Table.Where(f => f.DrawingXml != null).ToList()
                        .Where(f => f.ElementGuid != guid && System.Text.Encoding.ASCII.GetString(f.DrawingXml).Contains(guid)).Select(f => f.Name));
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            // A name found both ways appears once; an error keeps only the names found before it.
            return string.Join(", ", names.Distinct());
        }

        /// <summary>
        /// Deletes the element, and the parameters of a function
        /// </summary>
        public static void DeleteElement(uxDtoElement element)
        {
            try
            {
                using (var dal = new PlatformDAL<Element>())
                {
                    var guid = element.ElementGuid;
                    // Along with the element, every Variable whose FunctionParameterGuid is its
                    // guid is removed, so deleting a function also deletes its parameters.
                    dal.Table.RemoveRange(dal.Table.Where(e => e.ElementGuid == guid || (e is Variable && (e as Variable).FunctionParameterGuid == guid)).ToList());
                    dal.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// A copy of an element under the guid given or a new one: its parts and parameters get new guids
        /// </summary>
        public static T Clone<T>(T type, string guid = "")
        {
            // The copy is made by a JSON round trip, so its lists and parts are new objects rather
            // than shared with the source; the length limit is lifted so large elements still
            // serialize.
            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            var copy = serializer.Deserialize<T>(serializer.Serialize(type));
            var element = copy as uxDtoElement;
            if (element != null)
            {
                // The guid change goes through dtoElement.UpdateGuid so every part follows, and
                // the result is then mapped back onto the copy.
                var dto = Program.Mapper.Map<dtoElement>(element);
                dto.UpdateGuid(string.IsNullOrEmpty(guid) ? Guid.NewGuid().ToString() : guid);
                Program.Mapper.Map(dto, element);
                var function = copy as uxDtoFunction;
                // Each parameter gets its own new guid and is tied to the copied function instead
                // of the source.
                if (function != null)
                    function.Parameters.ForEach(p => { p.ElementGuid = Guid.NewGuid().ToString(); p.FunctionParameterGuid = function.ElementGuid; });
            }
            return copy;
        }

        public static void SaveAsToSystem(ref uxDtoFunction function, uxDtoElement system, string treeName, string menu, int iconIndex)
        {
            // Each overload replaces the caller's variable with the saved copy and leaves the
            // original object unchanged.
            function = SaveAsToSystem(function, system, treeName, menu, iconIndex);
        }

        public static void SaveAsToSystem(ref uxDtoVariable variable, uxDtoElement system, string treeName, string menu, int iconIndex)
        {
            variable = SaveAsToSystem(variable, system, treeName, menu, iconIndex);
        }

        public static void SaveAsToSystem(ref uxDtoLogic logic, uxDtoElement system, string treeName, string menu, int iconIndex)
        {
            logic = SaveAsToSystem(logic, system, treeName, menu, iconIndex);
        }

        public static void SaveAsToSystem(ref uxDtoLoop loop, uxDtoElement system, string treeName, string menu, int iconIndex)
        {
            loop = SaveAsToSystem(loop, system, treeName, menu, iconIndex);
        }

        /// <summary>
        /// Saves a copy of the element into the system, shown in the tree under the menu
        /// </summary>
        private static T SaveAsToSystem<T>(T element, uxDtoElement system, string treeName, string menu, int iconIndex) where T : uxDtoElement
        {
            var copy = Clone(element);
            // The copy is moved into the target system, along with a function's parameters.
            copy.SystemGuid = system.SystemGuid;
            copy.SystemName = system.SystemName;
            var function = copy as uxDtoFunction;
            if (function != null) function.Parameters.ForEach(p => { p.SystemGuid = system.SystemGuid; p.SystemName = system.SystemName; });
            uxDtoElement ux = copy;
            // The display info is replaced through a uxDtoElement alias; since it points at the
            // same object, the copy itself changes.
            SetDisplayInfo(ref ux, system.SystemName, treeName, menu, iconIndex);
            Save(copy);
            return copy;
        }

        public static void SetDisplayInfo(ref uxDtoElement element, string systemName, string treeName, string menuPath, int iconIndex)
        {
            // A scratch dtoElement with the same guid builds the two standard display rows, which
            // then replace all of the element's display rows.
            var dto = new dtoElement(element.ElementGuid);
            dto.SetDisplayInfo(systemName, treeName, menuPath, iconIndex);
            element.DisplayInfoes = Program.Mapper.Map<List<uxDtoDisplayInfo>>(dto.DisplayInfoes);
        }

        /// <summary>
        /// The basename numbered with the first number that no element's name has
        /// </summary>
        public static string GetNextName(string basename)
        {
            // Only names starting with the base are fetched; numbering starts at 1, so with base1
            // and base3 taken the result is base2.
            var names = new HashSet<string>(Platform<Element, uxDtoElement>(e => e.Name.StartsWith(basename)).Select(e => e.Name));
            int i = 1;
            while (names.Contains(basename + i)) i++;
            return basename + i;
        }

        #endregion

        #region Functions

        public static bool IsNativeUser(uxDtoFunction function)
        {
            // A function is the user's own when its author is user and its type is function-mql;
            // only those may be edited without admin rights.
            return function.Author == "user" && function.FunctionTypeType == "function-mql";
        }

        public static bool AllowMqlEdit(uxDtoFunction function, bool admin)
        {
            return admin || IsNativeUser(function);
        }

        /// <summary>
        /// The categories of the parameters
        /// </summary>
        public static string[] ParameterCategories
        {
            get
            {
                // The two built-in categories come first; stored parameter categories are added
                // after them, and duplicates are removed.
                var categories = new List<string> { "parameter", "advanced" };
                categories.AddRange(Platform<Variable, uxDtoVariable>(v => v.VarType == "parameter" && v.Category != "").Select(v => v.ParmCategory));
                return categories.Distinct().ToArray();
            }
        }

        public static void ParseFunctionPrototypeFromCode(ref uxDtoFunction function)
        {
            // The prototype is parsed on a dtoFunction and mapped back, so the caller's variable
            // receives a new object.
            var dto = Program.Mapper.Map<dtoFunction>(function);
            dto.ParseFunctionPrototype();
            function = Program.Mapper.Map<uxDtoFunction>(dto);
        }

        public static string GetCodePrototype(uxDtoFunction function)
        {
            // The prototype text comes from the Mql4 engine's code for the function.
            return Engines.Mql4Engine.GetCode(Program.Mapper.Map<dtoFunction>(function));
        }

        /// <summary>
        /// A function from a JSON file; unless ignoreVersion, only one of the element version this platform writes
        /// </summary>
        public static uxDtoFunction LoadJsonFile(string jsonFile, bool ignoreVersion = false)
        {
            try
            {
                var function = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<uxDtoFunction>(File.ReadAllText(jsonFile));
                // A file of another version is logged with its version and path; read or parse
                // errors are logged as well, and both cases give null.
                if (ignoreVersion || function.Version == ElementVersion) return function;
                Log(_T("Version not supported") + ": " + function.Version + " " + jsonFile);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            return null;
        }

        #endregion

        #region Externs

        /// <summary>
        /// Makes the selected system's variables of the input list its externs
        /// </summary>
        public static void CreateExterns()
        {
            var guid = Program.SelectedSystemGuid;
            // Flags on the input list are stored as the text of a bool, so the query compares with
            // the text of true.
            var trueText = true.ToString();
            try
            {
                using (var dal = new PlatformDAL<Variable>())
                {
                    // Variables already on the input list become extern unless they are parameters
                    // or of type end; every change is saved in one SaveChanges.
                    foreach (var v in dal.Table.Where(v => v.SystemGuid == guid && v.bOnInputList == trueText && v.VarType != "parameter" && v.VarType != "end"))
                        v.VarType = "extern";
                    dal.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        public static List<uxDtoVariable> GetExterns(string systemGuid)
        {
            return Platform<Variable, uxDtoVariable>(v => v.SystemGuid == systemGuid && v.VarType == "extern").OrderBy(v => v.Name).ToList();
        }

        public static void UpdateExterns(List<uxDtoVariable> uxInputs)
        {
            // Each variable is saved on its own, so a failure on one does not stop the others.
            foreach (var input in uxInputs) Save(input);
        }

        #endregion

        #region Options

        public static void SetOptions(List<uxDtoOption> options)
        {
            // Options are mapped to dtoOption and handed to a new Options object; each option call
            // here creates its own.
            new Options().Save(Program.Mapper.Map<List<dtoOption>>(options));
        }

        public static string GetOptionValue(string name)
        {
            return new Options().GetValue(name);
        }

        public static void SetOptionValue(string name, string value, bool setDefault = false)
        {
            new Options().SetValue(name, value, setDefault);
        }

        public static uxDtoOption GetOption(string name)
        {
            var option = new Options().Get(name);
            // A missing option gives null rather than a mapped empty option.
            return option == null ? null : Program.Mapper.Map<uxDtoOption>(option);
        }

        public static void SetOption(uxDtoOption option)
        {
            new Options().Save(Program.Mapper.Map<dtoOption>(option));
        }

        #endregion

        #region Configuration

        public static List<uxDtoToolBox> GetToolBox(string culture = "")
        {
            // Configuration rows are kept per culture; an empty culture means the current one.
            culture = string.IsNullOrEmpty(culture) ? Program.Culture : culture;
            return Config<ToolBox, uxDtoToolBox>(t => t.Lang == culture).OrderBy(t => t.DisplayOrder).ToList();
        }

        public static List<uxDtoPanel> GetPanels()
        {
            var culture = Program.Culture;
            return Config<Panel, uxDtoPanel>(p => p.Lang == culture).OrderBy(p => p.DisplayOrder).ToList();
        }

        public static List<uxDtoTreeView> GetTreeViews()
        {
            var culture = Program.Culture;
            return Config<TreeView, uxDtoTreeView>(t => t.Lang == culture).OrderBy(t => t.DisplayOrder).ToList();
        }

        public static List<uxDtoDrawingPadNode> GetDrawingPadNodes()
        {
            // Nodes are not filtered by culture; all of them are read and sorted by id.
            return Config<DrawingPadNode, uxDtoDrawingPadNode>(n => true).OrderBy(n => n.NodeId).ToList();
        }

        public static List<uxDtoDrawingPadNodeRow> GetDrawingPadNodeRows()
        {
            var culture = Program.Culture;
            return Config<DrawingPadNodeRow, uxDtoDrawingPadNodeRow>(r => r.Lang == culture).OrderBy(r => r.RowId).ThenBy(r => r.RowNumber).ToList();
        }

        public static List<uxDtoContext> GetContexts(string culture = "")
        {
            culture = string.IsNullOrEmpty(culture) ? Program.Culture : culture;
            return Config<Context, uxDtoContext>(c => c.Lang == culture).OrderBy(c => c.DisplayOrder).ToList();
        }

        public static List<uxDtoCommand> GetCommands(string culture = "")
        {
            culture = string.IsNullOrEmpty(culture) ? Program.Culture : culture;
            return Config<Command, uxDtoCommand>(c => c.Lang == culture).OrderBy(c => c.DisplayOrder).ToList();
        }

        public static uxDtoLanguage GetLanguage(string culture)
        {
            return Config<MT4.Model.Language, uxDtoLanguage>(l => l.Lang == culture).FirstOrDefault();
        }

        public static List<uxDtoWelcomeIcon> GetWelcomeIcons()
        {
            var culture = Program.Culture;
            // Welcome icons come back in the order the store gives, unsorted.
            return Config<WelcomeIcon, uxDtoWelcomeIcon>(w => w.Lang == culture);
        }

        public static List<uxDtoHowTo> GetHowTos()
        {
            var culture = Program.Culture;
            return Config<HowTo, uxDtoHowTo>(h => h.Lang == culture).OrderBy(h => h.DisplayOrder).ToList();
        }

        #endregion

        #region Queries

        /// <summary>
        /// The rows of the platform database that match, mapped
        /// </summary>
        private static List<TUx> Platform<TModel, TUx>(Expression<Func<TModel, bool>> where) where TModel : class, new()
        {
            try
            {
                // The query runs with ToList while the data access object is still open, and only
                // then are the rows mapped.
                using (var dal = new PlatformDAL<TModel>())
                    return Program.Mapper.Map<List<TUx>>(dal.Table.Where(where).ToList());
            }
            catch (Exception ex)
            {
                Log(ex);
                // On error the caller gets an empty list, so a database failure looks the same as
                // finding no match.
                return new List<TUx>();
            }
        }

        /// <summary>
        /// The rows of the configuration database that match, mapped
        /// </summary>
        private static List<TUx> Config<TModel, TUx>(Expression<Func<TModel, bool>> where) where TModel : class, new()
        {
            try
            {
                // Works like Platform but over the configuration database.
                using (var dal = new ConfigDAL<TModel>())
                    return Program.Mapper.Map<List<TUx>>(dal.Table.Where(where).ToList());
            }
            catch (Exception ex)
            {
                // Errors are logged and give an empty list, as in Platform.
                Log(ex);
                return new List<TUx>();
            }
        }

        #endregion
    }
}
