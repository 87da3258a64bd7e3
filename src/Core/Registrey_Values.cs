using Microsoft.Win32;

namespace DroidManager.Core
{
  internal class Registrey_Values
  {
    /// <summary>
    /// Registers, for the current user, Explorer's context-menu entry for every file that starts
    /// this program with "-s" and the file (the Send To start).
    /// </summary>
    public static void SendToContextMenuItem()
    {
      using (RegistryKey command = Registry.CurrentUser.CreateSubKey(@"Software\Classes\*\shell\Send To Android\command"))
        command.SetValue("", "\"" + System.Reflection.Assembly.GetExecutingAssembly().Location + "\" -s \"%1\"");
    }
  }
}
