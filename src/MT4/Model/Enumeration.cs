/*
 * Entity row for one named value of an enum type on a platform, with optional display order and a
 * user value.
 */
namespace MT4.Model
{
    using System;
    
    public partial class Enumeration
    {
        public string Platform { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string EnumType { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public string UserValue { get; set; }
    }
}
