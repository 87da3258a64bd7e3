// Replacement for the AndroidLib library (RegawMOD.Android): a connected device and what its root
// tools report.
using System;
using System.Linq;

namespace RegawMOD.Android
{
    public enum DeviceState
    {
        ONLINE,
        OFFLINE,
        RECOVERY,
        FASTBOOT,
        UNKNOWN
    }

    /// <summary>
    /// The busybox on a device: "busybox" prints "BusyBox v&lt;version&gt; ..." when it is installed.
    /// </summary>
    public class BusyBox
    {
        internal BusyBox(string output)
        {
            int at = output.IndexOf("BusyBox v", StringComparison.Ordinal);
            IsInstalled = at >= 0;
            Version = IsInstalled ? output.Substring(at + 9).Split(' ', '\r', '\n')[0] : "";
        }

        public bool IsInstalled { get; }

        public string Version { get; }
    }

    /// <summary>
    /// The su binary on a device: "su -v" prints its version.
    /// </summary>
    public class Su
    {
        internal Su(string output)
        {
            string first = output.Split('\r', '\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
            Version = first.Contains("not found") || first.Contains("unknown option") ? "" : first;
        }

        public string Version { get; }
    }

    public class Device
    {
        private readonly Lazy<BusyBox> busyBox;
        private readonly Lazy<Su> su;
        private readonly Lazy<bool> hasRoot;

        internal Device(string serialNumber)
        {
            SerialNumber = serialNumber;
            busyBox = new Lazy<BusyBox>(() => new BusyBox(Adb.ExecuteAdbCommand(Adb.FormAdbCommand(this, "shell", "busybox"), true)));
            su = new Lazy<Su>(() => new Su(Adb.ExecuteAdbCommand(Adb.FormAdbCommand(this, "shell", "su", "-v"), true)));
            hasRoot = new Lazy<bool>(() => Adb.ExecuteAdbCommand(Adb.FormAdbCommand(this, "shell", "su", "-c", "id"), true).Contains("uid=0"));
        }

        public string SerialNumber { get; }

        /// <summary>
        /// The device's state now: what adb reports for it, or FASTBOOT when only fastboot lists it.
        /// </summary>
        public DeviceState State
        {
            get
            {
                string state = Adb.ExecuteAdbCommand(Adb.FormAdbCommand(this, "get-state"), true)
                    .Split('\r', '\n').Select(l => l.Trim()).LastOrDefault(l => l.Length > 0);
                switch (state)
                {
                    case "device": return DeviceState.ONLINE;
                    case "offline": return DeviceState.OFFLINE;
                    case "recovery": return DeviceState.RECOVERY;
                    case "bootloader": return DeviceState.FASTBOOT;
                }
                return AndroidController.FastbootSerials().Contains(SerialNumber) ? DeviceState.FASTBOOT : DeviceState.UNKNOWN;
            }
        }

        public BusyBox BusyBox
        {
            get { return busyBox.Value; }
        }

        public Su Su
        {
            get { return su.Value; }
        }

        /// <summary>
        /// True when "su -c id" runs as root (uid 0).
        /// </summary>
        public bool HasRoot
        {
            get { return hasRoot.Value; }
        }
    }
}
