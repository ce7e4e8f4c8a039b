/*
 * Offset settings of an element: an action, a value, a point and an enabled flag. The Set
 * overloads copy these from a business or UI DTO and, unlike the other child records, return
 * nothing, because Element and Variable call them on an instance they already hold.
 */
using System;
using System.Text;

namespace MT4.Model
{
    public class Offset
    {
        public void  Set(BLL.dtoOffset offset,bool newGuid)
        {
            Action = offset.Action;
            OffsetValue = offset.OffsetValue;
            Point = offset.Point;
            bOffsetEnabled = BLL.Utils.Convert(offset.bOffsetEnabled);
            // The GUID is assigned last; with newGuid true every call generates another one.
            ElementGuid = newGuid == false ? offset.ElementGuid : Guid.NewGuid().ToString();
        }


        public void Set(UxDto.uxDtoOffset offset, bool newGuid)
        {
            Action = offset.Action;
            OffsetValue = offset.OffsetValue;
            Point = offset.Point;
            bOffsetEnabled = BLL.Utils.Convert(offset.bOffsetEnabled);
            ElementGuid = newGuid == false ? offset.ElementGuid : Guid.NewGuid().ToString();
        }

        public string Action { get; set; }
        public string OffsetValue { get; set; }
        public string Point { get; set; }
        public int? bOffsetEnabled { get; set; }
        public string ElementGuid { get; set; }

        public virtual Element Element { get; set; }
    }
}
