/*
 * Entity row for a user icon identified by Guid, with type, file name, name and display name.
 */
namespace MT4.Model
{
    using System;
    
    public partial class UserIcon
    {
        public string Guid { get; set; }
        public string IconType { get; set; }
        public string Filename { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
