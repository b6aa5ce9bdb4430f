/*
 * Pairs one product id with one new version and its local installs, both created empty so callers
 * can fill them without null checks.
 */
using System.Collections.Generic;

namespace HWInstallProcess
{
    /// <summary>
    /// 一个待安装产品：新版本及本地已有的旧版本
    /// </summary>
    public class InstallVersionInfo
    {
        public int _iProductId;
        public NewVersionInfo _newVersion = new NewVersionInfo();
        public List<ClientVersionInfo> _localVersions = new List<ClientVersionInfo>();

        public InstallVersionInfo(int iProductId)
        {
            _iProductId = iProductId;
        }
    }
}
