/*
 * Configures the web host. Inject wires the framework, and controllers get dynamic API routing and
 * friendly-exception handling. The database scope and the user client are singletons, while
 * repositories are scoped. The web root is then made sure to exist on disk and is served as static
 * files.
 */
using Microsoft.Extensions.FileProviders;
using Rendanix.DataAccess.SqlSugar;
using Rendanix.Service;
using Rendanix.UserService;
using SqlSugar;

var builder = WebApplication.CreateBuilder(args);
builder.Inject();
builder.Services.AddControllers().AddDynamicApiControllers().AddFriendlyException();
builder.Services.AddSingleton<SqlSugarScope>();
builder.Services.AddScoped(typeof(ISqlSugarRepository<>), typeof(SqlSugarRepository<>));
builder.Services.AddSingleton<IUserClient, MemoryUserClient>();

var app = builder.Build();
// 本地存储的链接指向站点根目录，目录不存在时创建
app.Environment.WebRootPath ??= Path.Combine(app.Environment.ContentRootPath, "wwwroot");
app.Environment.WebRootFileProvider = new PhysicalFileProvider(Directory.CreateDirectory(app.Environment.WebRootPath).FullName);
app.UseStaticFiles();
app.MapControllers();
app.Run();
