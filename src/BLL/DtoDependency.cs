/*
 * Copies one dependency of an element between the stored model and plain fields: Model builds a
 * fresh model from the fields on every read, and Set fills the fields from a model and returns
 * this for chaining.
 */
namespace BLL
{
    public class dtoDependency : IModel<MT4.Model.Dependency, dtoDependency>
    {
        public string ElementGuid;
        public string DependencyGuid;
        public string Type;
        public string Name;
        public string Data;

        public MT4.Model.Dependency Model
        {
            get
            {
                // Each read gives a new object, so changing it does not touch this dto.
                return new MT4.Model.Dependency
                {
                    ElementGuid = ElementGuid,
                    DependencyGuid = DependencyGuid,
                    Type = Type,
                    Name = Name,
                    Data = Data
                };
            }
        }

        public dtoDependency Set(MT4.Model.Dependency model)
        {
            ElementGuid = model.ElementGuid;
            DependencyGuid = model.DependencyGuid;
            Type = model.Type;
            Name = model.Name;
            Data = model.Data;
            return this;
        }
    }
}
