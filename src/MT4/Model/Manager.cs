/*
 * Child record of an element holding its manager type; both Set overloads copy that type from a
 * business or UI DTO and return this, generating a new GUID when newGuid is true.
 */
using System;

namespace MT4.Model
{
    public class Manager
    {
        public Manager Set(BLL.dtoManager manager,bool newGuid)
        {

            ElementGuid = newGuid == false ? manager.ElementGuid : Guid.NewGuid().ToString();
            ManagerTypeType = manager.ManagerTypeType;
            return this;
        }

        public Manager Set(UxDto.uxDtoManager manager, bool newGuid)
        {

            ElementGuid = newGuid == false ? manager.ElementGuid : Guid.NewGuid().ToString();
            ManagerTypeType =manager.ManagerTypeType;
            return this;
        }

        public string ElementGuid { get; set; }
        public string ManagerTypeType { get; set; }

        public virtual Element Element { get; set; }
    }
}
