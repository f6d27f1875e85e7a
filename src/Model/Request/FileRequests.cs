using Microsoft.AspNetCore.Http;

namespace Rendanix.Model.Request
{
    /// <summary>分页请求</summary>
    public class PageRequest
    {
        /// <summary>页码，从 1 起</summary>
        public int Page { get; set; } = 1;
        /// <summary>页大小</summary>
        public int PageSize { get; set; } = 20;
    }

    /// <summary>文件分页请求</summary>
    public class PageFileRequest : PageRequest
    {
        /// <summary>文件名称</summary>
        public string? FileName { get; set; }
        /// <summary>开始时间</summary>
        public DateTime? StartTime { get; set; }
        /// <summary>结束时间</summary>
        public DateTime? EndTime { get; set; }
    }

    /// <summary>上传文件的公共参数</summary>
    public class UploadRequestBase
    {
        /// <summary>存储路径，空则用配置</summary>
        public string? Path { get; set; }
        /// <summary>文件类别</summary>
        public string? FileType { get; set; }
        /// <summary>是否公开</summary>
        public bool IsPublic { get; set; }
        /// <summary>所属Id</summary>
        public long BelongId { get; set; }
        /// <summary>关联对象名称</summary>
        public string? RelationName { get; set; }
        /// <summary>关联对象Id</summary>
        public long RelationId { get; set; }
    }

    /// <summary>上传文件</summary>
    public class FileUploadRequest : UploadRequestBase
    {
        /// <summary>文件</summary>
        public IFormFile? File { get; set; }
    }

    /// <summary>上传 Base64 文件</summary>
    public class UploadFileRequest : UploadRequestBase
    {
        /// <summary>Base64 内容</summary>
        public string Base64 { get; set; } = string.Empty;
        /// <summary>文件名，空则为 ID.jpg</summary>
        public string? FileName { get; set; }
        /// <summary>内容类型，空则为 image/jpg</summary>
        public string? ContentType { get; set; }
    }

    /// <summary>上传多个文件</summary>
    public class UploadFilesRequest : UploadRequestBase
    {
        /// <summary>文件</summary>
        public List<IFormFile>? Files { get; set; }
    }

    /// <summary>更新文件</summary>
    public class UpdateFileRequest
    {
        /// <summary>主键</summary>
        public long Id { get; set; }
        /// <summary>文件名称</summary>
        public string? FileName { get; set; }
        /// <summary>文件类别</summary>
        public string? FileType { get; set; }
        /// <summary>是否公开</summary>
        public bool IsPublic { get; set; }
    }

    /// <summary>按主键查询</summary>
    public class GetRequest
    {
        /// <summary>主键</summary>
        public long Id { get; set; }
    }

    /// <summary>按关联对象查询附件</summary>
    public class RelationQueryRequest
    {
        /// <summary>关联对象Id</summary>
        public long? RelationId { get; set; }
        /// <summary>所属Id</summary>
        public long? BelongId { get; set; }
        /// <summary>关联对象名称</summary>
        public string? RelationName { get; set; }
        /// <summary>文件类别，逗号分隔</summary>
        public string? FileTypes { get; set; }
        /// <summary>文件类别列表</summary>
        public List<string> GetFileTypeList() => (FileTypes ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
    }
}
