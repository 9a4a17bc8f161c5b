// Stand-in for the outside helper class GvComApp.ExecUtil (not vendor code).
using System.Diagnostics;

namespace GvComApp
{
    public static class ExecUtil
    {
        /// <summary>Runs the program with the arguments and waits until it exits.</summary>
        public static void Action(string exePath, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(exePath, args) { UseShellExecute = false, CreateNoWindow = true }))
                p.WaitForExit();
        }
    }
}
