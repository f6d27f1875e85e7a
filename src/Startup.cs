/*
 * Registers the upload and OSS options, then picks exactly one singleton IFileStorage at startup
 * (OSS if enabled, else SSH if SSHProvider:IsEnable, else local disk), with a scoped file service
 * on top.
 */
using Rendanix.FileStorage.Options;
using Furion;
using Microsoft.Extensions.DependencyInjection;
using OnceMi.AspNetCore.OSS;
using Rendanix.Service;

namespace Rendanix.FileStorage;
public class Startup : AppStartup
{
    public void ConfigureServices(IServiceCollection services)
    {
        // 添加文件相关配置
        services.AddConfigurableOptions<OSSProviderOptions>();
        services.AddConfigurableOptions<UploadOptions>();

        var ossConfig = App.GetConfig<OSSProviderOptions>("OSSProvider", true);
        // The OSS service is registered even when OSS is disabled, named by the Provider enum
        // value and read from the OSSProvider section.
        services.AddOSSService(Enum.GetName(ossConfig.Provider)!, "OSSProvider");
        if (ossConfig.IsEnable)
        {
            services.AddSingleton<IFileStorage, OSSFileStorage>();
        }
        else if (App.GetConfig<bool>("SSHProvider:IsEnable"))
        {
            services.AddSingleton<IFileStorage, SSHFileStorage>();
        }
        else
        {
            services.AddSingleton<IFileStorage, LocalFileStorage>();
        }
        services.AddScoped<IFileService, FileService.FileService>();

    }
}
