/*
 * Entity row holding a numbered row's in and out text, its language and an internal name.
 */
namespace MT4.Model
{
    public partial class DrawingPadNodeRow
    {
        public int RowId { get; set; }
        public int RowNumber { get; set; }
        public string InText { get; set; }
        public string OutText { get; set; }
        public string Lang { get; set; }
        public string InternalName { get; set; }
    }
}
