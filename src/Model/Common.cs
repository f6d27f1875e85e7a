namespace Rendanix.Model
{
    /// <summary>分页结果</summary>
    public class PagedList<T>
    {
        /// <summary>页码</summary>
        public int Page { get; set; }
        /// <summary>页大小</summary>
        public int PageSize { get; set; }
        /// <summary>总条数</summary>
        public int Total { get; set; }
        /// <summary>当前页数据</summary>
        public List<T> Items { get; set; } = new();
    }

    /// <summary>错误码</summary>
    public enum ErrorCode
    {
        /// <summary>文件不存在</summary>
        D0071,
        /// <summary>不允许的文件类型</summary>
        D0072,
        /// <summary>文件超过允许大小</summary>
        D0073,
        /// <summary>文件后缀或路径不允许</summary>
        D0074,
        /// <summary>没有上传文件</summary>
        D0076,
        /// <summary>用户信息更新失败</summary>
        D0077
    }

    /// <summary>租户实体</summary>
    public interface ITenantId
    {
        /// <summary>租户Id</summary>
        long TenantId { get; set; }
    }

    /// <summary>机构</summary>
    public interface IOrganization
    {
    }

    /// <summary>系统表标记</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SysTableAttribute : Attribute
    {
    }

    /// <summary>所属机构字段标记</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OwnerOrganizationAttribute : Attribute
    {
    }
}
