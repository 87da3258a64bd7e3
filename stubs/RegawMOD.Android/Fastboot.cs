// Replacement for the AndroidLib library (RegawMOD.Android): forms and runs fastboot commands.
namespace RegawMOD.Android
{
    /// <summary>
    /// A fastboot command: the argument line handed to fastboot.
    /// </summary>
    public class FastbootCommand
    {
        internal FastbootCommand(string arguments)
        {
            Arguments = arguments;
        }

        internal string Arguments { get; }

        public override string ToString()
        {
            return "fastboot " + Arguments;
        }
    }

    public static class Fastboot
    {
        /// <summary>
        /// fastboot -s &lt;serial&gt; &lt;command&gt; &lt;args joined with spaces&gt;.
        /// </summary>
        public static FastbootCommand FormFastbootCommand(Device device, string command, params string[] args)
        {
            return new FastbootCommand(string.Join(" ", "-s", device.SerialNumber, command, string.Join(" ", args ?? new string[0])).TrimEnd());
        }

        /// <summary>
        /// Runs the command, waits for it and returns its standard output followed by its standard
        /// error (fastboot reports its progress there).
        /// </summary>
        public static string ExecuteFastbootCommand(FastbootCommand command)
        {
            Tool.Run("fastboot", command.Arguments, out string output, out string error);
            return output + error;
        }
    }
}
