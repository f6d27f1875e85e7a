// 桩：代替 OnceMi.AspNetCore.OSS（本机的 NuGet 取不到该包），只含本模块调用的部分。
// 不连接任何服务器：对象存为本机文件夹中的文件，每个桶一个子文件夹，根文件夹取配置节的 Folder（默认 oss）。
using Microsoft.Extensions.Configuration;
using OnceMi.AspNetCore.OSS;

namespace OnceMi.AspNetCore.OSS
{
    /// <summary>OSS 提供者</summary>
    public enum OSSProvider
    {
        Aliyun,
        Minio
    }

    /// <summary>OSS 配置</summary>
    public class OSSOptions
    {
        /// <summary>提供者</summary>
        public OSSProvider Provider { get; set; }
        /// <summary>节点</summary>
        public string? Endpoint { get; set; }
        /// <summary>是否用 https</summary>
        public bool IsEnableHttps { get; set; }
    }

    /// <summary>对象存储客户端</summary>
    public interface IOSSService
    {
        /// <summary>上传对象</summary>
        Task<bool> PutObjectAsync(string bucketName, string objectName, Stream data, CancellationToken cancellationToken = default);

        /// <summary>读取对象，把其内容流交给 callback</summary>
        Task GetObjectAsync(string bucketName, string objectName, Action<Stream> callback, CancellationToken cancellationToken = default);

        /// <summary>删除对象，对象存在时为 true</summary>
        Task<bool> RemoveObjectAsync(string bucketName, string objectName, CancellationToken cancellationToken = default);
    }

    /// <summary>以本机文件夹为桶的对象存储</summary>
    public class FolderOSSService : IOSSService
    {
        private readonly string _root;

        /// <summary>构造函数</summary>
        public FolderOSSService(string root)
        {
            _root = Path.GetFullPath(root);
        }

        /// <inheritdoc />
        public async Task<bool> PutObjectAsync(string bucketName, string objectName, Stream data, CancellationToken cancellationToken = default)
        {
            var path = ObjectPath(bucketName, objectName);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            await using var file = File.Create(path);
            await data.CopyToAsync(file, cancellationToken);
            return true;
        }

        /// <inheritdoc />
        public async Task GetObjectAsync(string bucketName, string objectName, Action<Stream> callback, CancellationToken cancellationToken = default)
        {
            await using var file = File.OpenRead(ObjectPath(bucketName, objectName));
            callback(file);
        }

        /// <inheritdoc />
        public Task<bool> RemoveObjectAsync(string bucketName, string objectName, CancellationToken cancellationToken = default)
        {
            var path = ObjectPath(bucketName, objectName);
            var exists = File.Exists(path);
            File.Delete(path);
            return Task.FromResult(exists);
        }

        private string ObjectPath(string bucketName, string objectName) => Path.Combine(_root, bucketName, objectName);
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>OSS 注册</summary>
    public static class OSSServiceCollectionExtensions
    {
        /// <summary>以名称注册 OSS 客户端，配置取自 section</summary>
        public static IServiceCollection AddOSSService(this IServiceCollection services, string name, string section)
        {
            // This stub reads only the Folder setting and connects to nothing, unlike OnceMi,
            // which uses the section's provider, endpoint and keys to reach a real service.
            return services.AddKeyedSingleton<IOSSService>(name, (provider, _) =>
                new FolderOSSService(provider.GetRequiredService<IConfiguration>()[$"{section}:Folder"] ?? "oss"));
        }
    }
}
