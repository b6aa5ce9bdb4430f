/*
 * Sends a blocking GET over plain http to a domain and maps the JSON reply to the requested type;
 * the shared instance holds no state.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using HWHTTPClient.bean;
using Newtonsoft.Json;

namespace HWHTTPClient
{
    /// <summary>
    /// 访问服务器REST接口，应答为JSON
    /// </summary>
    public class HWRestClient
    {
        private static readonly HWRestClient _instance = new HWRestClient();

        public static HWRestClient getInstance()
        {
            return _instance;
        }

        /// <summary>
        /// GET "http://" + domain + action（{name}替换为转义后的value），把应答解析为T；请求或解析失败时返回default(T)
        /// </summary>
        public T ExecuteGet4Json<T>(string domain, string action, params Placeholder[] placeholders)
        {
            try
            {
                foreach (Placeholder p in placeholders)
                {
                    // Only values are escaped, with null treated as empty, and every occurrence of
                    // {name} is replaced; "2.0 beta" becomes "2.0%20beta".
                    action = action.Replace("{" + p.name + "}", Uri.EscapeDataString(p.value ?? ""));
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + domain + action);
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                }
            }
            catch (Exception)
            {
                // For reference types this is null, the same as a reply of JSON null.
                return default(T);
            }
        }
    }
}
