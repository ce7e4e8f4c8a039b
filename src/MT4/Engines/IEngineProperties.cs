namespace MT4.Engines
{
    /// <summary>
    ///     IEngineProperties interface
    /// </summary>
    public interface IEngineProperties 
    {
        /// <summary>
        ///     Extension to create the language class file
        /// </summary>
        string Extension { get; }

    }
}
