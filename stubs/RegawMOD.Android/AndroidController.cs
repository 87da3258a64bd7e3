// Replacement for the AndroidLib library (RegawMOD.Android): the adb server and the list of
// connected devices, shared by the whole program.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RegawMOD.Android
{
    public sealed class AndroidController
    {
        private static readonly object instanceLock = new object();
        private static AndroidController instance;

        private readonly object listLock = new object();
        private List<string> connectedDevices = new List<string>();

        private AndroidController()
        {
            Adb.ExecuteAdbCommandNoReturn(Adb.FormAdbCommand("start-server"));
            UpdateDeviceList();
        }

        /// <summary>
        /// The controller; creating it starts the adb server.
        /// </summary>
        public static AndroidController Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new AndroidController();
                    return instance;
                }
            }
        }

        /// <summary>
        /// Serials from "adb devices" and "fastboot devices" as of the last update (a copy).
        /// </summary>
        public List<string> ConnectedDevices
        {
            get
            {
                lock (listLock)
                    return new List<string>(connectedDevices);
            }
        }

        public bool HasConnectedDevices
        {
            get
            {
                UpdateDeviceList();
                return ConnectedDevices.Count > 0;
            }
        }

        public void UpdateDeviceList()
        {
            var serials = new List<string>();
            string devices = Adb.ExecuteAdbCommand(Adb.FormAdbCommand("devices"), true);
            foreach (string line in devices.Split('\r', '\n'))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2 && parts[0].Length > 0)
                    serials.Add(parts[0].Trim());
            }
            serials.AddRange(FastbootSerials().Where(s => !serials.Contains(s)));
            lock (listLock)
                connectedDevices = serials;
        }

        /// <summary>
        /// The device with that serial, or null when it is not connected (the list is refreshed).
        /// </summary>
        public Device GetConnectedDevice(string deviceSerial)
        {
            UpdateDeviceList();
            return ConnectedDevices.Contains(deviceSerial) ? new Device(deviceSerial) : null;
        }

        /// <summary>
        /// The first connected device, or null.
        /// </summary>
        public Device GetConnectedDevice()
        {
            UpdateDeviceList();
            string first = ConnectedDevices.FirstOrDefault();
            return first == null ? null : new Device(first);
        }

        /// <summary>
        /// Blocks until a device is connected.
        /// </summary>
        public bool WaitForDevice()
        {
            while (!HasConnectedDevices)
                Thread.Sleep(500);
            return true;
        }

        /// <summary>
        /// Kills the adb server; the next Instance starts a new one.
        /// </summary>
        public void Dispose()
        {
            lock (instanceLock)
            {
                Adb.ExecuteAdbCommandNoReturn(Adb.FormAdbCommand("kill-server"));
                if (instance == this)
                    instance = null;
            }
        }

        internal static List<string> FastbootSerials()
        {
            var serials = new List<string>();
            if (!Tool.Exists("fastboot"))
                return serials;
            Tool.Run("fastboot", "devices", out string output, out _);
            foreach (string line in output.Split('\r', '\n'))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2 && parts[1].Trim() == "fastboot")
                    serials.Add(parts[0].Trim());
            }
            return serials;
        }
    }
}
