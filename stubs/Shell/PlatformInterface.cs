// Stand-in for the DALSAFEN IDE shell's platform contract: what the shell calls on a platform module.
// It holds the public members of Interface.PlatformInstance, but for OptionsSave, whose list type
// (BLL.dtoOption) is the module's own and so cannot be named here.
using System.Collections.Generic;
using System.Windows.Forms;
using PlatformEnum;
using ShellInterface;
using UxDto;

namespace PlatformInterface
{
    public interface IPlatformService
    {
        void LoadByFile(string filename);
        void LoadEnumsFromFileSystem(string filename);
        List<uxDtoCondition> GetConditionsByGuid(string guid);
        List<uxDtoVariable> GetVariablesByFunctionParameterGuid(string functionParameterGuid);
        List<string> GetAllPlatformFunctions();
        int StartBuild(IShellService shellService, ref string mqlFileName, bool autoClose = false);
        void BuildLanguageTables();
        bool ExportSystem(string systemGuid, string filename);
        bool ExportElement(uxDtoElement element, string filename);
        void StartUpTasks();
        bool IsNativeUser(uxDtoFunction function);
        void SetDisplayInfo(ref uxDtoElement element, string systemName, string treeName, string menuPath, int iconIndex);
        string[] ParameterCategories { get; }
        bool AllowMqlEdit(uxDtoFunction function, bool admin);
        string GetExtensionDirectory();
        string TreeviewVariableMenu { get; }
        string TreeviewFunctionMenu { get; }
        string TreeviewLogicMenu { get; }
        string TreeviewLoopMenu { get; }
        uxDtoFunction LoadJsonFile(string jsonFile, bool ignoreVersion = false);
        uxDtoFunction GetEntryFunction();
        string GetReferences(string guid);
        void DeleteElement(uxDtoElement element);
        void LoadFromIdfFile(string fullpathfilename);
        List<uxDtoFunction> GetAllCustomIndicators(string path);
        void OpenWebPage(string url);
        void Copy(string sourceDirectory, string targetDirectory);
        void SetOptions(List<uxDtoOption> options);
        string GetOptionValue(string name);
        void SetOptionValue(string name, string value, bool setDefault = false);
        uxDtoOption GetOption(string name);
        void SetOption(uxDtoOption option);
        string GetPlatformTextExtension();
        string GetPlatformBinaryExtension();
        string GetProductAndFolderName();
        string GetProductNameForWindowFrame();
        string GetPlatform();
        List<uxDtoToolBox> GetToolBox(string culture = "");
        uxDtoLogic GetUxLogic(string guid);
        uxDtoLoop GetUxLoop(string guid);
        uxDtoElement GetUxElement(string guid);
        List<uxDtoPanel> GetPanels();
        List<uxDtoTreeView> GetTreeViews();
        List<uxDtoDrawingPadNode> GetDrawingPadNodes();
        List<uxDtoDrawingPadNodeRow> GetDrawingPadNodeRows();
        string GetHelpFile();
        string GetLogFile(string name);
        string GetImageFolder();
        string GetBaseFolder();
        string GetFolderSqlConfiguration();
        string GetFolderSqlLangauage();
        string GetFolderSqlPlatform();
        int StartBuild(IShellService shellService);
        string GetAppVersion();
        List<uxDtoElement> GetSystemElements(string guid, string type);
        void SaveAsToSystem(ref uxDtoVariable variable, uxDtoElement system, string treeName, string menu, int iconIndex);
        void SaveAsToSystem(ref uxDtoLoop loop, uxDtoElement system, string treeName, string menu, int iconIndex);
        T Clone<T>(T type, string guid = "");
        uxDtoVariable GetVariable(string guid);
        List<uxDtoFunction> GetDrawingFunctions(string guid);
        void SaveAsToSystem(ref uxDtoFunction function, uxDtoElement system, string treeName, string menu, int iconIndex);
        void SaveAsToSystem(ref uxDtoLogic logic, uxDtoElement system, string treeName, string menu, int iconIndex);
        void CreateExterns();
        int DeleteSystem(string guid);
        uxDtoFunction NewSystem(string name = "");
        uxDtoFunction GetSystem(string guid);
        uxDtoElement GetElementByName(string elementName, string systemName = "");
        uxDtoFunction GetFunctionByName(string functionName, string systemName = "");
        uxDtoLogic GetLogicByName(string logicName, string systemName = "");
        uxDtoVariable GetVariableByName(string varName, string systemName = "");
        string GetFunctionReturnType(string guid);
        void UpdateExterns(List<uxDtoVariable> uxInputs);
        List<uxDtoVariable> GetExterns(string systemGuid);
        List<uxDtoContext> GetContexts(string culture = "");
        List<uxDtoCommand> GetCommands(string culture = "");
        uxDtoLanguage GetLanguage(string culture);
        List<uxDtoElement> GetTreeviewFavorites();
        List<uxDtoFunction> GetTreeviewFunctions();
        bool SaveToDatabase(uxDtoFunction function);
        bool SaveToDatabase(uxDtoVariable variable);
        bool SaveToDatabase(uxDtoLogic logic);
        bool SaveToDatabase(uxDtoElement element);
        bool SaveToDatabase(uxDtoManager element);
        string Validate(Control control, string text);
        void ParseFunctionPrototypeFromCode(ref uxDtoFunction function);
        string GetCodePrototype(uxDtoFunction function);
        List<uxDtoFunction> GetLatestSystem(int count);
        List<uxDtoWelcomeIcon> GetWelcomeIcons();
        List<uxDtoHowTo> GetHowTos();
        string DefaultValue(string type);
        List<List<uxDtoChooseItem>> GetAllChooseLists(string systemGuid);
        List<uxDtoChooseItem> GetAllEnumerations(bool refresh = false);
        List<string> GetAutoCompleteList(string guid);
        List<List<uxDtoChooseItem>> GetChooseLists(string guid, string drawingGuid="");
        List<string> GetEnumeration(string guid);
        List<string> GetEnumerationByName(string name);
        string GetEnumerationType(string type);
        string GetNextName(string text);
        List<string> GetParameterAutoComplete(string enumName, string functionName, string parameterName, string dataType);
        ParamterDataType GetParameterDataType(string type);
        List<string> GetParameterEnumeration(string enumName, string functionName, string parameterName, string dataType);
        List<uxDtoTreeView> GetTreeViewMenus();
        List<uxDtoLanguage> LanguageGetAll();
        List<uxDtoOption> OptionsGetAll();
        void Save(List<uxDtoChooseItem> list);
        string _T(string text);
        string _T(string text, string culture);
    }
}
