/*
 * Returns the sample init.d scripts embedded in the assembly as byte arrays, one property per
 * script. Every property calls Script with the script's base name, and Script reads the matching
 * manifest resource into a new array on each call.
 */
using System.IO;

namespace DroidManager.Properties
{
    /// <summary>
    /// The sample init.d scripts of Initd_Scripts, built into the program, as file contents.
    /// </summary>
    internal class Resources
    {
        internal static byte[] _01_strict_minfree_handler_tweak { get { return Script("01_strict_minfree_handler_tweak"); } }
        internal static byte[] _02_internet_speed_tweaks { get { return Script("02_internet_speed_tweaks"); } }
        internal static byte[] _03_vm_management_tweaks { get { return Script("03_vm_management_tweaks"); } }
        internal static byte[] _04_misc_kernel_tweaks { get { return Script("04_misc_kernel_tweaks"); } }
        internal static byte[] _05_battery_tweaks { get { return Script("05_battery_tweaks"); } }
        internal static byte[] _06_Flags_blocks_as_non_rotational_and_increases_cache_size { get { return Script("06_Flags_blocks_as_non_rotational_and_increases_cache_size"); } }
        internal static byte[] _07_microSD_card_speed_tweak { get { return Script("07_microSD_card_speed_tweak"); } }
        internal static byte[] _08_Defrags_database_files { get { return Script("08_Defrags_database_files"); } }
        internal static byte[] _09_Remove_logger { get { return Script("09_Remove_logger"); } }

        private static byte[] Script(string name)
        {
            // The resource name is "Initd_Scripts." plus the base name, for example
            // "Initd_Scripts.05_battery_tweaks". GetManifestResourceStream gives null for a name
            // that is not embedded, so CopyTo then throws NullReferenceException; each call
            // returns a fresh array that the caller owns.
            using (Stream script = typeof(Resources).Assembly.GetManifestResourceStream("Initd_Scripts." + name))
            using (MemoryStream bytes = new MemoryStream())
            {
                script.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
