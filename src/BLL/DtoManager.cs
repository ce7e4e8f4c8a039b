/*
 * Copies the single manager type of an element between the stored model and plain fields; Model
 * builds a new model on each read, and Set fills this from a model and returns it.
 */
namespace BLL
{
    public class dtoManager : IModel<MT4.Model.Manager, dtoManager>
    {
        public string ElementGuid;
        public string ManagerTypeType;

        public MT4.Model.Manager Model
        {
            get
            {
                return new MT4.Model.Manager
                {
                    ElementGuid = ElementGuid,
                    ManagerTypeType = ManagerTypeType
                };
            }
        }

        public dtoManager Set(MT4.Model.Manager model)
        {
            ElementGuid = model.ElementGuid;
            ManagerTypeType = model.ManagerTypeType;
            return this;
        }
    }
}
