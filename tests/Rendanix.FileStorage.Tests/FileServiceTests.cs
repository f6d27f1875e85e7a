/*
 * Exercises each file endpoint over HTTP against local storage, plus one direct call to
 * IFileService. All tests share one AppFactory through IClassFixture, so they share its web root
 * and in-memory tables. Each test therefore uses unique bytes, GUID names or random relation ids,
 * so results from other tests cannot match.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Rendanix.Service;
using Rendanix.UserService;
using static Rendanix.FileStorage.Tests.AppFactory;

namespace Rendanix.FileStorage.Tests;

/// <summary>各接口在本地存储上的测试</summary>
public class FileServiceTests : IClassFixture<AppFactory>
{
    private readonly AppFactory _app;
    private readonly HttpClient _client;

    public FileServiceTests(AppFactory app)
    {
        _app = app;
        _client = app.CreateClient();
    }

    private static string Url(JsonElement file) => file.GetProperty("url").GetString()!;

    private static long Id(JsonElement file) => file.GetProperty("id").GetInt64();

    [Fact]
    public async Task UploadFile_StoresUnderDatedPath_ReadableAtItsUrl()
    {
        var bytes = NewBytes();
        var file = await _app.UploadAsync(bytes, "photo.jpeg", "image/jpeg");
        // A ".jpeg" name is stored with the suffix ".jpg", and the directory is "upload/" followed
        // by the local date, e.g. upload/2024/05/17 formatted as yyyy/MM/dd.
        Assert.Equal(".jpg", file.GetProperty("suffix").GetString());
        Assert.Equal($"upload/{DateTime.Now:yyyy/MM/dd}", file.GetProperty("filePath").GetString());
        Assert.Equal(bytes, await _client.GetByteArrayAsync(Url(file)));
    }

    [Fact]
    public async Task UploadFileFromBase64_DefaultsToJpg()
    {
        var bytes = NewBytes();
        // Only base64 is sent, with no file name or type, and the record still gets the suffix
        // ".jpg".
        var file = await JsonAsync(_client.PostAsJsonAsync("/file/uploadFileFromBase64", new { base64 = Convert.ToBase64String(bytes) }));
        Assert.Equal(".jpg", file.GetProperty("suffix").GetString());
        Assert.Equal(bytes, await _client.GetByteArrayAsync(Url(file)));
    }

    [Fact]
    public async Task UploadFiles_StoresEach_AndRefusesNone()
    {
        // Both parts use the field "files". Two distinct ids prove each part got its own record,
        // and a form with no files at all is refused with D0076.
        var form = Form(NewBytes(), field: "files");
        var second = new ByteArrayContent(NewBytes());
        second.Headers.ContentType = new("text/plain");
        form.Add(second, "files", "b.txt");
        var files = await JsonAsync(_client.PostAsync("/file/uploadFiles", form));
        Assert.Equal(2, files.EnumerateArray().Select(Id).Distinct().Count());
        Assert.Equal("D0076", await ErrorAsync(_client.PostAsync("/file/uploadFiles", new FormUrlEncodedContent(new Dictionary<string, string>()))));
    }

    [Fact]
    public async Task Page_FiltersByNameAndTimeRange()
    {
        var name = Guid.NewGuid().ToString("N");
        var file = await _app.UploadAsync(NewBytes(), name + ".txt");
        var now = DateTime.Now;
        // The "s" format writes local time as yyyy-MM-ddTHH:mm:ss. This window runs from one
        // minute before to one minute after the upload, while the second query covers two days ago
        // to one day ago and must find nothing.
        var page = await JsonAsync(_client.GetAsync($"/file/page?fileName={name}&startTime={now.AddMinutes(-1):s}&endTime={now.AddMinutes(1):s}"));
        // The 32-hex-digit name is unique to this test, so the uploaded file is the only match.
        Assert.Equal(Id(file), Id(page.GetProperty("items")[0]));
        var past = await JsonAsync(_client.GetAsync($"/file/page?fileName={name}&startTime={now.AddDays(-2):s}&endTime={now.AddDays(-1):s}"));
        Assert.Equal(0, past.GetProperty("total").GetInt32());
    }

    [Fact]
    public async Task Update_ChangesNameTypeAndPublic()
    {
        var id = Id(await _app.UploadAsync(NewBytes()));
        // The update returns true, and the change is confirmed by reading the record back through
        // /file/file.
        Assert.True((await JsonAsync(_client.PostAsJsonAsync("/file/update", new { id, fileName = "renamed", fileType = "doc", isPublic = true }))).GetBoolean());
        var file = await JsonAsync(_client.GetAsync($"/file/file?id={id}"));
        Assert.Equal("renamed", file.GetProperty("fileName").GetString());
        Assert.Equal("doc", file.GetProperty("fileType").GetString());
        Assert.True(file.GetProperty("isPublic").GetBoolean());
    }

    [Fact]
    public async Task Preview_GivesBytesWithContentType()
    {
        var bytes = NewBytes();
        // The preview's Content-Type comes from the type given at upload, "image/png" here.
        var response = await _client.GetAsync($"/file/preview/{Id(await _app.UploadAsync(bytes, "p.png", "image/png"))}");
        Assert.Equal("image/png", response.Content.Headers.ContentType!.MediaType);
        Assert.Equal(bytes, await response.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task Download_AndDownloadBase64_GiveTheBytes()
    {
        var bytes = NewBytes();
        var url = Url(await _app.UploadAsync(bytes));
        Assert.Equal(bytes, await _client.GetByteArrayAsync($"/file/download?url={url}"));
        Assert.Equal(Convert.ToBase64String(bytes), await _client.GetStringAsync($"/file/downloadFileBase64?url={url}"));
    }

    [Fact]
    public async Task RelationFiles_ListsFilesOfTheObject()
    {
        // A random relation id keeps files from other tests out of the list.
        var relationId = Random.Shared.NextInt64(1, long.MaxValue);
        var file = await JsonAsync(_client.PostAsJsonAsync("/file/uploadFileFromBase64", new { base64 = Convert.ToBase64String(NewBytes()), relationName = "order", relationId, fileType = "img" }));
        var list = await JsonAsync(_client.GetAsync($"/file/relationFiles?relationName=order&relationId={relationId}&fileTypes=img,doc"));
        // The listed url is the preview route for the id, not the url returned at upload. The
        // comma list "img,doc" matches the file's type "img".
        Assert.Equal($"/file/preview/{Id(file)}", Url(list.EnumerateArray().Single()));
        // Asking for "doc" only, with no relation name, gives an empty list even though the file
        // belongs to this relation id.
        Assert.Empty((await JsonAsync(_client.GetAsync($"/file/relationFiles?relationId={relationId}&fileTypes=doc"))).EnumerateArray());
    }

    [Fact]
    public async Task DeleteById_RemovesRecordAndFile()
    {
        var file = await _app.UploadAsync(NewBytes());
        Assert.True((await JsonAsync(_client.DeleteAsync($"/file/deleteById?id={Id(file)}"))).GetBoolean());
        // The stored file is named by the record id plus its suffix, inside filePath under the web
        // root.
        Assert.False(System.IO.File.Exists(Path.Combine(_app.WebRoot, file.GetProperty("filePath").GetString()!, $"{Id(file)}.txt")));
        // Once the record is gone, reading it gives D0071.
        Assert.Equal("D0071", await ErrorAsync(_client.GetAsync($"/file/file?id={Id(file)}")));
    }

    [Fact]
    public async Task DeleteByUrl_RemovesRecord()
    {
        var file = await _app.UploadAsync(NewBytes());
        Assert.True((await JsonAsync(_client.DeleteAsync($"/file/deleteByUrl?url={Url(file)}"))).GetBoolean());
        // The second delete of the same url finds no record and gives D0071.
        Assert.Equal("D0071", await ErrorAsync(_client.DeleteAsync($"/file/deleteByUrl?url={Url(file)}")));
    }

    [Fact]
    public async Task ReadBytesAsync_InProcess()
    {
        var bytes = NewBytes();
        var url = Url(await _app.UploadAsync(bytes));
        using var scope = _app.Services.CreateScope();
        // This reads the file with the service directly, without HTTP, using the url the upload
        // returned.
        Assert.Equal(bytes, await scope.ServiceProvider.GetRequiredService<IFileService>().ReadBytesAsync(url));
    }

    [Theory]
    [InlineData("uploadAvatar")]
    [InlineData("uploadSignature")]
    public async Task UploadAvatarAndSignature_SetImageOnUser_RefuseOtherFiles(string route)
    {
        var file = await JsonAsync(_client.PostAsync($"/file/{route}", Form(NewBytes(), "me.png", "image/png")));
        // The assertion can only pass if this is the same instance that handled the upload
        // request.
        var user = (MemoryUserClient)_app.Services.GetRequiredService<IUserClient>();
        Assert.Equal(Url(file), route == "uploadAvatar" ? user.AvatarUrl : user.SignatureUrl);
        // A text/plain "a.txt" is refused with D0074 on both routes.
        Assert.Equal("D0074", await ErrorAsync(_client.PostAsync($"/file/{route}", Form(NewBytes()))));
    }

    [Fact]
    public async Task Upload_RefusesContentTypeSizeAndParentPath()
    {
        // A refused content type gives D0072 plus the type. A ".html" name sent as text/plain
        // gives D0074, so the name is checked as well as the type.
        Assert.Equal("D0072:text/html", await ErrorAsync(_client.PostAsync("/file/uploadFile", Form(NewBytes(), "a.html", "text/html"))));
        Assert.Equal("D0074", await ErrorAsync(_client.PostAsync("/file/uploadFile", Form(NewBytes(), "a.html"))));
        // 5,120 zero bytes exceed MaxSize "4", so the upload is refused with a code starting with
        // D0073.
        Assert.StartsWith("D0073", await ErrorAsync(_client.PostAsync("/file/uploadFile", Form(new byte[5 * 1024]))));
        var form = Form(NewBytes());
        // A "path" field that climbs out of the upload root is refused with D0074 followed by the
        // path.
        form.Add(new StringContent("../outside"), "path");
        Assert.Equal("D0074:../outside", await ErrorAsync(_client.PostAsync("/file/uploadFile", form)));
    }

    [Fact]
    public async Task Upload_OfIdenticalFile_ReusesRecordUnderMd5()
    {
        var bytes = NewBytes();
        // The same bytes under another name return the first record's id, because Upload:EnableMd5
        // is on.
        Assert.Equal(Id(await _app.UploadAsync(bytes)), Id(await _app.UploadAsync(bytes, "other.txt")));
    }
}
