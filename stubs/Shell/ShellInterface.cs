// Stand-in for the DALSAFEN IDE shell's own contract: what a platform module asks of the shell.
using System;
using System.Resources;

namespace ShellInterface
{
    public interface IShellService
    {
        string SelectedSystemGuid { get; }
        string SelectedSystemName { get; }
        string Culture { get; }
        int BuildNumber { get; }
        ResourceManager ResourceManager { get; }
        void Log(string message);
        void Log(Exception ex);
        void Log(string name, string text);
        void SaveAllDrawings();
    }
}

namespace PlatformEnum
{
    /// <summary>
    /// The data types of a function parameter, as the shell's parameter editors know them.
    /// </summary>
    public enum ParamterDataType
    {
        Double,
        Integer,
        Boolean,
        String,
        Color,
        DateTime,
        Literal,
        Void
    }
}
