/*
 * Holds the single offset of an element and converts it both ways with the stored model through
 * Model and Set, which returns this for chaining.
 */
namespace BLL
{
    public class dtoOffset : IModel<MT4.Model.Offset, dtoOffset>
    {
        public string ElementGuid;
        public string Action;
        public string OffsetValue;
        public string Point;
        public bool bOffsetEnabled;

        public MT4.Model.Offset Model
        {
            get
            {
                return new MT4.Model.Offset
                {
                    ElementGuid = ElementGuid,
                    Action = Action,
                    OffsetValue = OffsetValue,
                    Point = Point,
                    bOffsetEnabled = Utils.Convert(bOffsetEnabled)
                };
            }
        }

        public dtoOffset Set(MT4.Model.Offset model)
        {
            ElementGuid = model.ElementGuid;
            Action = model.Action;
            OffsetValue = model.OffsetValue;
            Point = model.Point;
            // A positive stored flag reads as true and null or zero as false; Model writes it back
            // as 1 or 0.
            bOffsetEnabled = Utils.Convert(model.bOffsetEnabled);
            return this;
        }
    }
}
