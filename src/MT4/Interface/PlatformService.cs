/*
 * Implements the platform-service interface for MT4 by forwarding nearly every call to static
 * helpers in BLL (Utils, Build, ListBuilder, Options, Language, Validator, JsonEngine,
 * CustomIndicators) or to Folder and Program. PlatformService holds one lazily created
 * PlatformInstance for callers to share. Few members do work of their own: StartBuild copies
 * Build.MqlFileName back through a ref parameter after the build, ExportElement always throws, and
 * the extension getters read the fixed Mq4Properties values.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AutoMapper;
using PlatformEnum;
using PlatformInterface;
using ProgramMain;
using ShellInterface;
using UxDto;

namespace Interface
{
    /// <summary>
    /// Hands out one shared PlatformInstance, created the first time Instance is read and reused
    /// afterwards.
    /// </summary>
    public static class PlatformService
    {
        private static PlatformInstance _platformInstance;
        public static PlatformInstance Instance
        {
            get
            {
                if(_platformInstance == null)_platformInstance = new PlatformInstance();
                return _platformInstance;
            }
        }
    }

    /// <summary>
    /// Members pass their arguments on unchanged and return the callee's result, so behaviour on
    /// null or unknown guids is whatever the BLL helper does. The class has no fields, so separate
    /// instances behave alike.
    /// </summary>
    public class PlatformInstance : IPlatformService
    {
        public void LoadByFile(string filename)
        {
            //not need for MT4
        }

        public void LoadEnumsFromFileSystem(string filename)
        {
            //not need for MT4
        }

        /// <summary>
        /// Guid-based lookups such as this pass the guid string straight through, and nothing here
        /// checks it.
        /// </summary>
        public List<uxDtoCondition> GetConditionsByGuid(string guid)
        {
            return BLL.Utils.GetConditionsByGuid(guid);
        }

        public List<uxDtoVariable> GetVariablesByFunctionParameterGuid(string functionParameterGuid)
        {
            return BLL.Utils.GetVariablesByFunctionParameterGuid(functionParameterGuid);
        }

        public List<string> GetAllPlatformFunctions()
        {
            return BLL.Utils.GetAllPlatformFunctions();
        }


        /// <summary>
        /// Build.Start runs first and only then is Build.MqlFileName read, so the ref argument
        /// receives the file name the build left behind. The caller's incoming value is overwritten
        /// and never read.
        /// </summary>
        public int StartBuild(IShellService shellService, ref string mqlFileName, bool autoClose = false)
        {
            var result = BLL.Build.Start(shellService, autoClose);
            mqlFileName = BLL.Build.MqlFileName;
            return result;
        }

        public void BuildLanguageTables()
        {
            BLL.Utils.BuildLanguageTables();
        }

        /// <summary>
        /// Exporting a whole system goes through JsonEngine, and the bool is its success result.
        /// </summary>
        public bool ExportSystem(string systemGuid, string filename)
        {
            return BLL.Engines.JsonEngine.ExportSystem(systemGuid, filename);
        }

        public bool ExportElement(uxDtoElement element, string filename)
        {
            // Element export is not supported on this platform: every call throws
            // NotSupportedException, so callers must catch it or not call.
            throw new System.NotSupportedException();
        }


        /// <summary>
        /// No start-up work is needed, so the call returns at once.
        /// </summary>
        public void StartUpTasks()
        {
        }

        public bool IsNativeUser(uxDtoFunction function)
        {
            return BLL.Utils.IsNativeUser(function);
        }

        /// <summary>
        /// The element is passed by ref so that a replacement object made by the BLL helper reaches
        /// the caller's variable.
        /// </summary>
        public void SetDisplayInfo(ref uxDtoElement element, string systemName, string treeName, string menuPath, int iconIndex)
        {
            BLL.Utils.SetDisplayInfo(ref element, systemName, treeName, menuPath, iconIndex);
        }

        /// <summary>
        /// Read from BLL on each access.
        /// </summary>
        public string[] ParameterCategories
        {
            get { return BLL.Utils.ParameterCategories; }
        }

        public bool AllowMqlEdit(uxDtoFunction function, bool admin)
        {
            return BLL.Utils.AllowMqlEdit(function, admin);
        }

        public string GetExtensionDirectory()
        {
            return BLL.Utils.GetExtensionDirectory();
        }


        /// <summary>
        /// The four treeview menu titles are English keys run through _T, so the text shown depends
        /// on the translation tables.
        /// </summary>
        public string TreeviewVariableMenu
        {
            get { return BLL.Utils._T("System Variables"); }
        }

        public string TreeviewFunctionMenu
        {
            get { return BLL.Utils._T("System Functions"); }
        }

        public string TreeviewLogicMenu
        {
            get { return BLL.Utils._T("System Logics"); }
        }

        public string TreeviewLoopMenu
        {
            get { return BLL.Utils._T("System Loops"); }
        }

        /// <summary>
        /// ignoreVersion defaults to false and is forwarded untouched.
        /// </summary>
        public uxDtoFunction LoadJsonFile(string jsonFile, bool ignoreVersion = false)
        {
            return BLL.Utils.LoadJsonFile(jsonFile, ignoreVersion);
        }

        public uxDtoFunction GetEntryFunction()
        {
            return BLL.Utils.GetEntryFunction();
        }

        public string GetReferences(string guid)
        {
            return BLL.Utils.GetReferences(guid);
        }

        public void DeleteElement(uxDtoElement element)
        {
            BLL.Utils.DeleteElement(element);
        }

        /// <summary>
        /// A fresh CustomIndicators object is made per call, so nothing is kept here between loads.
        /// </summary>
        public void LoadFromIdfFile(string fullpathfilename)
        {
            new BLL.CustomIndicators().LoadFromIdfFile(fullpathfilename);
        }

        public List<uxDtoFunction> GetAllCustomIndicators(string path)
        {
            // The BLL list returned by LoadAll is turned into uxDtoFunction items by the
            // AutoMapper instance held on Program.
            return ProgramMain.Program.Mapper.Map<List<uxDtoFunction>>(new BLL.CustomIndicators().LoadAll(path));
        }

        public void OpenWebPage(string url)
        {
            // The url is handed straight to Process.Start.
            System.Diagnostics.Process.Start(url);
        }

        public void Copy(string sourceDirectory, string targetDirectory)
        {
            BLL.Utils.Copy(sourceDirectory, targetDirectory);
        }

        #region SetOptions

        /// <summary>
        /// Option calls all go to BLL.Utils, and setDefault on SetOptionValue defaults to false.
        /// </summary>
        public void SetOptions(List<uxDtoOption> options)
        {
            BLL.Utils.SetOptions(options);
        }

        public string GetOptionValue(string name)
        {
            return BLL.Utils.GetOptionValue(name);
        }

        public void SetOptionValue(string name, string value, bool setDefault = false)
        {
            BLL.Utils.SetOptionValue(name, value, setDefault);
        }

        public uxDtoOption GetOption(string name)
        {
            return BLL.Utils.GetOption(name);
        }

        public void SetOption(uxDtoOption option)
        {
            BLL.Utils.SetOption(option);
        }

        #endregion

        /// <summary>
        /// A new Mq4Properties is made per call, and its values are constants, so this always
        /// yields "mq4".
        /// </summary>
        public string GetPlatformTextExtension()
        {
            return new MT4.Engines.Mq4Properties().TextExtension;
        }

        /// <summary>
        /// Likewise this always yields "ex4".
        /// </summary>
        public string GetPlatformBinaryExtension()
        {
            return new MT4.Engines.Mq4Properties().BinaryExtension;
        }

        /// <summary>
        /// Product name, window title and platform come from static members of Program.
        /// </summary>
        public string GetProductAndFolderName()
        {
            return Program.ProductAndFolderName;
        }

        public string GetProductNameForWindowFrame()
        {
            return Program.ProductNameForWindowFrame;
        }

        public string GetPlatform()
        {
            return Program.Platform;
        }

        public List<uxDtoToolBox> GetToolBox(string culture = "")
        {
            return BLL.Utils.GetToolBox(culture);
        }

        public uxDtoLogic GetUxLogic(string guid)
        {
            return BLL.Utils.GetUxLogic(guid);
        }

        public uxDtoLoop GetUxLoop(string guid)
        {
            return BLL.Utils.GetUxLoop(guid);
        }

        public uxDtoElement GetUxElement(string guid)
        {
            return BLL.Utils.GetUxElement(guid);
        }

        public List<uxDtoPanel> GetPanels()
        {
            return BLL.Utils.GetPanels();
        }

        public List<uxDtoTreeView> GetTreeViews()
        {
            return BLL.Utils.GetTreeViews();
        }

        public List<uxDtoDrawingPadNode> GetDrawingPadNodes()
        {
            return BLL.Utils.GetDrawingPadNodes();
        }

        public List<uxDtoDrawingPadNodeRow> GetDrawingPadNodeRows()
        {
            return BLL.Utils.GetDrawingPadNodeRows();
        }

        /// <summary>
        /// The folder getters read Folder, whose static paths create their directories when the
        /// Folder type is first used.
        /// </summary>
        public string GetHelpFile()
        {
            // HelpFile yields the first .chm in the help folder, or "" when there is none.
            return Folder.HelpFile;
        }

        public string GetLogFile(string name)
        {
            return Folder.Logfile(name);
        }

        public string GetImageFolder()
        {
            return Folder.Image;
        }

        public string GetBaseFolder()
        {
            return Folder.Base;
        }

        /// <summary>
        /// SqlConfiguration, SqlLanguage and SqlPlatform all hold the same database folder path.
        /// </summary>
        public string GetFolderSqlConfiguration()
        {
            return Folder.SqlConfiguration;
        }

        public string GetFolderSqlLangauage()
        {
            return Folder.SqlLanguage;
        }

        public string GetFolderSqlPlatform()
        {
            return Folder.SqlPlatform;
        }

        /// <summary>
        /// This overload takes no file name or autoClose and calls Build.Start with the shell
        /// service alone.
        /// </summary>
        public int StartBuild(IShellService shellService)
        {
            return BLL.Build.Start(shellService);
        }

        public string GetAppVersion()
        {
            return BLL.Utils.GetAppVersion();
        }

        public List<uxDtoElement> GetSystemElements(string guid, string type)
        {
            return BLL.Utils.GetSystemElements(guid, type);
        }

        /// <summary>
        /// The four SaveAsToSystem overloads differ only in the item type, and each passes the item
        /// by ref so the BLL side can replace it.
        /// </summary>
        public void SaveAsToSystem(ref uxDtoVariable variable, uxDtoElement system, string treeName, string menu, int iconIndex)
        {
            BLL.Utils.SaveAsToSystem(ref variable, system, treeName, menu, iconIndex);
        }

        public void SaveAsToSystem(ref uxDtoLoop loop, uxDtoElement system, string treeName, string menu, int iconIndex)
        {
            BLL.Utils.SaveAsToSystem(ref loop, system, treeName, menu, iconIndex);
        }

        /// <summary>
        /// guid defaults to "" and is forwarded with the value to BLL.Utils.Clone.
        /// </summary>
        public T Clone<T>(T type, string guid = "")
        {
            return BLL.Utils.Clone(type, guid);
        }

        public uxDtoVariable GetVariable(string guid)
        {
            return BLL.Utils.GetVariable(guid);
        }

        public List<uxDtoFunction> GetDrawingFunctions(string guid)
        {
            return BLL.Utils.GetDrawingFunctions(guid);
        }

        public void SaveAsToSystem(ref uxDtoFunction function, uxDtoElement system, string treeName, string menu, int iconIndex)
        {
            BLL.Utils.SaveAsToSystem(ref function, system, treeName, menu, iconIndex);
        }

        public void SaveAsToSystem(ref uxDtoLogic logic, uxDtoElement system, string treeName, string menu, int iconIndex)
        {
            BLL.Utils.SaveAsToSystem(ref logic, system, treeName, menu, iconIndex);
        }

        public void CreateExterns()
        {
            BLL.Utils.CreateExterns();
        }

        public int DeleteSystem(string guid)
        {
            return BLL.Utils.DeleteSystem(guid);
        }

        public uxDtoFunction NewSystem(string name = "")
        {
            return BLL.Utils.NewSystem(name);
        }

        public uxDtoFunction GetSystem(string guid)
        {
            return BLL.Utils.GetSystem(guid);
        }

        /// <summary>
        /// systemName defaults to "" in these by-name lookups and is forwarded as given.
        /// </summary>
        public uxDtoElement GetElementByName(string elementName, string systemName = "")
        {
            return BLL.Utils.GetElementByName(elementName, systemName);
        }

        public uxDtoFunction GetFunctionByName(string functionName, string systemName = "")
        {
            return BLL.Utils.GetFunctionByName(functionName, systemName);
        }

        public uxDtoLogic GetLogicByName(string logicName, string systemName = "")
        {
            return BLL.Utils.GetLogicByName(logicName, systemName);
        }

        public uxDtoVariable GetVariableByName(string varName, string systemName = "")
        {
            return BLL.Utils.GetVariableByName(varName, systemName);
        }

        public string GetFunctionReturnType(string guid)
        {
            return BLL.Utils.GetFunctionReturnType(guid);
        }

        public void UpdateExterns(List<uxDtoVariable> uxInputs)
        {
            BLL.Utils.UpdateExterns(uxInputs);
        }

        public List<uxDtoVariable> GetExterns(string systemGuid)
        {
            return BLL.Utils.GetExterns(systemGuid);
        }

        /// <summary>
        /// culture defaults to "" for contexts, commands and the toolbox, and the BLL side decides
        /// what that means.
        /// </summary>
        public List<uxDtoContext> GetContexts(string culture = "")
        {
            return BLL.Utils.GetContexts(culture);
        }

        public List<uxDtoCommand> GetCommands(string culture = "")
        {
            return BLL.Utils.GetCommands(culture);
        }

        public uxDtoLanguage GetLanguage(string culture)
        {
            return BLL.Utils.GetLanguage(culture);
        }

        public List<uxDtoElement> GetTreeviewFavorites()
        {
            return BLL.Utils.GetTreeviewFavorites();
        }

        public List<uxDtoFunction> GetTreeviewFunctions()
        {
            return BLL.Utils.GetTreeViewFunctions();
        }

        /// <summary>
        /// The five SaveToDatabase overloads all reach BLL.Utils.Save, chosen by argument type, and
        /// return its bool.
        /// </summary>
        public bool SaveToDatabase(uxDtoFunction function)
        {
            return BLL.Utils.Save(function);
        }

        public bool SaveToDatabase(uxDtoVariable variable)
        {
            return BLL.Utils.Save(variable);
        }

        public bool SaveToDatabase(uxDtoLogic logic)
        {
            return BLL.Utils.Save(logic);
        }

        public bool SaveToDatabase(uxDtoElement element)
        {
            return BLL.Utils.Save(element);
        }

        public bool SaveToDatabase(uxDtoManager element)
        {
            return BLL.Utils.Save(element);
        }

        /// <summary>
        /// Validation text comes from BLL.Validator for the given WinForms control and text.
        /// </summary>
        public string Validate(Control control, string text)
        {
            return BLL.Validator.Validate(control, text);
        }

        /// <summary>
        /// Passed by ref so that the prototype parsed by BLL is seen by the caller.
        /// </summary>
        public void ParseFunctionPrototypeFromCode(ref uxDtoFunction function)
        {
            BLL.Utils.ParseFunctionPrototypeFromCode(ref function);
        }


        public string GetCodePrototype(uxDtoFunction function)
        {
            return BLL.Utils.GetCodePrototype(function);
        }

        public List<uxDtoFunction> GetLatestSystem(int count)
        {
            return BLL.Utils.GetLatestSystem(count);
        }

        public List<uxDtoWelcomeIcon> GetWelcomeIcons()
        {
            return BLL.Utils.GetWelcomeIcons();
        }

        public List<uxDtoHowTo> GetHowTos()
        {
            return BLL.Utils.GetHowTos();
        }

        public string DefaultValue(string type)
        {
            return BLL.Utils.DefaultValue(type);
        }

        /// <summary>
        /// Each list method builds a new ListBuilder, so no builder state carries over between
        /// calls made from here.
        /// </summary>
        public List<List<uxDtoChooseItem>> GetAllChooseLists(string systemGuid)
        {
            return new BLL.ListBuilder().GetAllChooseLists(systemGuid);
        }

        /// <summary>
        /// refresh defaults to false and is passed on.
        /// </summary>
        public List<uxDtoChooseItem> GetAllEnumerations(bool refresh = false)
        {
            return new BLL.ListBuilder().GetAllEnumerations(refresh);
        }

        public List<string> GetAutoCompleteList(string guid)
        {
            return new BLL.ListBuilder().GetAutoCompleteList(guid);
        }

        public List<List<uxDtoChooseItem>> GetChooseLists(string guid, string drawingGuid="")
        {
            return new BLL.ListBuilder().GetChooseLists(guid, drawingGuid);
        }

        public List<string> GetEnumeration(string guid)
        {
            return new BLL.ListBuilder().GetEnumeration(guid);
        }

        public List<string> GetEnumerationByName(string name)
        {
            return new BLL.ListBuilder().GetEnumerationByName(name);
        }

        public string GetEnumerationType(string type)
        {
            return new BLL.ListBuilder().GetEnumerationType(type);
        }

        public string GetNextName(string text)
        {
            return BLL.Utils.GetNextName(text);
        }

        public List<string> GetParameterAutoComplete(string enumName, string functionName, string parameterName,
            string dataType)
        {
            return new BLL.ListBuilder().GetParameterAutoComplete(enumName, functionName, parameterName, dataType);
        }

        public ParamterDataType GetParameterDataType(string type)
        {
            return BLL.Utils.GetParameterDataType(type);
        }

        public List<string> GetParameterEnumeration(string enumName, string functionName, string parameterName,
            string dataType)
        {
            return new BLL.ListBuilder().GetParameterEnumeration(enumName, functionName, parameterName, dataType);
        }

        public List<uxDtoTreeView> GetTreeViewMenus()
        {
            return new BLL.ListBuilder().GetTreeViewMenusUxDto();
        }

        public List<uxDtoLanguage> LanguageGetAll()
        {
            return BLL.Language.GetAllUxDto();
        }

        public List<uxDtoOption> OptionsGetAll()
        {
            return BLL.Options.GetAllUxDto();
        }

        /// <summary>
        /// OptionsGetAll returns uxDtoOption items, but this method takes the BLL dtoOption type.
        /// </summary>
        public void OptionsSave(List<BLL.dtoOption> list)
        {
            new BLL.Options().Save(list);
        }

        /// <summary>
        /// Saves choose items through a new ListBuilder.
        /// </summary>
        public void Save(List<uxDtoChooseItem> list)
        {
            new BLL.ListBuilder().Save(list);
        }

        /// <summary>
        /// In the one-argument form BLL picks the culture, and the other form passes one in.
        /// </summary>
        public string _T(string text)
        {
            return BLL.Utils._T(text);
        }

        public string _T(string text, string culture)
        {
            return BLL.Utils._T(text, culture);
        }
    }
}
