/*
 * Builds the base address of the current HTTP request from its scheme and host, and needs a live
 * request, since the null-forgiving HttpContext fails outside one.
 */
using Furion;

namespace Rendanix.Core
{
    /// <summary>通用工具</summary>
    public static class CommonUtil
    {
        /// <summary>当前请求的协议与主机，如 http://127.0.0.1:5000</summary>
        public static string GetLocalhost()
        {
            var request = App.HttpContext!.Request;
            return $"{request.Scheme}://{request.Host}";
        }
    }
}
