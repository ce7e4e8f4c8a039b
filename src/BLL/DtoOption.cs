/*
 * Carries a user option's settings between MT4.Model.UserOption and the business layer. Set fills
 * this object from a model and returns this for chaining, while Model builds a new model from the
 * current values. EnumList is the one property neither conversion touches, so it holds only what
 * callers assign directly.
 */
using System.Collections.Generic;  

namespace  BLL  
{
    public class dtoOption
    {

        public dtoOption() { }
        
        public string Category { set; get; }
        public string Name { set; get; }
        public string DisplayName{ set; get; }
        public string DataType { set; get; }
        public string Value { set; get; }
        public string EnumType { set; get; }
        public string Icon { set; get; }
        public int DisplayOrder { set; get; }
        public string Lang { set; get; }
        public string ToolTip { set; get; }
        public string DefaultValue { set; get; }
        public List<string> EnumList { set; get; }

        /// <summary>
        /// Overwrites eleven properties but not EnumList, so a list assigned earlier survives when
        /// an instance is refilled; a null option throws NullReferenceException on the first read.
        /// </summary>
        public dtoOption Set(MT4.Model.UserOption option)
        {
            Name = option.Name;
            DisplayName = option.DisplayName;

            Category = option.Category;
            DataType = option.DataType;
            Value = option.Value;
            EnumType = option.EnumType;
            Icon = option.Icon;
            // The explicit cast is needed because the model's DisplayOrder does not convert
            // implicitly to int.
            DisplayOrder = (int)option.DisplayOrder;
            Lang = option.Lang;
            ToolTip = option.ToolTip;
            DefaultValue = option.DefaultValue;

            return this;
        }
        public MT4.Model.UserOption Model
        {
            get
            {

                // Creates a new UserOption on each get, and EnumList is left out, so any list held
                // here never reaches the model.
                return new MT4.Model.UserOption
                {
                    Name = Name,
                    DisplayName = DisplayName,

                    Category = Category,
                    DataType= DataType ,
                    Value=Value ,
                    EnumType=EnumType , 
                    Icon=Icon ,
                    DisplayOrder= DisplayOrder ,
                    Lang=Lang ,
                    ToolTip=ToolTip ,
                    DefaultValue=DefaultValue,
                };
            }
        }


    }
}
