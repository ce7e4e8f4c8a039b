/*
 * Entity row for a context entry grouped by GroupName, with image, language, tag, display order
 * and nullable RangeId and BeginGroup integers.
 */
namespace MT4.Model
{
    using System;
    
    public partial class Context
    {
        public string GroupName { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public Nullable<int> RangeId { get; set; }
        public Nullable<int> BeginGroup { get; set; }
        public string Lang { get; set; }
        public int Id { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public string Tag { get; set; }
    }
}
