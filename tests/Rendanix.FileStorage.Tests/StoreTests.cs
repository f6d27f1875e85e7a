using System.Text.Json;

namespace Rendanix.FileStorage.Tests;

/// <summary>
/// OSS 开启的程序，桶所在文件夹为临时目录
/// </summary>
public class OssAppFactory : AppFactory
{
    public string Folder { get; } = Directory.CreateTempSubdirectory().FullName;

    protected override Dictionary<string, string> Settings => new() { ["OSSProvider:IsEnable"] = "true", ["OSSProvider:Folder"] = Folder };
}

public class OssStoreTests(OssAppFactory app) : IClassFixture<OssAppFactory>
{
    [Fact]
    public async Task Upload_GoesToTheBucket_WithProviderUrl()
    {
        string Key(JsonElement file) => $"{file.GetProperty("filePath").GetString()}/{file.GetProperty("id")}.txt";
        var file = await app.RoundTripAsync(f => Path.Combine(app.Folder, "rendanix", Key(f)));
        Assert.Equal($"http://localhost:9000/rendanix/{Key(file)}", file.GetProperty("url").GetString());
    }
}
