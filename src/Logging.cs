using System;
using System.Diagnostics;

namespace Nokia.TouchSettings
{
    /// <summary>
    /// The app's log: one line per call to the debug output.
    /// </summary>
    public static class Logging
    {
        public static void LogInfo(string message)
        {
            Debug.WriteLine("INFO: " + message);
        }

        public static void LogError(string message)
        {
            Debug.WriteLine("ERROR: " + message);
        }

        public static void LogError(string message, Exception exception)
        {
            Debug.WriteLine("ERROR: " + message + " " + exception);
        }
    }
}
