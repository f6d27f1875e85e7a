/*
 * Keeps files as objects in one configured bucket through an IOSSService, resolved as a keyed
 * service named after the configured provider. Writes wrap the bytes in a memory stream, reads
 * buffer the object's stream into memory, and deletes pass the client's result through.
 */
using Microsoft.Extensions.Options;
using OnceMi.AspNetCore.OSS;
using Rendanix.FileStorage.Options;
using Rendanix.Service;

namespace Rendanix.FileStorage
{
    /// <summary>OSS 存储：对象放在配置的桶中，客户端为按提供者名称注册的 OSS 服务</summary>
    public class OSSFileStorage : IFileStorage
    {
        private readonly IOSSService _ossService;
        private readonly string _bucket;

        /// <summary>构造函数</summary>
        public OSSFileStorage(IServiceProvider serviceProvider, IOptions<OSSProviderOptions> options)
        {
            // The key is the enum member's name, so a Provider of Minio needs a client registered
            // as Minio, or construction throws.
            _ossService = serviceProvider.GetRequiredKeyedService<IOSSService>(Enum.GetName(options.Value.Provider));
            _bucket = options.Value.Bucket!;
        }

        /// <inheritdoc />
        public Task<bool> WriteAsync(string path, byte[] bytes, CancellationToken cancellationToken = default)
        {
            return _ossService.PutObjectAsync(_bucket, path, new MemoryStream(bytes), cancellationToken);
        }

        /// <inheritdoc />
        public async Task<byte[]> ReadAsync(string path, CancellationToken cancellationToken = default)
        {
            using var bytes = new MemoryStream();
            // The callback copies the object synchronously into the buffer, so after the await
            // ToArray holds the whole object.
            await _ossService.GetObjectAsync(_bucket, path, stream => stream.CopyTo(bytes), cancellationToken);
            return bytes.ToArray();
        }

        /// <inheritdoc />
        public Task<bool> DeleteAsync(string path, CancellationToken cancellationToken = default)
        {
            return _ossService.RemoveObjectAsync(_bucket, path, cancellationToken);
        }
    }
}
