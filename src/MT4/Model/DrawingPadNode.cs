/*
 * Entity row describing how one node looks on the drawing pad: color, width, rounding, element
 * type, optional height override and image, linked to a row through RowId.
 */
namespace MT4.Model
{
    using System;
    
    public partial class DrawingPadNode
    {
        public int NodeId { get; set; }
        public Nullable<int> RowId { get; set; }
        public string Color { get; set; }
        public Nullable<float> Width { get; set; }
        public Nullable<int> Rounded { get; set; }
        public string ElementType { get; set; }
        public Nullable<float> HeightOverride { get; set; }
        public string ImageName { get; set; }
    }
}
