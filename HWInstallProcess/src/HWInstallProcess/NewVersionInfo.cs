/*
 * Fields default to empty strings or zero. ShortcutTests sets only _installDestPath before
 * CreateDesktopShortCut and expects the shortcut's icon at Image\zuku.ico beneath it.
 */
namespace HWInstallProcess
{
    /// <summary>
    /// 服务器（或离线安装包）提供的新版本信息
    /// </summary>
    public class NewVersionInfo
    {
        public string _productName = "";
        public string _versionName = "";
        public string _applyTitle = "";
        public string _applyContent = "";
        public string _applyFileKey = "";
        public string _applyFileHash = "";
        public string _applyVersionUrl = "";
        public string _downloadZipLocalPath = "";
        public string _installDestPath = "";
        public long _fileSize = 0;
        public int _minRevitVersion = 0;
        public int _maxRevitVersion = 0;
    }
}
