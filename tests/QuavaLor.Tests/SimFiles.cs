using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuavaLor.Tests
{
    // The native stand-ins' files for one test: the default hardware file (GVSIM_HARDWARE unset), and
    // a fresh state file (GVSIM_STATE) and call log (GVSIM_LOG); Dispose clears the three variables
    // and deletes the files.
    public sealed class SimFiles : IDisposable
    {
        public readonly string Log = Path.GetTempFileName(), State = Path.GetTempFileName();

        public SimFiles()
        {
            Environment.SetEnvironmentVariable("GVSIM_HARDWARE", null);
            Environment.SetEnvironmentVariable("GVSIM_STATE", State);
            Environment.SetEnvironmentVariable("GVSIM_LOG", Log);
        }

        // the call log, one line "function id=0xID field=value ..." per call that reached a device
        public string[] Calls() => File.ReadAllLines(Log);

        // the named fields of a log line
        public static Dictionary<string, string> Fields(string line) =>
            line.Split(' ').Skip(1).Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1]);

        public void Dispose()
        {
            foreach (var v in new[] { "GVSIM_HARDWARE", "GVSIM_STATE", "GVSIM_LOG" })
                Environment.SetEnvironmentVariable(v, null);
            File.Delete(Log);
            File.Delete(State);
        }
    }

    // Profile's per-user folder pointed at a fresh temp folder, deleted by Dispose.
    public sealed class ProfileFolder : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "profiles-" + Guid.NewGuid().ToString("N"));

        public ProfileFolder()
        {
            Profile.Folder = folder;
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }
}
