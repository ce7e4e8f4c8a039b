namespace BLL
{
    /// <summary>
    ///     IModel interface
    /// </summary>
    public interface IModel<modelT, dtoT>
    {
        modelT Model { get; }
        /// <summary>
        /// Set takes a modelT and returns a dtoT.
        /// </summary>
        dtoT Set(modelT type);
    }
}
