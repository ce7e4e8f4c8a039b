/*
 * Entity row for an icon on a welcome screen, carrying image, icon text, tooltip caption and text,
 * position, system type, element guid and language.
 */
namespace MT4.Model
{
    public partial class WelcomeIcon
    {
        public string IconType { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Image { get; set; }
        public string IconText { get; set; }
        public string ToolTipCaption { get; set; }
        public string ToolTipText { get; set; }
        public string Position { get; set; }
        public string SystemType { get; set; }
        public string ElementGuid { get; set; }
        public string Lang { get; set; }
    }
}
