/*
 * Carries where an element is shown, by tree, menu path, pane, order and icons, and converts it
 * both ways with the stored model: Model builds a new model from the fields and Set copies a model
 * in and returns this.
 */
namespace BLL
{
    public class dtoDisplayInfo : IModel<MT4.Model.DisplayInfo, dtoDisplayInfo>
    {
        public string ElementGuid;
        public string ToolBoxPaneName;
        public string TreeviewName;
        public string TreeviewMenuPath;
        public int DisplayOrder;
        public int IconIndexSmall;
        public int IconIndexMedium;
        public int IconIndexLarge;

        public MT4.Model.DisplayInfo Model
        {
            get
            {
                return new MT4.Model.DisplayInfo
                {
                    ElementGuid = ElementGuid,
                    ToolBoxPaneName = ToolBoxPaneName,
                    TreeviewName = TreeviewName,
                    TreeviewMenuPath = TreeviewMenuPath,
                    DisplayOrder = DisplayOrder,
                    IconIndexSmall = IconIndexSmall,
                    IconIndexMedium = IconIndexMedium,
                    IconIndexLarge = IconIndexLarge
                };
            }
        }

        /// <summary>
        /// Null icon indexes in the model become 0 here, so a round trip through Set and then Model
        /// writes 0 where the store had none.
        /// </summary>
        public dtoDisplayInfo Set(MT4.Model.DisplayInfo model)
        {
            ElementGuid = model.ElementGuid;
            ToolBoxPaneName = model.ToolBoxPaneName;
            TreeviewName = model.TreeviewName;
            TreeviewMenuPath = model.TreeviewMenuPath;
            // DisplayOrder is copied as it is; dtoElement.Set sorts the rows by it before they
            // reach this method.
            DisplayOrder = model.DisplayOrder;
            IconIndexSmall = model.IconIndexSmall.GetValueOrDefault();
            IconIndexMedium = model.IconIndexMedium.GetValueOrDefault();
            IconIndexLarge = model.IconIndexLarge.GetValueOrDefault();
            return this;
        }
    }
}
