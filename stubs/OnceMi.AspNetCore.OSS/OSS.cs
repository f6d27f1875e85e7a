// 桩：代替 OnceMi.AspNetCore.OSS（本机的 NuGet 取不到该包），只含本模块调用的部分。
using OnceMi.AspNetCore.OSS;

namespace OnceMi.AspNetCore.OSS
{
    /// <summary>OSS 提供者</summary>
    public enum OSSProvider
    {
        Aliyun,
        Minio
    }

    /// <summary>
    /// OSS 配置
    /// </summary>
    public class OSSOptions
    {
        /// <summary>提供者</summary>
        public OSSProvider Provider { get; set; }
        /// <summary>节点</summary>
        public string? Endpoint { get; set; }
        /// <summary>是否用 https</summary>
        public bool IsEnableHttps { get; set; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// OSS 注册
    /// </summary>
    public static class OSSServiceCollectionExtensions
    {
        /// <summary>以名称注册 OSS 客户端，配置取自 section</summary>
        public static IServiceCollection AddOSSService(this IServiceCollection services, string name, string section)
        {
            return services;
        }
    }
}
