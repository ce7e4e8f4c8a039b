/*
 * Extends the element dto with the fields of a variable and converts both ways with the stored
 * variable model. Model fills the shared element fields through ToModel and then adds its own,
 * while Set copies its own fields before passing the rest to the base Set. Three constructors give
 * a bare variable, a new system variable with defaults, or a copy of a stored variable under a new
 * guid.
 */
using System;
namespace BLL
{
    public class dtoVariable : dtoElement, IModel<MT4.Model.Variable, dtoVariable>
    {
        public string DataType;
        public string VarType;
        public string DefaultValue;
        public string Value;
        public string ParmCategory;
        public bool bOnOpenTradeList;
        public bool bOnInputList;
        public string EnumName;
        public int DisplayOrder;
        public string FunctionParameterGuid;
        public string UserControl;

        public dtoVariable() : base("")
        {
            Type = "variable";
        }

        /// <summary>
        /// A new variable starts as a system double with value 0, shown in the variable tree under
        /// the platform's variable menu with icon 4.
        /// </summary>
        public dtoVariable(string guid, string systemName, string name) : base(guid)
        {
            Name = name;
            SystemName = systemName;
            Type = "variable";
            DataType = "double";
            VarType = "system";
            DefaultValue = "0";
            Value = "0";
            ParmCategory = "";
            EnumName = "";
            HelpTopic = "variable";
            SetDisplayInfo(systemName, "treeview-variable", Interface.PlatformService.Instance.TreeviewVariableMenu, 4);
        }

        public dtoVariable(MT4.Model.Variable variable, string guid = "") : base(guid == "" ? Guid.NewGuid().ToString() : guid)
        {
            // The base constructor has already chosen the guid; it is kept here because Set
            // overwrites ElementGuid with the model's, and UpdateGuid then moves the element and
            // all its parts back onto it.
            guid = ElementGuid;
            Set(variable);
            UpdateGuid(guid);
        }

        /// <summary>
        /// Hides the base Model, so through a dtoElement reference only the element fields come
        /// back.
        /// </summary>
        public new MT4.Model.Variable Model
        {
            get
            {
                var inst = ToModel(new MT4.Model.Variable());
                inst.DataType = DataType;
                inst.VarType = VarType;
                inst.DefaultValue = DefaultValue;
                inst.Value = Value;
                inst.Category = ParmCategory ?? "";
                // The two list flags are stored as the text of the bool, and Set reads them back
                // by comparing with the text of true, so any other text reads as false.
                inst.bOnOpenTradeList = bOnOpenTradeList.ToString();
                inst.bOnInputList = bOnInputList.ToString();
                inst.EnumName = EnumName;
                inst.DisplayOrder = DisplayOrder;
                inst.FunctionParameterGuid = FunctionParameterGuid;
                inst.UserControl = UserControl;
                return inst;
            }
        }

        public dtoVariable Set(MT4.Model.Variable variable)
        {
            DataType = variable.DataType;
            VarType = variable.VarType;
            DefaultValue = variable.DefaultValue;
            Value = variable.Value;
            ParmCategory = variable.Category;
            bOnOpenTradeList = variable.bOnOpenTradeList == true.ToString();
            bOnInputList = variable.bOnInputList == true.ToString();
            EnumName = variable.EnumName;
            DisplayOrder = variable.DisplayOrder.GetValueOrDefault();
            FunctionParameterGuid = variable.FunctionParameterGuid;
            UserControl = variable.UserControl;
            base.Set(variable);
            return this;
        }
    }
}
