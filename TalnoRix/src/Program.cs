/*
 * Entry point of the installer executable. The static constructor hooks assembly resolution and
 * unhandled-exception logging before Main runs, so helper libraries embedded as resources can be
 * loaded from memory when first needed. Main rejects 32-bit systems and asks
 * InstallProcess.GetExeMode for the run mode. It then dispatches to InstallProgram's update,
 * install or uninstall routine, and after an install it copies itself as the uninstaller.
 */
using System.Windows;
using System;
using System.IO;
using System.Reflection;
using System.Net;
using TalnoRix.Properties;
using HWInstallProcess;

namespace TalnoRix
{
    class Program
    {
        /// <summary>
        /// A static constructor runs before Main is entered, so both handlers are in place before
        /// any type from an embedded assembly is touched.
        /// </summary>
        static Program()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// Only the message is logged; the handler does not stop the process from terminating.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            if (exception != null)
                LogTool.WriteExceptionLog(exception.Message);
        }

        /// <summary>
        /// Called when normal loading fails. Each requested name is tested in order with a
        /// substring check and mapped to an embedded DLL, so "log4net, Version=..." loads
        /// log4net.dll from resources. Names that match nothing return null, and the load then
        /// fails as usual. The match ignores version and public key, so whichever version is
        /// embedded is the one supplied.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains("HWHTTPClient4CM"))
            {
                return LoadAssemblyFromResource("HWHTTPClient4CM.dll");
            }
            if (args.Name.Contains("HWCommonTool4CM"))
            {
                return LoadAssemblyFromResource("HWCommonTool4CM.dll");
            }
            if (args.Name.Contains("HWInstallProcess4CM"))
            {
                return LoadAssemblyFromResource("HWInstallProcess4CM.dll");
            }
            if (args.Name.Contains("RestSharp"))
            {
                return LoadAssemblyFromResource("RestSharp.dll");
            }
            if (args.Name.Contains("Newtonsoft.Json"))
            {
                return LoadAssemblyFromResource("Newtonsoft.Json.dll");
            }
            if (args.Name.Contains("Qiniu.4.0"))
            {
                return LoadAssemblyFromResource("Qiniu.4.0.dll");
            }
            if (args.Name.Contains("BouncyCastle.Crypto"))
            {
                return LoadAssemblyFromResource("BouncyCastle.Crypto.dll");
            }
            if (args.Name.Contains("log4net"))
            {
                return LoadAssemblyFromResource("log4net.dll");
            }
            if (args.Name.Contains("RevitAddInUtility"))
            {
                return LoadAssemblyFromResource("RevitAddInUtility.dll");
            }
            return null;
        }

        /// <summary>
        /// Resource names are "TalnoRix.resource." plus the file name, e.g.
        /// "TalnoRix.resource.log4net.dll"; a missing resource makes stream null and throws.
        /// </summary>
        static Assembly LoadAssemblyFromResource(string dllName)
        {
            string resource = "TalnoRix.resource." + dllName;

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                byte[] block = new byte[stream.Length];
                stream.Read(block, 0, (int)stream.Length);
                // An assembly loaded from bytes has no file location. It stays in memory for the
                // lifetime of the process.
                return Assembly.Load(block);
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [STAThread]
        public static void Main(string[] args)
        {
            // Any exception escaping the modes is written to the exception log before the
            // process exits.
            try
            {
                // Clearing the default proxy makes WebRequest-based calls connect directly instead
                // of through the system proxy.
                WebRequest.DefaultWebProxy = null;

                // Only 64-bit systems are supported. Other systems get a notice and the process
                // exits.
                if (!Environment.Is64BitOperatingSystem)
                {
                    MessageBox.Show("本安装包只支持64位操作系统!", "提示");
                    return;
                }
                int iUpdateProductId = 0;
                string curVersion = "";
                string maxVersionCanUse = "";
                int bSilent = 0;
                int uninstallProductId = 0;
                string hwServer = "";
                string userid = "";
                InstallProcess.ExeType exeType = InstallProcess.GetExeMode(args, out iUpdateProductId, out curVersion, out maxVersionCanUse, out bSilent, out uninstallProductId, out hwServer, out userid);
                if (exeType == InstallProcess.ExeType.eUpdate)
                {
                    InstallProgram.RunUpdate(hwServer, iUpdateProductId, curVersion, maxVersionCanUse, bSilent, userid);
                }
                else if (exeType == InstallProcess.ExeType.eInstall)
                {
                    InstallProgram.RunInstall();

                    // Only install mode leaves a copy of this executable as uninstall.exe; update
                    // and uninstall runs do not.
                    InstallProcess.CopySelfToAppDirectory();
                }
                else if (exeType == InstallProcess.ExeType.eUninstall)
                {
                    InstallProgram.RunUnInstall(uninstallProductId);
                }
                else
                {
                    MessageBox.Show("启动参数出错！");
                }
            }
            catch (Exception ex)
            {
                LogTool.WriteExceptionLog(ex.Message);
            }
        }
    }
}
