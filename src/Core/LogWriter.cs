namespace DroidManager.Core
{
  internal class LogWriter
  {
    /// <summary>
    /// Does nothing, so every error passed here is dropped.
    /// </summary>
    public static void WriteError(string strMessage, string strCauseOfError, params string[] Parameters)
    {
    }

    public static void WriteLog(string strMessage, string strActionPerformed, params string[] Parameters)
    {
    }
  }
}
