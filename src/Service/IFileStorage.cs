namespace Rendanix.Service
{
    /// <summary>文件存储</summary>
    public interface IFileStorage
    {
        /// <summary>写入文件</summary>
        Task<bool> WriteAsync(string path, byte[] bytes, CancellationToken cancellationToken = default);
        /// <summary>读取文件</summary>
        Task<byte[]> ReadAsync(string path, CancellationToken cancellationToken = default);
        /// <summary>删除文件</summary>
        Task<bool> DeleteAsync(string path, CancellationToken cancellationToken = default);
    }
}
