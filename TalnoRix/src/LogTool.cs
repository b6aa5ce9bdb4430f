/*
 * Appends timestamped exception messages to ExceptionLog.log in the running executable's folder.
 * Any failure while logging is swallowed, so callers' catch blocks cannot throw from here.
 * WriteDebugLog does nothing.
 */
using System;
using System.IO;

namespace TalnoRix
{
    public class LogTool
    {
        private static string _rootPath;

        public static void WriteDebugLog(string str, int lev = 0)
        {
        }
        public static void WriteExceptionLog(string str, int lev = 0)
        {
            try
            {
                // The executable's folder is looked up once and cached in _rootPath for later
                // calls.
                if (_rootPath == null)
                {

                    DirectoryInfo dir = Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

                    _rootPath = dir.FullName;
                }

                if (_rootPath != null && _rootPath != "")
                {
                    DateTime dt = DateTime.Now;
                    // Each entry is the bracketed timestamp to the millisecond, then the message,
                    // then a blank line. The writer opens in append mode, so earlier entries are
                    // kept.
                    string sNow = dt.ToString("yyyy-MM-dd HH:mm:ss fff");


                    var writer = new StreamWriter(Path.Combine(_rootPath, "ExceptionLog.log"), true);
                    writer.WriteLine(String.Format("[{0}] {1}", sNow, str));
                    writer.WriteLine();
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
