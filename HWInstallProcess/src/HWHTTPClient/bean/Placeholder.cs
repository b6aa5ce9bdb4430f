/*
 * HWRestClient escapes value before substituting it; name is matched literally.
 */
namespace HWHTTPClient.bean
{
    /// <summary>
    /// 请求地址中的占位符：{name}替换为value
    /// </summary>
    public class Placeholder
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
