/*
 * Starts the web app in process with a fresh temporary directory as its web root and the
 * configuration entries from Settings, which subclasses replace to switch storage backends. The
 * static helpers build multipart upload forms and unwrap responses: JsonAsync demands 200 and
 * parses the body, and ErrorAsync demands 400 and returns the raw body, which tests compare with
 * codes such as "D0071". RoundTripAsync uploads fresh bytes, finds them on disk through the
 * caller's storedAt, reads them back through preview, deletes by id and checks the stored file is
 * gone. The assembly attribute makes test classes run one at a time.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendanix.FileStorage.Tests;

/// <summary>以测试配置启动的程序，站点根目录在临时目录</summary>
public class AppFactory : WebApplicationFactory<Program>
{
    public string WebRoot { get; } = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// A 5 KiB upload is refused with D0073 while the 16-byte uploads pass, so MaxSize 4 sets a
    /// limit between those sizes. Subclasses that override this dictionary lose both entries, since
    /// it is replaced rather than merged.
    /// </summary>
    protected virtual Dictionary<string, string> Settings => new() { ["Upload:EnableMd5"] = "true", ["Upload:MaxSize"] = "4" };

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseWebRoot(WebRoot);
        foreach (var (key, value) in Settings)
        {
            builder.UseSetting(key, value);
        }
    }

    /// <summary>
    /// These are the 16 bytes of a new GUID, so each upload has different content. With MD5
    /// enabled, identical content would reuse an earlier record (see
    /// Upload_OfIdenticalFile_ReusesRecordUnderMd5).
    /// </summary>
    public static byte[] NewBytes() => Guid.NewGuid().ToByteArray();

    public static MultipartFormDataContent Form(byte[] bytes, string name = "a.txt", string type = "text/plain", string field = "file")
    {
        var file = new ByteArrayContent(bytes);
        file.Headers.ContentType = new MediaTypeHeaderValue(type);
        // The field is the form field the endpoint binds, and name is the file name the server
        // receives.
        return new MultipartFormDataContent { { file, field, name } };
    }

    /// <summary>
    /// The request is taken as a task so callers can pass the call unawaited. The status is
    /// asserted before parsing, so a failure shows the code rather than a JSON error.
    /// </summary>
    public static async Task<JsonElement> JsonAsync(Task<HttpResponseMessage> request)
    {
        var response = await request;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    public static async Task<string> ErrorAsync(Task<HttpResponseMessage> request)
    {
        var response = await request;
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>上传、预览、删除一个文件，并检查它在 storedAt 处存入、删除后不在；返回上传记录</summary>
    public async Task<JsonElement> RoundTripAsync(Func<JsonElement, string> storedAt)
    {
        var bytes = NewBytes();
        var file = await UploadAsync(bytes);
        var client = CreateClient();
        // storedAt maps the upload record to the file's location on this machine. The same mapping
        // is reused after the delete to prove the file was removed.
        Assert.Equal(bytes, await File.ReadAllBytesAsync(storedAt(file)));
        Assert.Equal(bytes, await client.GetByteArrayAsync($"/file/preview/{file.GetProperty("id")}"));
        Assert.True((await JsonAsync(client.DeleteAsync($"/file/deleteById?id={file.GetProperty("id")}"))).GetBoolean());
        Assert.False(File.Exists(storedAt(file)));
        return file;
    }

    public async Task<JsonElement> UploadAsync(byte[] bytes, string name = "a.txt", string type = "text/plain")
    {
        return await JsonAsync(CreateClient().PostAsync("/file/uploadFile", Form(bytes, name, type)));
    }
}
