/*
 * Each call goes through File.AppendAllText, so it opens and closes the log file once per message.
 */
using System;
using System.IO;

namespace HWCommonTool.LogTool
{
    /// <summary>
    /// 把异常信息追加到运行程序旁边的ExceptionLog.log；记录失败时不抛出异常
    /// </summary>
    public class HwLogTool
    {
        public static void WriteExceptionLog(string message)
        {
            try
            {
                // MainModule is the process executable, so when another program loads this code
                // the log lands beside that program, not beside this assembly.
                string rootPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff");
                File.AppendAllText(Path.Combine(rootPath, "ExceptionLog.log"), String.Format("[{0}] {1}", sNow, message) + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
