/*
 * Entity row for a selectable language with its icon and optional display order.
 */
namespace MT4.Model
{
    using System;
    
    public partial class Language
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public string Lang { get; set; }
    }
}
