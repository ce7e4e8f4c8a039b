/*
 * Declares a contract for supplying UI selection data: nested lists of choose items looked up by a
 * guid, string lists for enumerations and autocompletion, tree view menus, and saving a list of
 * choose items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using MT4.Model;

using UxDto;

namespace BLL
{
    public interface IListBuilder
    {
        /// <summary>
        /// drawingGuid defaults to an empty string, so callers may pass only the guid.
        /// </summary>
        List<List<uxDtoChooseItem>> GetChooseLists(string guid, string drawingGuid = "");
        List<List<uxDtoChooseItem>> GetAllChooseLists(string systemGuid);
        List<string> GetAutoCompleteList(string guid);
        List<string> GetEnumeration(string guid);
        List<string> GetEnumerationByName(string name);
        string GetEnumerationType(string name);
        List<string> GetParameterEnumeration(string enumName, string functionName, string parameterName, string dataType);
        List<string> GetParameterAutoComplete(string enumName, string functionName, string parameterName, string dataType);
        /// <summary>
        /// refresh defaults to false when omitted.
        /// </summary>
        List<uxDtoChooseItem> GetAllEnumerations(bool refresh = false);
        void Save(List<uxDtoChooseItem> list);
        List<TreeView> GetTreeViewMenus();
    }
}
