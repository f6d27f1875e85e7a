using Furion.ConfigurableOptions;

namespace Rendanix.FileStorage.Options
{
    /// <summary>
    /// 文件上传配置选项
    /// </summary>
    public sealed class UploadOptions : IConfigurableOptions
    {
        /// <summary>
        /// 存储目录
        /// </summary>
        public string? Path { get; set; }
        /// <summary>
        /// 限制最大字节
        /// </summary>
        public long MaxSize { get; set; }

        /// <summary>
        /// Content-Type
        /// </summary>
        public List<string>? ContentType { get; set; }

        /// <summary>
        /// MD5加密检查
        /// </summary>
        public bool EnableMd5 { get; set; }
    }

}
