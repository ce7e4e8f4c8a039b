/*
 * Represents a logic element, set up at construction with its name, system name, type, help topic
 * and tree-view display info.
 */
using System;
using BLL.Engines.Mql4;
namespace BLL
{
    public class dtoLogic : dtoElement, IModel<MT4.Model.Element, dtoElement>
    {
        public dtoLogic(string systemName,string name = "") : base("")
        {
            // An empty name requests the next generated logic name.
            Name = name == "" ? Utils.GetNextName("logic") : name;
            SystemName = systemName;
            Type = "logic";
            HelpTopic = "logic";
            SetDisplayInfo(systemName, "treeview-logic", Interface.PlatformService.Instance.TreeviewLogicMenu,5);
        }
    }
}
