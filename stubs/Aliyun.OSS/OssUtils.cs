// 桩：代替 Aliyun.OSS.SDK.NetCore（本机的 NuGet 取不到该包），只含本模块调用的 MD5 计算。
using System.Security.Cryptography;

namespace Aliyun.OSS.Util
{
    /// <summary>OSS 工具</summary>
    public static class OssUtils
    {
        /// <summary>流中前 partSize 字节的 MD5，Base64 编码</summary>
        public static string ComputeContentMd5(Stream input, long partSize)
        {
            var bytes = new byte[partSize];
            input.ReadExactly(bytes);
            return Convert.ToBase64String(MD5.HashData(bytes));
        }
    }
}
