/*
 * Runs a compiler on one file as a hidden child process, merges its stdout and stderr, and appends
 * the command line and optionally that output to the caller's log.
 */
namespace BLL 
{
    using System.Diagnostics;

    public static class vProcess
    {
        public static bool Compile(string compiler, string args, string filename, ref string stdout, ref string stderr, bool writeOutput, ref string log)
        {
            try
            {
                filename = "\"" + filename + "\"";

                var si = new ProcessStartInfo(compiler);
                // No separator is added, so args must start with a space.
                si.Arguments = filename + args;
                si.CreateNoWindow = true;
                si.UseShellExecute = false;
                si.RedirectStandardOutput = true;
                si.RedirectStandardError = true;

                using (var proc = Process.Start(si))
                {
                    // Draining stderr asynchronously while reading stdout keeps a full pipe from
                    // blocking the child.
                    var stderrTask = proc.StandardError.ReadToEndAsync();
                    stdout = proc.StandardOutput.ReadToEnd();
                    stderr = stderrTask.Result;
                    stdout = stdout + stderr;
                    proc.WaitForExit();
                }
                log += compiler + " " + si.Arguments;

                if (writeOutput)
                    log += stdout;
            }
            catch (System.Exception ex)
            {
                log += string.IsNullOrEmpty(ex.Message) ? "compiler exception" : ex.Message;
                // Only exceptions give false; compiler errors still return true.
                return false;
            }
            return true;
        }
    }
}
