/*
 * Entity row for a panel tied to a toolbox tag, with image, tooltip, rich text, panel type,
 * language and optional display order.
 */
namespace MT4.Model
{
    using System;
    
    public partial class Panel
    {
        public string ToolboxTag { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public string ToolTip { get; set; }
        public string Tag { get; set; }
        public string RichText { get; set; }
        public string PanelType { get; set; }
        public string Lang { get; set; }
    }
}
