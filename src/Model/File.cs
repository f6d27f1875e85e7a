using Rendanix.Model;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace Rendanix.FileStorage.Model
{
    /// <summary>
    /// 文件信息表
    /// </summary>
    [SugarTable(null, TableDescription = "系统文件表")]
    [SugarIndex("index_{table}_F", nameof(FileName), OrderByType.Asc)]
    [SysTable]
    public class File : FileItem, ITenantId
    {

        #region 冗余字段

        /// <summary>
        /// Id主键
        /// </summary>
        [SugarColumn(ColumnName = "Id", ColumnDescription = "主键Id", IsPrimaryKey = true, IsIdentity = false)]
        public override long Id { get; set; }


        /// <summary>
        /// 存储提供器
        /// </summary>
        [SugarColumn(ColumnDescription = "提供者", DefaultValue = "", Length = 128)]
        [MaxLength(128)]
        public override string? Provider { get; set; }

        /// <summary>
        /// 仓储名称
        /// </summary>
        [SugarColumn(ColumnDescription = "仓储名称", DefaultValue = "", Length = 128)]
        [MaxLength(128)]
        public override string? BucketName { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        [SugarColumn(ColumnDescription = "文件名称", DefaultValue = "", Length = 128)]
        [MaxLength(128)]
        public override string? FileName { get; set; }
        /// <summary>
        /// 文件后缀
        /// </summary>
        [SugarColumn(ColumnDescription = "文件后缀", DefaultValue = "", Length = 16)]
        [MaxLength(16)]
        public override string? Suffix { get; set; }

        /// <summary>
        /// 存储路径
        /// </summary>
        [SugarColumn(ColumnDescription = "存储路径", DefaultValue = "", Length = 128)]
        [MaxLength(128)]
        public override string? FilePath { get; set; }
        /// <summary>
        /// 文件KB大小
        /// </summary>
        [SugarColumn(ColumnDescription = "文件大小KB", DefaultValue = "0")]
        public override long SizeKb { get; set; }

        /// <summary>
        /// 文件大小信息
        /// </summary>
        [SugarColumn(ColumnDescription = "文件大小信息", DefaultValue = "", Length = 64)]
        [MaxLength(64)]
        public override string? SizeInfo { get; set; }

        /// <summary>
        /// 外链地址
        /// </summary>
        [SugarColumn(ColumnDescription = "外链地址", DefaultValue = "", Length = 512)]
        [MaxLength(512)]
        public override string? Url { get; set; }

        /// <summary>
        /// 文件Md5
        /// </summary>
        [SugarColumn(ColumnDescription = "文件MD5", DefaultValue = "", Length = 128)]
        [MaxLength(128)]
        public override string? FileMd5 { get; set; }
        /// <summary>
        /// 关联对象名称
        /// </summary>
        [SugarColumn(ColumnDescription = "关联对象名称", DefaultValue = "", Length = 128)]
        [MaxLength(128)]
        public override string? RelationName { get; set; }

        /// <summary>
        /// 关联对象Id
        /// </summary>
        [SugarColumn(ColumnDescription = "关联对象Id", DefaultValue = "0")]
        public override long RelationId { get; set; }


        /// <summary>
        /// 所属Id
        /// </summary>
        [SugarColumn(ColumnDescription = "所属Id", DefaultValue = "0")]
        public override long BelongId { get; set; }

        /// <summary>
        /// 文件类别
        /// </summary>
        [SugarColumn(ColumnDescription = "文件类别", DefaultValue = "", Length = 128)]
        [MaxLength(128)]
        public override string? FileType { get; set; }

        /// <summary>
        /// 是否公开
        /// </summary>
        [SugarColumn(ColumnDescription = "是否公开", DefaultValue = "0")]
        public override bool IsPublic { get; set; } = false;

        #endregion


        #region 基础字段	



        /// <summary>
        /// 租户Id
        /// </summary>
        [SugarColumn(ColumnDescription = "租户Id", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
        public virtual long TenantId { get; set; }



        /// <summary>
        /// 创建者部门Id
        /// </summary>
        [SugarColumn(ColumnDescription = "创建者部门Id", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
        [OwnerOrganization]
        public virtual long CreateOrgId { get; set; }

        /// <summary>
        /// 创建者部门导航
        /// </summary>
        [Navigate(NavigateType.OneToOne, nameof(CreateOrgId))]
        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public virtual IOrganization CreateOrg { get; set; }

        /// <summary>
        /// 创建者部门名称
        /// </summary>
        [SugarColumn(ColumnDescription = "创建者部门名称", DefaultValue = "", Length = 64, IsOnlyIgnoreUpdate = true)]
        public virtual string CreateOrgName { get; set; }


        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnDescription = "创建时间", IsOnlyIgnoreUpdate = true)]
        public override DateTime? CreateTime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [SugarColumn(ColumnDescription = "更新时间")]
        public override DateTime? ModifyTime { get; set; }

        /// <summary>
        /// 创建者Id
        /// </summary>
        [SugarColumn(ColumnDescription = "创建者Id", DefaultValue = "0", IsOnlyIgnoreUpdate = true)]
        public override long CreateBy { get; set; }


        /// <summary>
        /// 创建者姓名
        /// </summary>
        [SugarColumn(ColumnDescription = "创建者姓名", DefaultValue = "", Length = 64, IsOnlyIgnoreUpdate = true)]
        public override string CreateUserName { get; set; }

        /// <summary>
        /// 修改者Id
        /// </summary>
        [SugarColumn(ColumnDescription = "修改者Id", DefaultValue = "0")]
        public override long ModifyBy { get; set; }

        /// <summary>
        /// 修改者姓名
        /// </summary>
        [SugarColumn(ColumnDescription = "修改者姓名", DefaultValue = "", Length = 64)]
        public override string ModifyUserName { get; set; }

        /// <summary>
        /// 软删除
        /// </summary>
        [SugarColumn(ColumnDescription = "软删除", DefaultValue = "0")]
        public override bool IsDeleted { get; set; } = false;


        #endregion

    }
}
