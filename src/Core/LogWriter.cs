using System;
using System.IO;
using DroidManager.Core.Classes.Base;

namespace DroidManager.Core
{
  internal class LogWriter
  {
    /// <summary>
    /// Appends the error to Error.txt in the log folder (PullDirectory\Logs), the file the error
    /// messages point the user to. A failure to write is dropped.
    /// </summary>
    public static void WriteError(string strMessage, string strCauseOfError, params string[] Parameters)
    {
      Write("Error.txt", strMessage, "Cause: " + strCauseOfError, Parameters);
    }

    public static void WriteLog(string strMessage, string strActionPerformed, params string[] Parameters)
    {
      Write("Log.txt", strMessage, "Action: " + strActionPerformed, Parameters);
    }

    private static void Write(string file, string strMessage, string strWhat, string[] Parameters)
    {
      try
      {
        lock (typeof(LogWriter))
        {
          Directory.CreateDirectory(GlobalVariables.Folder_LogAndError);
          File.AppendAllText(Path.Combine(GlobalVariables.Folder_LogAndError, file), string.Join(Environment.NewLine,
            new string[] { DateTime.Now.ToString(), strMessage, strWhat, string.Join(" ", Parameters), "", "" }));
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
