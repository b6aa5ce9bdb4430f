/*
 * Fields default to 0 or empty strings; the tests show the version and servers filled from the
 * root's version.ini and server.ini.
 */
namespace HWInstallProcess
{
    /// <summary>
    /// 本地已安装的某个产品版本（由addin文件找到）
    /// </summary>
    public class ClientVersionInfo
    {
        public int _productId = 0;
        public string _addInId = "";
        public string _entryDllPath = "";
        public string _rootPath = "";
        public string _version = "";
        public string _commonServer = "";
        public string _domainServer = "";
    }
}
