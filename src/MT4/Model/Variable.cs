/*
 * Variable element holding a data type, a value, a default and list flags, optionally owned by a
 * function through FunctionParameterGuid. The Set overloads copy these fields and prepare the
 * Offset, then hand off to the base element Set, which fills in the offset and the shared fields.
 * That order matters because the base only fills an Offset that already exists.
 */
using System;

namespace MT4.Model
{
    public class Variable : Element
    {
        /// <summary>
        /// Defaults to a system variable of type double with value and default "0",
        /// FunctionParameterGuid "0", listed under the variable tree with icon 4.
        /// </summary>
        public Variable(string name, string guid, string systemName, string systemGuid) : base(name, guid, systemName, systemGuid) 
        {
            Type = "variable";
            DataType = "double";
            VarType = "system";
            DefaultValue = "0";
            Value = "0";
            Category = "";
            bOnOpenTradeList = "";
            bOnInputList = "";
            EnumName = "";
            DisplayOrder = 0;
            FunctionParameterGuid = "0";

            InitDisplayInfo(systemName, "treeview-variable", Interface.PlatformService.Instance.TreeviewVariableMenu, 4);
        }

        public Variable Set(BLL.dtoVariable variable,bool newGuid=false)
        {
            DataType = variable.DataType;
            VarType = variable.VarType;
            DefaultValue = variable.DefaultValue;
            Value = variable.Value;
            // A null category becomes an empty string.
            Category = variable.ParmCategory == null ? "" : variable.ParmCategory;
            // The list flags are stored as the text form of the DTO's values.
            bOnOpenTradeList = variable.bOnOpenTradeList.ToString();
            bOnInputList = variable.bOnInputList.ToString();
            EnumName = variable.EnumName;
            DisplayOrder = variable.DisplayOrder;
            // A null FunctionParameterGuid becomes "0".
            FunctionParameterGuid = variable.FunctionParameterGuid == null ? "0" : variable.FunctionParameterGuid;
            if (variable.Offset != null)
            {
                // Only an empty Offset is created here. base.Set fills it, because it applies the
                // DTO's offset whenever this.Offset is non-null, so this step must come before
                // base.Set.
                this.Offset = new Model.Offset();
            }
            base.Set(variable,newGuid);
            return this;
        }


        public Variable Set(UxDto.uxDtoVariable variable, bool newGuid = false)
        {
            DataType = variable.DataType;
            VarType = variable.VarType;
            DefaultValue = variable.DefaultValue;
            Value = variable.Value;
            Category = variable.ParmCategory == null ? "" : variable.ParmCategory;
            bOnOpenTradeList = variable.bOnOpenTradeList.ToString();
            bOnInputList = variable.bOnInputList.ToString();
            EnumName = variable.EnumName;
            DisplayOrder = variable.DisplayOrder;
            FunctionParameterGuid = variable.FunctionParameterGuid == null ? "0" : variable.FunctionParameterGuid;
            // When the DTO has no offset, the Offset is replaced by one produced by the program
            // mapper from a blank Offset.
            if (variable.Offset == null)
                this.Offset = ProgramMain.Program.Mapper.Map<Model.Offset>(new Model.Offset());
            else
            {
                if (this.Offset == null) this.Offset = new Model.Offset();
                // base.Set applies the offset again from the same DTO, so with newGuid true the
                // GUID it generates replaces this one.
                this.Offset.Set(variable.Offset, newGuid);
            }
            base.Set(variable, newGuid);
            return this;
        }

        /// <summary>
        /// Leaves every field null except FunctionParameterGuid, which starts as "2".
        /// </summary>
        public Variable()
        {
            FunctionParameterGuid = "2";
        }

        public string DataType { get; set; }
        public string VarType { get; set; }
        public string DefaultValue { get; set; }
        public string Value { get; set; }
        public string bOnOpenTradeList { get; set; }
        public string bOnInputList { get; set; }
        public string EnumName { get; set; }
        public int? DisplayOrder { get; set; }
        public string FunctionParameterGuid { get; set; }
        public string Category { get; set; }
        public string UserControl { get; set; }

        public virtual Function Function { get; set; }
    }
}
