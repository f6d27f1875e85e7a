/*
 * Keeps files on a remote host over SFTP, with the host, port, user name and password read from
 * the SSHProvider configuration section. Each call opens its own connection and disposes it when
 * the call ends. Paths are made absolute from the remote root by adding a missing leading slash,
 * so relative and rooted paths name the same file.
 */
using Microsoft.Extensions.Configuration;
using Renci.SshNet;
using Rendanix.Service;

namespace Rendanix.FileStorage
{
    /// <summary>SSH 存储：经 SFTP 读写，连接取自 SSHProvider 配置节；相对路径取自根目录</summary>
    public class SSHFileStorage : IFileStorage
    {
        private readonly IConfigurationSection _options;

        /// <summary>构造函数</summary>
        public SSHFileStorage(IConfiguration configuration)
        {
            _options = configuration.GetSection("SSHProvider");
        }

        /// <inheritdoc />
        public async Task<bool> WriteAsync(string path, byte[] bytes, CancellationToken cancellationToken = default)
        {
            path = RemotePath(path);
            using var client = await ConnectAsync(cancellationToken);
            var folder = string.Empty;
            // Walks the parent folders from the root down and creates each missing one: for
            // /docs/img/a.png it checks /docs, then /docs/img. SkipLast(1) drops the file name.
            foreach (var name in path.Split('/', StringSplitOptions.RemoveEmptyEntries).SkipLast(1))
            {
                folder += "/" + name;
                if (!await client.ExistsAsync(folder, cancellationToken))
                {
                    await client.CreateDirectoryAsync(folder, cancellationToken);
                }
            }
            await client.UploadFileAsync(new MemoryStream(bytes), path, cancellationToken);
            return true;
        }

        /// <inheritdoc />
        public async Task<byte[]> ReadAsync(string path, CancellationToken cancellationToken = default)
        {
            using var client = await ConnectAsync(cancellationToken);
            using var bytes = new MemoryStream();
            await client.DownloadFileAsync(RemotePath(path), bytes, cancellationToken);
            return bytes.ToArray();
        }

        /// <inheritdoc />
        public async Task<bool> DeleteAsync(string path, CancellationToken cancellationToken = default)
        {
            path = RemotePath(path);
            using var client = await ConnectAsync(cancellationToken);
            // A missing file gives false instead of letting the delete call fail.
            if (!await client.ExistsAsync(path, cancellationToken))
            {
                return false;
            }
            await client.DeleteFileAsync(path, cancellationToken);
            return true;
        }

        private async Task<SftpClient> ConnectAsync(CancellationToken cancellationToken)
        {
            // The port falls back to 22 when it is not configured, and password login is the only
            // authentication used.
            var client = new SftpClient(_options["Host"], _options.GetValue("Port", 22), _options["Username"], _options["Password"]);
            await client.ConnectAsync(cancellationToken);
            return client;
        }

        /// <summary>
        /// For example, a/b.txt becomes /a/b.txt, while /a/b.txt is kept as it is.
        /// </summary>
        private static string RemotePath(string path) => path.StartsWith('/') ? path : "/" + path;
    }
}
