// Stand-in for the DALSAFEN IDE shell's globals: the platform it was started with, and its message log.
using System;
using PlatformInterface;
using ShellInterface;

public static class Globals
{
    public static class Active
    {
        public static IPlatformService PlatformService;
        public static IShellService ShellService;
    }

    public static class Message
    {
        public static void Log(string text)
        {
            if (Active.ShellService != null) Active.ShellService.Log(text);
            else Console.WriteLine(text);
        }

        public static void Log(Exception ex)
        {
            if (Active.ShellService != null) Active.ShellService.Log(ex);
            else Console.WriteLine(ex);
        }
    }
}
