/*
 * Builds the shared configuration folder path and reads a product's server addresses from
 * server.ini in its root folder through IniTool, which gives an empty string when the file,
 * section or key is missing.
 */
using System;
using System.IO;

namespace HWCommonTool.PathTool
{
    /// <summary>
    /// 公共目录及已安装产品的服务器地址
    /// </summary>
    public class HWPathUtility
    {
        /// <summary>
        /// &lt;CommonApplicationData&gt;\GaltaRiaProgram\config
        /// </summary>
        public static string GetCommonConfigDir()
        {
            string programDataDic = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(programDataDic, "GaltaRiaProgram", "config");
        }

        /// <summary>
        /// 产品根目录server.ini中[ServerInfo] CommonServer
        /// </summary>
        public static string GetCommonServerDomainAddress(string rootPath)
        {
            return IniTool.IniTool.GetPrivateProfileString("ServerInfo", "CommonServer", Path.Combine(rootPath, "server.ini"));
        }

        /// <summary>
        /// 产品根目录server.ini中[ServerInfo] DomainServer&lt;productId&gt;
        /// </summary>
        public static string GetServerDomainAddress(string rootPath, int productId)
        {
            // The key carries the product id, so product 3 reads DomainServer3, and the key is
            // matched regardless of case.
            return IniTool.IniTool.GetPrivateProfileString("ServerInfo", "DomainServer" + productId, Path.Combine(rootPath, "server.ini"));
        }
    }
}
