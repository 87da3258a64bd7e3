/*
 * Turns a byte count given as a decimal string into a whole number in a unit picked by the
 * string's digit count, returned along with the unit's label. The two methods differ only in that
 * label, where the second adds " From", and in the lock each one takes.
 */
using System;

namespace DroidManager.Custom_Rom_Studio
{
    static class RepeatedFunctions
    {
        internal static Object _Lock1 = new Object();
        internal static Object _Lock2 = new Object();

        /// <summary>
        /// One to three digits stay bytes, four to six are divided once by 1024, seven to nine
        /// twice, and anything else three times using Int64. For example, "2048" gives 2 " KB", and
        /// "5000000" gives 5000000/1024 = 4882, then /1024 = 4 " MB". An empty val reaches the last
        /// branch.
        /// </summary>
        internal static void FileTotalSize(out String Unit, out long TotalSize, String val)
        {
            lock (_Lock1)
            {
                if ((val.Length > 0) && (val.Length < 4)) { Unit = " Bytes"; TotalSize = Int32.Parse(val); }
                else if ((val.Length > 3) && (val.Length < 7)) { Unit = " KB"; TotalSize = Int32.Parse(val) / 1024; }
                else if ((val.Length > 6) && (val.Length < 10)) { Unit = " MB"; TotalSize = Int32.Parse(val) / 1024 / 1024; }
                else { Unit = " GB"; TotalSize = Int64.Parse(val) / 1024 / 1024 / 1024; }
            }
        }

        internal static void FileTotalSaved(out String Unit2, out long TotalSaved, String val)
        {
            // Same digit-count rules as FileTotalSize, but guarded by its own lock object.
            lock (_Lock2) {
                if ((val.Length > 0) && (val.Length < 4)) { Unit2 = " Bytes From"; TotalSaved = Int32.Parse(val); }
                else if ((val.Length > 3) && (val.Length < 7)) { Unit2 = " KB From"; TotalSaved = Int32.Parse(val) / 1024; }
                else if ((val.Length > 6) && (val.Length < 10)) { Unit2 = " MB From"; TotalSaved = Int32.Parse(val) / 1024 / 1024; }
                else { Unit2 = " GB From"; TotalSaved = Int64.Parse(val) / 1024 / 1024 / 1024; }
            }
        }
    }
}
