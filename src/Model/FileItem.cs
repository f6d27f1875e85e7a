namespace Rendanix.Model
{
    /// <summary>文件信息</summary>
    public interface IFileItem
    {
        /// <summary>主键</summary>
        long Id { get; }
        /// <summary>文件名称</summary>
        string? FileName { get; }
        /// <summary>文件后缀</summary>
        string? Suffix { get; }
        /// <summary>存储路径</summary>
        string? FilePath { get; }
        /// <summary>外链地址</summary>
        string? Url { get; }
    }

    /// <summary>文件信息</summary>
    public class FileItem : IFileItem
    {
        /// <summary>主键</summary>
        public virtual long Id { get; set; }
        /// <summary>存储提供器</summary>
        public virtual string? Provider { get; set; }
        /// <summary>仓储名称</summary>
        public virtual string? BucketName { get; set; }
        /// <summary>文件名称</summary>
        public virtual string? FileName { get; set; }
        /// <summary>文件后缀</summary>
        public virtual string? Suffix { get; set; }
        /// <summary>存储路径</summary>
        public virtual string? FilePath { get; set; }
        /// <summary>文件大小KB</summary>
        public virtual long SizeKb { get; set; }
        /// <summary>文件大小信息</summary>
        public virtual string? SizeInfo { get; set; }
        /// <summary>外链地址</summary>
        public virtual string? Url { get; set; }
        /// <summary>文件MD5</summary>
        public virtual string? FileMd5 { get; set; }
        /// <summary>关联对象名称</summary>
        public virtual string? RelationName { get; set; }
        /// <summary>关联对象Id</summary>
        public virtual long RelationId { get; set; }
        /// <summary>所属Id</summary>
        public virtual long BelongId { get; set; }
        /// <summary>文件类别</summary>
        public virtual string? FileType { get; set; }
        /// <summary>是否公开</summary>
        public virtual bool IsPublic { get; set; }
        /// <summary>创建时间</summary>
        public virtual DateTime? CreateTime { get; set; }
        /// <summary>更新时间</summary>
        public virtual DateTime? ModifyTime { get; set; }
        /// <summary>创建者Id</summary>
        public virtual long CreateBy { get; set; }
        /// <summary>创建者姓名</summary>
        public virtual string CreateUserName { get; set; } = string.Empty;
        /// <summary>修改者Id</summary>
        public virtual long ModifyBy { get; set; }
        /// <summary>修改者姓名</summary>
        public virtual string ModifyUserName { get; set; } = string.Empty;
        /// <summary>软删除</summary>
        public virtual bool IsDeleted { get; set; }
    }
}
