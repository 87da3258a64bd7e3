/*
 * PreventPullDirFromOpenining turns off the saved OpenPullDirectory setting and returns whether it
 * had been on. Passing that result to UndoSettings turns it back on. CreateDMFolders makes the log
 * folder when it is missing.
 */
using System;
using System.IO;
using System.Windows;
using DroidManager.Core.Classes.Base;

namespace DroidManager.Core
{
  internal class Utils
  {
    public static bool PreventPullDirFromOpenining()
    {
      if (!AppSettings.Default.OpenPullDirectory)
        return false;
      AppSettings.Default.OpenPullDirectory = false;
      AppSettings.Default.Save();
      return true;
    }

    public static void UndoSettings(bool Changeback)
    {
      if (!Changeback)
        return;
      AppSettings.Default.OpenPullDirectory = true;
      AppSettings.Default.Save();
    }

    public static void CreateDMFolders()
    {
      try
      {
        if (!Directory.Exists(GlobalVariables.Folder_LogAndError))
          Directory.CreateDirectory(GlobalVariables.Folder_LogAndError);
      }
      catch (Exception ex)
      {
      }
    }
  }
}
