/*
 * Holds the single tag of an element as a name and a value, converted both ways with the stored
 * model; Model gives a new model on each read, and Set returns this.
 */
namespace BLL
{
    public class dtoTag : IModel<MT4.Model.Tag, dtoTag>
    {
        public string ElementGuid;
        public string Name;
        public string Value;

        public MT4.Model.Tag Model
        {
            get
            {
                return new MT4.Model.Tag
                {
                    ElementGuid = ElementGuid,
                    Name = Name,
                    Value = Value
                };
            }
        }

        public dtoTag Set(MT4.Model.Tag model)
        {
            ElementGuid = model.ElementGuid;
            Name = model.Name;
            Value = model.Value;
            return this;
        }
    }
}
