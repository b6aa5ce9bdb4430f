/*
 * Builds REST paths for the publish-version service and sends them as GET requests through the
 * shared HWRestClient to _serverDomainName, reading JSON replies into bean types. The name of each
 * Placeholder matches a brace segment in its action template. GetSoftPublishVersion describes the
 * newest release, applyDownloadURL4SoftPublishVersion turns a file key into a download URL, and
 * the two report methods send a request and discard its reply.
 */
using HWHTTPClient;
using HWHTTPClient.bean;
using HWInstallProcess.api.bean;

namespace HWInstallProcess.api.rest
{
    public class SoftPublishVersionRestProxy
    {
        /// <summary>
        /// 服务器的域名
        /// </summary>
        public static string _serverDomainName = "common.example";

        /// <summary>
        /// 获取指定版本后最新的软件发布版本<br>
        /// 用于其他软件升级管理
        /// </summary>
        /// <param name="productId">软件产品标识</param>
        /// <param name="version2Get">当前版本号</param>
        /// <param name="winPlatform2Get">(系统中)当前安装平台信息</param>
        /// <param name="userId">请求用户标识</param>
        public SoftPublishVersionInfo GetSoftPublishVersion(int productId, string version2Get, string winPlatform2Get, string userId)
        {
            // A missing version becomes "0.0.0" so the path segment is never empty; " 2.1.0 " is
            // sent as "2.1.0".
            if (string.IsNullOrEmpty(version2Get))
            {
                version2Get = "0.0.0";
            }
            else
            {
                version2Get = version2Get.Trim();
            }
            // The platform is required: an empty value returns null without a network call, and
            // ApplyForNewVersionFromServer treats that as failure.
            if (string.IsNullOrEmpty(winPlatform2Get))
            {
                return null;
            }
            else
            {
                winPlatform2Get = winPlatform2Get.Trim();
            }
            if (string.IsNullOrEmpty(userId))
            {
                // The default is applied before the trim below, so a null id never reaches Trim.
                userId = "youke";
            }

            userId = userId.Trim();

            string action = @"/common/softPublishVersion/{productId}/{version2Get}/{winPlatform2Get}/{userId}";
            // The product id becomes text by concatenation, e.g. 3 becomes "3".
            Placeholder p1 = new Placeholder() { name = "productId", value = "" + productId };
            Placeholder p2 = new Placeholder() { name = "version2Get", value = version2Get };
            Placeholder p3 = new Placeholder() { name = "winPlatform2Get", value = winPlatform2Get};
            Placeholder p4 = new Placeholder() { name = "userId", value = userId };
            return HWRestClient.getInstance().ExecuteGet4Json<SoftPublishVersionInfo>(_serverDomainName, action, p1, p2, p3, p4);
        }

        /// <summary>
        /// 申请软件发布下载地址<br>
        /// 
        /// </summary>
        /// <param name="fileKey">发布软件文件Key</param>
        /// <returns></returns>
        public bool applyDownloadURL4SoftPublishVersion(string fileKey, out string url4DownloadSoftFile)
        {
            // Unlike the other calls, the key travels in the query string rather than as a path
            // segment.
            string action = "/common/URL4DownloadSoftPublishVersion?fileKey={fileKey}";
            Placeholder p = new Placeholder() { name = "fileKey", value = fileKey };
            Result4ReturnString str = HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(_serverDomainName, action, p);
            // A null reply and an empty string both give false and a null URL, which
            // ApplyDownloadUrl treats as failure.
            if (str == null || string.IsNullOrEmpty(str.str))
            {
                url4DownloadSoftFile = null; return false;
            }
            url4DownloadSoftFile = str.str; return true;
        }


        /// <summary>
        /// The reply is discarded, and exceptions from the client are not caught here, so they
        /// reach the caller.
        /// </summary>
        public void reportInstallClient(int productId, string version2Install, string hardwareCode)
        {
            string action = "/common/reportInstallClient/{productId}/{version2Install}/{hardwareCode}";
            Placeholder p1 = new Placeholder() { name = "productId", value = "" + productId };
            Placeholder p2 = new Placeholder() { name = "version2Install", value = version2Install };
            Placeholder p3 = new Placeholder() { name = "hardwareCode", value = hardwareCode};
            HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(_serverDomainName, action, p1, p2, p3);
        }

        /// <summary>
        /// Unlike GetSoftPublishVersion, userId is neither defaulted nor trimmed here.
        /// </summary>
        public void reportUpdateClient(int productId, string userId, string version2Update, string hardwareCode)
        {
            string action = "/common/reportUpdateClient/{productId}/{userId}/{version2Update}/{hardwareCode}";
            Placeholder p1 = new Placeholder() { name = "productId", value = "" + productId };
            Placeholder p2 = new Placeholder() { name = "userId", value = userId };
            Placeholder p3 = new Placeholder() { name = "version2Update", value = version2Update };
            Placeholder p4 = new Placeholder() { name = "hardwareCode", value = hardwareCode };
            HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(_serverDomainName, action, p1, p2, p3, p4);
        }
    }
}
