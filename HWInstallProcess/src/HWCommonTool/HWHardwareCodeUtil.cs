/*
 * Hashes the machine name plus every adapter's physical address with MD5 into a hex code.
 * DisableFips only sets an AppContext switch, so on a machine that enforces FIPS it goes before
 * getHardwareCode.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace HWCommonTool.CommonUtil
{
    /// <summary>
    /// 本机硬件码（用于安装、升级上报）
    /// </summary>
    public class HWHardwareCodeUtil
    {
        /// <summary>
        /// 在强制FIPS的Windows上也允许使用MD5
        /// </summary>
        public static void DisableFips()
        {
            AppContext.SetSwitch("Switch.System.Security.Cryptography.UseLegacyFipsThrow", false);
        }

        /// <summary>
        /// 机器名和各网卡物理地址的MD5（大写十六进制）
        /// </summary>
        public static string getHardwareCode()
        {
            List<string> addresses = new List<string>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                addresses.Add(adapter.GetPhysicalAddress().ToString());
            }
            // Ordinal sorting keeps the code stable when adapters enumerate in another order,
            // while adding or removing an adapter still changes it.
            addresses.Sort(StringComparer.Ordinal);

            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + string.Join("", addresses)));
                // Removing BitConverter's dashes leaves 32 hex characters.
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
