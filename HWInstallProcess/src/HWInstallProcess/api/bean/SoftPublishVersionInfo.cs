namespace HWInstallProcess.api.bean
{
    /// <summary>
    /// 软件产品发布的版本信息<br>
    /// 用于批量更新的软件产品
    /// </summary>
    public class SoftPublishVersionInfo
    {
        /// <summary>
        /// 发布软件版本标题
        /// </summary>
        /// <returns>发布软件版本标题</returns>
        public string title { get; set; }

        /// <summary>
        /// 发布内容描述
        /// </summary>
        /// <returns>发布内容描述</returns>
        public string content { get; set; }

        /// <summary>
        /// 发布版本号<br>
        /// 
        /// </summary>
        /// <returns>发布版本号</returns>
        public string version { get; set; }

        /// <summary>
        /// 任务软件文件大小
        /// </summary>
        /// <returns>任务软件文件大小</returns>
        public long fileSize { get; set; }

        /// <summary>
        /// 发布软件文件标识<br>
        /// 根据该标识申请文件在OSS中可下载的URL
        /// </summary>
        /// <returns>发布软件文件标识</returns>
        public string fileKey { get; set; }

        /// <summary>
        /// 发布文件的Hash码<br>
        /// md5哈希码, 用于校验下载文件是否完整<br>
        /// MD5校验图形界面工具：WinMD5Free.exe
        /// </summary>
        /// <returns>任务软件文件hash码</returns>
        public string fileHash { get; set; }

        /// <summary>
        /// 该发布版本最低可兼容Revit版本
        /// </summary>
        /// <returns>最低可兼容Revit版本</returns>
        public string lowestRevitVersion2Support { get; set; }

        /// <summary>
        /// 该发布版本最高可兼容Revit版本
        /// </summary>
        /// <returns>最高可兼容Revit版本</returns>
        public string highestRevitVersion2Support { get; set; }

        /// <summary>
        /// 该发布版本支持的Windows操作系统平台
        /// </summary>
        /// <returns>支持的Windows操作系统平台</returns>
        public string winPlatform2Support { get; set; }

    }
}
