/*
 * Entity row for a how-to entry: title, tag, tooltip, type, link, help link, display order, image
 * and language.
 */
namespace MT4.Model
{
    using System;
    
    public partial class HowTo
    {
        public string Title { get; set; }
        public string Tag { get; set; }
        public string ToolTip { get; set; }
        public string Type { get; set; }
        public string Link { get; set; }
        public string HelpLink { get; set; }
        public int DisplayOrder { get; set; }
        public string Image { get; set; }
        public string Lang { get; set; }
    }
}
