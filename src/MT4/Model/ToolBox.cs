/*
 * Entity row for a toolbox entry with tooltip, tag, image, type, language and optional display
 * order.
 */
namespace MT4.Model
{
    using System;
    
    public partial class ToolBox
    {
        public string Name { get; set; }
        public string Tooltip { get; set; }
        public string Tag { get; set; }
        public string Image { get; set; }
        public string Type { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public string Lang { get; set; }
    }
}
