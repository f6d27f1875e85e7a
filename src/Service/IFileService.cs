using Microsoft.AspNetCore.Mvc;
using Rendanix.Model;
using Rendanix.Model.Request;

namespace Rendanix.Service
{
    /// <summary>文件服务</summary>
    public interface IFileService
    {
        /// <summary>获取文件分页列表</summary>
        Task<PagedList<FileItem>> GetPageAsync(PageFileRequest request, CancellationToken cancellationToken = default);
        /// <summary>上传文件</summary>
        Task<IFileItem> WriteAsync(FileUploadRequest request, CancellationToken cancellationToken = default);
        /// <summary>上传 Base64 文件</summary>
        Task<IFileItem> WriteAsync(UploadFileRequest request, CancellationToken cancellationToken = default);
        /// <summary>上传多个文件</summary>
        Task<IEnumerable<IFileItem>> WriteAsync(UploadFilesRequest request, CancellationToken cancellationToken = default);
        /// <summary>下载文件</summary>
        Task<IActionResult> DownloadFileAsync(string url, CancellationToken cancellationToken = default);
        /// <summary>下载文件为 Base64</summary>
        Task<string> DownloadFileBase64Async(string url, CancellationToken cancellationToken = default);
        /// <summary>按主键删除文件</summary>
        Task<bool> DeleteByIdAsync(long id, CancellationToken cancellationToken = default);
        /// <summary>按链接删除文件</summary>
        Task<bool> DeleteByUrlAsync(string url, CancellationToken cancellationToken = default);
        /// <summary>读取文件字节</summary>
        Task<byte[]> ReadBytesAsync(string url, CancellationToken cancellationToken = default);
    }
}
