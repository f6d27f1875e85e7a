/*
 * Runs AppFactory's upload, preview and delete round trip against two other backends. OSS stores
 * into a bucket folder inside a temporary directory. SSH connects to a server given by environment
 * variables, and its tests are skipped when no server is set.
 */
using System.Text.Json;

namespace Rendanix.FileStorage.Tests;

/// <summary>OSS 开启的程序，桶所在文件夹为临时目录</summary>
public class OssAppFactory : AppFactory
{
    public string Folder { get; } = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// This replaces the base settings, so Upload:EnableMd5 and Upload:MaxSize are not set for OSS
    /// runs.
    /// </summary>
    protected override Dictionary<string, string> Settings => new() { ["OSSProvider:IsEnable"] = "true", ["OSSProvider:Folder"] = Folder };
}

public class OssStoreTests(OssAppFactory app) : IClassFixture<OssAppFactory>
{
    [Fact]
    public async Task Upload_GoesToTheBucket_WithProviderUrl()
    {
        string Key(JsonElement file) => $"{file.GetProperty("filePath").GetString()}/{file.GetProperty("id")}.txt";
        // The bucket "rendanix" appears as a subfolder of Folder, with the object key
        // filePath/id.txt under it.
        var file = await app.RoundTripAsync(f => Path.Combine(app.Folder, "rendanix", Key(f)));
        // For OSS the record's url is the provider's address, not the preview route.
        Assert.Equal($"http://localhost:9000/rendanix/{Key(file)}", file.GetProperty("url").GetString());
    }
}

/// <summary>
/// SSH 开启的程序；连接取自环境变量 SSHProvider__Host 等（.ci/run 启动本机 sshd 并设置）
/// </summary>
public class SshAppFactory : AppFactory
{
    /// <summary>
    /// A GUID in the upload path gives each run its own directory on the server, and the {yyyy}
    /// placeholder stays in the string for the app to fill in.
    /// </summary>
    protected override Dictionary<string, string> Settings => new() { ["SSHProvider:IsEnable"] = "true", ["Upload:Path"] = $"tmp/{Guid.NewGuid():N}/{{yyyy}}" };
}

/// <summary>
/// 仅在设置了 SSH 服务器时运行
/// </summary>
public sealed class SshFactAttribute : FactAttribute
{
    public SshFactAttribute()
    {
        // Only SSHProvider__Port is checked. A non-null Skip skips the test.
        Skip = Environment.GetEnvironmentVariable("SSHProvider__Port") == null ? "no SSH server: set SSHProvider__Host, __Port, __Username, __Password" : null;
    }
}

public class SshStoreTests(SshAppFactory app) : IClassFixture<SshAppFactory>
{
    [SshFact]
    public async Task Upload_GoesToTheServer_UnderRoot()
    {
        // The check reads the path from this machine's own disk, so it passes only when the server
        // runs locally and writes at "/" followed by filePath.
        var file = await app.RoundTripAsync(f => $"/{f.GetProperty("filePath").GetString()}/{f.GetProperty("id")}.txt");
        // Unlike OSS, SSH uploads get the preview route as their url.
        Assert.Equal($"/file/preview/{file.GetProperty("id")}", file.GetProperty("url").GetString());
    }
}
