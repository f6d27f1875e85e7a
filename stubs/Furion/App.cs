// 桩：代替 Furion 框架（本机的 NuGet 取不到该包），只含本模块调用的 App、AppStartup 与 Inject。
using Furion;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Furion
{
    /// <summary>全局应用对象</summary>
    public static class App
    {
        internal static readonly HttpContextAccessor HttpContextAccessor = new();
        /// <summary>配置</summary>
        public static IConfiguration Configuration { get; internal set; } = null!;
        /// <summary>Web 主机环境</summary>
        public static IWebHostEnvironment WebHostEnvironment { get; internal set; } = null!;
        /// <summary>当前请求上下文</summary>
        public static HttpContext? HttpContext => HttpContextAccessor.HttpContext;
        /// <summary>把配置节绑定为选项</summary>
        public static TOptions GetConfig<TOptions>(string path, bool loadPostConfigure = false)
        {
            // This stub ignores loadPostConfigure, while Furion uses it to run the options'
            // PostConfigure after binding.
            return Configuration.GetSection(path).Get<TOptions>()!;
        }
    }

    /// <summary>模块启动类：Inject 时调用其 ConfigureServices</summary>
    public abstract class AppStartup
    {
    }
}

namespace Microsoft.AspNetCore.Builder
{
    /// <summary>框架注入</summary>
    public static class InjectWebApplicationBuilderExtensions
    {
        /// <summary>设置 App 并执行每个 AppStartup 的 ConfigureServices</summary>
        public static WebApplicationBuilder Inject(this WebApplicationBuilder builder)
        {
            App.Configuration = builder.Configuration;
            App.WebHostEnvironment = builder.Environment;
            builder.Services.AddSingleton<IHttpContextAccessor>(App.HttpContextAccessor);
            // 桩与应用编译在同一程序集内
            foreach (var type in typeof(App).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(AppStartup)) && !t.IsAbstract))
            {
                type.GetMethod("ConfigureServices")?.Invoke(Activator.CreateInstance(type), new object[] { builder.Services });
            }
            return builder;
        }
    }
}
