/*
 * Name and value tag for an element, filled from a business or UI DTO by the Set overloads, which
 * keep the DTO's GUID unless newGuid is true.
 */
using System;

namespace MT4.Model 
{
    public class Tag 
    {
        public void Set(BLL.dtoTag tag,bool newGuid)
        {
            ElementGuid = newGuid == false ? tag.ElementGuid : Guid.NewGuid().ToString() ;
            Name = tag.Name;
            Value = tag.Value;
        }

        public void Set(UxDto.uxDtoTag tag, bool newGuid)
        {
            ElementGuid = newGuid == false ? tag.ElementGuid : Guid.NewGuid().ToString();
            Name = tag.Name;
            Value = tag.Value;
        }

        /// <summary>
        /// Prints only the GUID.
        /// </summary>
        public override string ToString()
        {
            return ElementGuid;
        }

        public string ElementGuid { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public virtual Element Element { get; set; }
    }
}
