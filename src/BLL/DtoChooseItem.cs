/*
 * Holds one selectable list entry as public fields with no behaviour, so callers set and read
 * every value directly.
 */
using System;
namespace BLL
{
    public class dtoChooseItem
    {
        public string ListName;
        public int DisplayOrder;
        public string Name;
        public string UserValue;
        public string Type;
        public string Source;
        public string Author;
        public string Tooltip;
        public string Guid;
    }
}
