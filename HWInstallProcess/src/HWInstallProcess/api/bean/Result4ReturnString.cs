/*
 * Carries the single string value returned in a server JSON reply.
 */
namespace HWInstallProcess.api.bean
{
    /// <summary>
    /// 通用返回值对象（String型）
    /// </summary>
    public class Result4ReturnString
    {
        public string str { get; set; }
    }
}
