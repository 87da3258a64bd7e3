// Replacement for the AndroidLib library (RegawMOD.Android): finds and runs the outside tools
// (adb, fastboot, aapt, jarsigner, keytool) beside the program or on PATH.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace RegawMOD.Android
{
    internal static class Tool
    {
        /// <summary>
        /// Full path of a tool: beside the program first (name.exe on Windows), then on PATH.
        /// </summary>
        internal static string Find(string name)
        {
            string file = Path.DirectorySeparatorChar == '\\' ? name + ".exe" : name;
            string beside = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            if (File.Exists(beside))
                return beside;
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                try
                {
                    string candidate = Path.Combine(dir.Trim('"'), file);
                    if (File.Exists(candidate))
                        return candidate;
                }
                catch (ArgumentException) { }
            }
            return file;
        }

        internal static bool Exists(string name)
        {
            return Path.IsPathRooted(Find(name));
        }

        /// <summary>
        /// Runs a tool with the given argument line, waits for it and returns its exit code.
        /// </summary>
        internal static int Run(string name, string arguments, out string output, out string error)
        {
            var info = new ProcessStartInfo(Find(name), arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true
            };
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Close();
                Task<string> stdout = process.StandardOutput.ReadToEndAsync();
                Task<string> stderr = process.StandardError.ReadToEndAsync();
                process.WaitForExit();
                output = stdout.Result;
                error = stderr.Result;
                return process.ExitCode;
            }
        }
    }
}
