using Microsoft.Win32;

namespace DroidManager.Core
{
  internal class Registrey_Values
  {
    /// <summary>
    /// Body is empty; calling it has no effect.
    /// </summary>
    public static void SendToContextMenuItem()
    {
    }
  }
}
