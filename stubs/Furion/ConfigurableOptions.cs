// 桩：代替 Furion 框架的可配置选项。
using Furion.ConfigurableOptions;

namespace Furion.ConfigurableOptions
{
    /// <summary>可配置选项：绑定到类名去掉 Options 后缀的配置节</summary>
    public interface IConfigurableOptions
    {
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>可配置选项注册</summary>
    public static class ConfigurableOptionsServiceCollectionExtensions
    {
        /// <summary>注册选项并绑定配置节</summary>
        public static IServiceCollection AddConfigurableOptions<TOptions>(this IServiceCollection services)
            where TOptions : class, IConfigurableOptions
        {
            var name = typeof(TOptions).Name;
            // This stub picks the section only from the trimmed class name, while Furion also
            // honours OptionsSettings.
            services.AddOptions<TOptions>().BindConfiguration(name.EndsWith("Options") ? name[..^"Options".Length] : name);
            return services;
        }
    }
}
