/*
 * Keeps files on local disk under the web root, which Program serves as static files. Every path
 * is joined onto WebRootPath, and because Path.Combine returns a rooted second argument unchanged,
 * absolute paths bypass the web root.
 */
using Furion;
using Rendanix.Service;

namespace Rendanix.FileStorage
{
    /// <summary>本地存储：相对路径取自站点根目录，绝对路径照用</summary>
    public class LocalFileStorage : IFileStorage
    {
        /// <inheritdoc />
        public async Task<bool> WriteAsync(string path, byte[] bytes, CancellationToken cancellationToken = default)
        {
            var fullPath = FullPath(path);
            // Creates any missing parent folders first; WriteAllBytesAsync then replaces an
            // existing file of the same name.
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath)!);
            await File.WriteAllBytesAsync(fullPath, bytes, cancellationToken);
            return true;
        }

        /// <inheritdoc />
        public Task<byte[]> ReadAsync(string path, CancellationToken cancellationToken = default)
        {
            return File.ReadAllBytesAsync(FullPath(path), cancellationToken);
        }

        /// <inheritdoc />
        public Task<bool> DeleteAsync(string path, CancellationToken cancellationToken = default)
        {
            // File.Delete does nothing for a missing file, so this reports true whether or not
            // anything was removed.
            File.Delete(FullPath(path));
            return Task.FromResult(true);
        }

        private static string FullPath(string path) => Path.Combine(App.WebHostEnvironment.WebRootPath, path);
    }
}
