/*
 * Holds the feature names used for usage tracking as static strings in a Category.Name form,
 * almost all under the Device prefix. The fields are not readonly, so code in the assembly can
 * change their values at run time.
 */
using System;

namespace DroidManager.Core.Classes.Tags_and_Vars
{
    class Monitoring_Tags
    {
        internal static string SessionStart = "Session.Start";
        internal static string FilesBrowser = "Device.FileBrowser";
        internal static string DeviceInfo = "Device.DeviceInfo";
        internal static string UserApps = "Device.UserApps";
        internal static string SystemApps = "Device.SystemApps";
        internal static string Nandroid = "Device.Nandroid";
        internal static string BuildProp = "Device.BuildProp";
        /// <summary>
        /// The stored text reads InitDScripts, which differs from the field name.
        /// </summary>
        internal static string InitScripts = "Device.InitDScripts";
        internal static string Bootanimation = "Device.Bootanimation";
        internal static string Backup_Theme = "Device.BackupTheme";
        internal static string Fastboot = "Device.Fastboot";
        internal static string CustomCommand = "Device.CustomCommand";
        internal static string Search = "Device.Search";
        internal static string Ringtones = "Device.RingTones";
        internal static string SendToAndroid = "Device.SendToAndroid";
        /// <summary>
        /// The only tag under the Track prefix; SessionStart is the only one under Session.
        /// </summary>
        internal static string TrackException = "Track.Exception";

    }
}
