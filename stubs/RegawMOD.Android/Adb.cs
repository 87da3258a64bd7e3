// Replacement for the AndroidLib library (RegawMOD.Android): forms and runs adb commands.
using System.Diagnostics;
using System.Linq;

namespace RegawMOD.Android
{
    /// <summary>
    /// An adb command: the argument line handed to adb.
    /// </summary>
    public class AdbCommand
    {
        internal AdbCommand(string arguments)
        {
            Arguments = arguments;
        }

        internal string Arguments { get; }

        public override string ToString()
        {
            return "adb " + Arguments;
        }
    }

    public static class Adb
    {
        /// <summary>
        /// True while an adb process (the adb server) runs on this machine.
        /// </summary>
        public static bool ServerRunning
        {
            get
            {
                Process[] running = Process.GetProcessesByName("adb");
                foreach (Process p in running)
                    p.Dispose();
                return running.Length > 0;
            }
        }

        /// <summary>
        /// adb &lt;command&gt; &lt;args joined with spaces&gt;, for whichever device adb picks.
        /// </summary>
        public static AdbCommand FormAdbCommand(string command, params object[] args)
        {
            return new AdbCommand(Join(command, args));
        }

        /// <summary>
        /// adb -s &lt;serial&gt; &lt;command&gt; &lt;args joined with spaces&gt;.
        /// </summary>
        public static AdbCommand FormAdbCommand(Device device, string command, params object[] args)
        {
            return new AdbCommand("-s " + device.SerialNumber + " " + Join(command, args));
        }

        /// <summary>
        /// Runs the command and waits for it. Returns adb's standard error when adb wrote any and
        /// forceRegular is false, else its standard output.
        /// </summary>
        public static string ExecuteAdbCommand(AdbCommand command, bool forceRegular = false)
        {
            Tool.Run("adb", command.Arguments, out string output, out string error);
            return !forceRegular && error.Length > 0 ? error : output;
        }

        /// <summary>
        /// Runs the command and waits for it; its output is dropped.
        /// </summary>
        public static void ExecuteAdbCommandNoReturn(AdbCommand command)
        {
            Tool.Run("adb", command.Arguments, out _, out _);
        }

        private static string Join(string command, object[] args)
        {
            return string.Join(" ", new[] { command }.Concat((args ?? new object[0]).Select(a => a?.ToString())));
        }
    }
}
