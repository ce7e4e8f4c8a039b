/*
 * Name and value pair belonging to an element; each Set overload copies both strings from a DTO
 * and returns this, keeping the DTO's GUID unless newGuid is true.
 */
using System;

namespace MT4.Model
{
    public class NVP
    {   
        public NVP Set(BLL.dtoNVP nvp,bool newGuid)
        {
            ElementGuid = newGuid == false ? nvp.ElementGuid : Guid.NewGuid().ToString();
            Name = nvp.Name;
            Value = nvp.Value;
            return this;
        }

        public NVP Set(UxDto.uxDtoNVP nvp, bool newGuid)
        {
            ElementGuid = newGuid == false ? nvp.ElementGuid : Guid.NewGuid().ToString();
            Name = nvp.Name;
            Value = nvp.Value;
            return this;
        }

        public string ElementGuid { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public virtual Element Element { get; set; }
    }
}
