/*
 * Entity row for a tree view group, with menu names, image, tooltip, language, optional display
 * order and a non-display name.
 */
namespace MT4.Model
{
    using System;
    
    public partial class TreeView
    {
        public string GroupName { get; set; }
        public string MenuNames { get; set; }
        public string ImageName { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public string ToolTip { get; set; }
        public string Lang { get; set; }
        public string NonDisplayName { get; set; }
    }
}
