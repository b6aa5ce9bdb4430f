/*
 * DownAsync requests FileUrl and uses FileSize only when the response gives no positive
 * Content-Length.
 */
namespace HWHTTPClient.bean
{
    /// <summary>
    /// 待下载文件的信息
    /// </summary>
    public class FileBasicInfo
    {
        public string FileHash { get; set; }
        public string FileKey { get; set; }
        public string Filename { get; set; }
        public string FileUrl { get; set; }
        public long FileSize { get; set; }
    }
}
