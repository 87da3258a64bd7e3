using System;

namespace DroidManager.Core.Classes.Tags_and_Vars
{
    /// <summary>
    /// Device folders that hold apps; an app's name is appended to give the path kept in its list
    /// item's Tag.
    /// </summary>
    class Constants
    {
        internal static string UserAppsLocation = "/data/app/";
        internal static string UserAppsLocationPriv = "/data/app-private/";
        internal static string AppOnSDCard = "/mnt/asec/";
        internal static string SystemAppsLocation = "/system/app/";
    }
}
