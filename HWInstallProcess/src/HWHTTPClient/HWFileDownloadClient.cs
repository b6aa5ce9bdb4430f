/*
 * Streams one HTTP response into a local file in 80 KB chunks. It reports progress at most every
 * 200 ms while bytes remain, and once more after the file is closed. CreateResult turns the byte
 * counts and elapsed time into the speed and remaining-time strings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using HWHTTPClient.bean;

namespace HWHTTPClient
{
    /// <summary>
    /// 下载文件并报告进度
    /// </summary>
    public class HWFileDownloadClient
    {
        private static readonly HWFileDownloadClient _instance = new HWFileDownloadClient();

        public static HWFileDownloadClient getInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 把info.FileUrl下载到localPath。文件的完整大小只报告一次，且是最后一次报告；取消时抛出OperationCanceledException
        /// </summary>
        public async Task DownAsync(FileBasicInfo info, string localPath, IProgress<FileDownResult> progress, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(info.FileUrl);
            // FileSize is only a fallback: a positive Content-Length replaces it below, and when
            // both are zero no intermediate report is made.
            long total = info.FileSize;
            long downloaded = 0;
            Stopwatch watch = Stopwatch.StartNew();
            using (WebResponse response = await request.GetResponseAsync())
            using (Stream stream = response.GetResponseStream())
            using (FileStream file = new FileStream(localPath, FileMode.Create, FileAccess.Write))
            {
                total = response.ContentLength > 0 ? response.ContentLength : total;
                long lastReportMs = 0;
                byte[] buffer = new byte[81920];
                int count;
                while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    token.ThrowIfCancellationRequested();
                    await file.WriteAsync(buffer, 0, count, token);
                    downloaded += count;
                    // A chunk that reaches total skips this report, so the full size appears only
                    // in the final one; with total 1000 and chunks ending at 600 and 1000, 600 may
                    // be reported here but 1000 never is.
                    if (downloaded < total && watch.ElapsedMilliseconds - lastReportMs >= 200)
                    {
                        lastReportMs = watch.ElapsedMilliseconds;
                        progress.Report(CreateResult(downloaded, total, watch.Elapsed));
                    }
                }
            }
            // 文件关闭后才报告完整大小，收到它的调用方即可解压
            progress.Report(CreateResult(downloaded, total, watch.Elapsed));
        }

        private static FileDownResult CreateResult(long downloaded, long total, TimeSpan elapsed)
        {
            // The 0.001 s floor avoids dividing by zero. For example, 524288 bytes in 2 s give
            // 262144 B/s, shown as "256KB/s", and 524288 bytes still to come give "00:00:02".
            double bytesPerSecond = downloaded / Math.Max(elapsed.TotalSeconds, 0.001);
            double remainSeconds = Math.Max(total - downloaded, 0) / Math.Max(bytesPerSecond, 1);
            FileDownResult result = new FileDownResult();
            result.fileSize4HasDownloaded = downloaded;
            result.speed = (long)(bytesPerSecond / 1024) + "KB/s";
            // hh is only the hours component, so whole days do not appear in the text.
            result.remainTime = TimeSpan.FromSeconds(Math.Ceiling(remainSeconds)).ToString(@"hh\:mm\:ss");
            return result;
        }
    }
}
