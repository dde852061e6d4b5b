using System;
using System.Diagnostics;
using System.IO;

namespace MB.CPNT.Internal.Utilities
{
    /// <summary>
    /// Runs spddump.exe, found beside this assembly, which reads the memory modules' SPD data.
    /// </summary>
    sealed class SpdDumpAssistant
    {
        public const string ToolName = "spddump.exe";
        private const int TimeoutMilliseconds = 30000;

        public static SpdDumpAssistant Instance { get; } = new SpdDumpAssistant();

        private SpdDumpAssistant()
        {
        }

        public string ToolPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, ToolName); }
        }

        /// <summary>
        /// True when the tool ran and ended with exit code 0. A missing tool, a start failure or
        /// a non-zero exit code gives false; forceExit is true when the tool did not end in time
        /// and was killed.
        /// </summary>
        public bool ExecuteSpdDump(out bool forceExit)
        {
            forceExit = false;
            if (!File.Exists(ToolPath))
            {
                return false;
            }

            try
            {
                ProcessStartInfo info = new ProcessStartInfo(ToolPath)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = AppContext.BaseDirectory
                };
                using (Process process = Process.Start(info))
                {
                    if (!process.WaitForExit(TimeoutMilliseconds))
                    {
                        process.Kill(true);
                        forceExit = true;
                        return false;
                    }
                    return process.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
