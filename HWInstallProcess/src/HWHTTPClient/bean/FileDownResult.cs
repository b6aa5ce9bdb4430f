/*
 * Built by HWFileDownloadClient.CreateResult: speed is truncated to whole kilobytes, and remaining
 * time is rounded up to whole seconds.
 */
namespace HWHTTPClient.bean
{
    /// <summary>
    /// 下载进度：已下载字节数、速度（如"512KB/s"）、剩余时间（如"00:00:03"）
    /// </summary>
    public class FileDownResult
    {
        public long fileSize4HasDownloaded { get; set; }
        public string speed { get; set; }
        public string remainTime { get; set; }
    }
}
