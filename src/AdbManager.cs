using RegawMOD.Android;

namespace DroidManager
{
    /// <summary>
    /// The program's bridge to the phone. Every member works on the selected phone (a_Device)
    /// through the adb server that AndroidController keeps for the whole process; commands that
    /// change the phone run as root through su.
    /// </summary>
    public partial class AdbManager
    {
        /// <summary>
        /// The selected phone. Null until one is found or chosen; after a reboot a caller may set
        /// it to null, and the next command takes the first connected phone again.
        /// </summary>
        public Device a_Device;

        /// <summary>
        /// With startAdb the adb server is started (or joined) and the first connected phone is
        /// selected. Without it nothing is started: such an instance only inspects local APK files.
        /// </summary>
        public AdbManager(bool startAdb)
        {
            if (startAdb)
                a_Device = AndroidController.Instance.GetConnectedDevice();
        }

        private Device Phone
        {
            get
            {
                Device device = a_Device;
                if (device == null)
                    a_Device = device = AndroidController.Instance.GetConnectedDevice();
                return device;
            }
        }

        /// <summary>
        /// Runs adb with this argument line for the selected phone and returns what it printed
        /// (its error text when it wrote one), with "\n" line ends.
        /// </summary>
        private string Run(string arguments)
        {
            Device device = Phone;
            AdbCommand command = device == null ? Adb.FormAdbCommand(arguments) : Adb.FormAdbCommand(device, arguments);
            return Adb.ExecuteAdbCommand(command).Replace("\r", "");
        }

        /// <summary>
        /// Runs a command line in the phone's shell, as it would be typed at the phone's prompt.
        /// </summary>
        private string Shell(string command)
        {
            return Run("shell " + Arg(command));
        }

        /// <summary>
        /// Runs a command line in the phone's shell as root.
        /// </summary>
        private string Su(string command)
        {
            return Shell("su -c '" + command.Replace("'", "'\\''") + "'");
        }

        /// <summary>
        /// One argument of adb's own command line.
        /// </summary>
        private static string Arg(string value)
        {
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }
    }
}
