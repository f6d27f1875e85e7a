using Furion.ConfigurableOptions;
using OnceMi.AspNetCore.OSS;

namespace Rendanix.FileStorage.Options;

/// <summary>
/// OSS配置选项
/// </summary>
public sealed class OSSProviderOptions : OSSOptions, IConfigurableOptions
{
    /// <summary>
    /// 是否启用
    /// </summary>
    public bool IsEnable { get; set; }

    /// <summary>
    /// 仓储
    /// </summary>
    public string? Bucket { get; set; }
}
