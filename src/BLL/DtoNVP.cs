/*
 * Holds one named value of an element, copied both ways with the stored model; dtoElement.AddNvp
 * keeps the names unique within an element, and GetNvpValue reads a value by its name.
 */
namespace BLL
{
    public class dtoNVP : IModel<MT4.Model.NVP, dtoNVP>
    {
        public string ElementGuid;
        public string Name;
        public string Value;

        public MT4.Model.NVP Model
        {
            get
            {
                return new MT4.Model.NVP
                {
                    ElementGuid = ElementGuid,
                    Name = Name,
                    Value = Value
                };
            }
        }

        public dtoNVP Set(MT4.Model.NVP model)
        {
            ElementGuid = model.ElementGuid;
            Name = model.Name;
            Value = model.Value;
            return this;
        }
    }
}
