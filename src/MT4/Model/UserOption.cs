/*
 * One user option setting, filled from a BLL dtoOption by Set.
 */
using BLL;

namespace MT4.Model
{
    public class UserOption
    {
        /// <summary>
        /// Copies eleven values and returns this for chaining.
        /// </summary>
        public UserOption Set(dtoOption option)
        {
            Name = option.Name;
            DisplayName = option.DisplayName;
            Category = option.Category;
            DataType = option.DataType;
            Value = option.Value;
            EnumType = option.EnumType;
            Icon = option.Icon;
            DisplayOrder = option.DisplayOrder;
            Lang = option.Lang;
            ToolTip = option.ToolTip;
            DefaultValue = option.DefaultValue;
            return this;
        }

        public string Category { get; set; }

        public string Name { get; set; }

        public string DataType { get; set; }

        public string Value { get; set; }

        public string EnumType { get; set; }

        public string Icon { get; set; }

        public int? DisplayOrder { get; set; }

        public string Lang { get; set; }

        public string ToolTip { get; set; }

        public string DefaultValue { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Set does not touch Platform, so it keeps whatever it held before; on a new UserOption it
        /// is null.
        /// </summary>
        public string Platform { get; set; }
    }
}
