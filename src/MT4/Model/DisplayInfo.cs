/*
 * Stores where and how an element is shown: toolbox pane, treeview name and menu path, display
 * order and three icon indexes. Two Set overloads copy these from a BLL or ux DTO.
 */
using System;
using BLL;
using UxDto;

namespace MT4.Model
{
    public class DisplayInfo
    {
        /// <summary>
        /// newGuid defaults to false, which keeps the source ElementGuid; true replaces it with a
        /// fresh Guid string. Returns this and leaves Element as it is.
        /// </summary>
        public DisplayInfo Set(dtoDisplayInfo displayinfo, bool newGuid=false)
        {
            ElementGuid = newGuid?Guid.NewGuid().ToString(): displayinfo.ElementGuid;
            ToolBoxPaneName = displayinfo.ToolBoxPaneName;
            TreeviewName = displayinfo.TreeviewName;
            TreeviewMenuPath = displayinfo.TreeviewMenuPath;
            DisplayOrder = displayinfo.DisplayOrder;
            IconIndexSmall = displayinfo.IconIndexSmall;
            IconIndexMedium = displayinfo.IconIndexMedium;
            IconIndexLarge = displayinfo.IconIndexLarge;
            return this;
        }

        /// <summary>
        /// Same copy as above for the ux type.
        /// </summary>
        public DisplayInfo Set(uxDtoDisplayInfo displayinfo, bool newGuid = false)
        {
            ElementGuid = newGuid ? Guid.NewGuid().ToString() : displayinfo.ElementGuid;
            ToolBoxPaneName = displayinfo.ToolBoxPaneName;
            TreeviewName = displayinfo.TreeviewName;
            TreeviewMenuPath = displayinfo.TreeviewMenuPath;
            DisplayOrder = displayinfo.DisplayOrder;
            IconIndexSmall = displayinfo.IconIndexSmall;
            IconIndexMedium = displayinfo.IconIndexMedium;
            IconIndexLarge = displayinfo.IconIndexLarge;
            return this;
        }

        public string ElementGuid { get; set; }

        public string ToolBoxPaneName { get; set; }

        public string TreeviewName { get; set; }

        public string TreeviewMenuPath { get; set; }

        public int DisplayOrder { get; set; }

        /// <summary>
        /// The three icon indexes are nullable, and a null from the source is copied as null.
        /// </summary>
        public int? IconIndexSmall { get; set; }

        public int? IconIndexMedium { get; set; }

        public int? IconIndexLarge { get; set; }

        public virtual Element Element { get; set; }
    }
}
