/*
 * Handles file upload, listing, lookup, preview, download, metadata update and delete as dynamic
 * API endpoints. File bytes go through IFileStorage and metadata rows go through the SqlSugar
 * repository. Every upload endpoint funnels into the protected WriteAsync overload, which
 * validates the file and builds a File record. It then picks a storage path and URL depending on
 * whether OSS, SSH or local web-root storage is enabled, writes the bytes, and only then inserts
 * the row. Reads and deletes rebuild the storage key from the record as FilePath combined with
 * "{Id}{Suffix}", and URL-based calls recover the record by parsing the numeric id from the URL's
 * file name.
 */
using Aliyun.OSS.Util;
using Rendanix.DataAccess.SqlSugar;
using Rendanix.FileStorage.Model;
using Rendanix.FileStorage.Options;
using Rendanix.Model;
using Rendanix.Model.Request;
using Rendanix.Service;
using Furion;
using Furion.DynamicApiController;
using Furion.Extensions;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using OnceMi.AspNetCore.OSS;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text.RegularExpressions;
using Yitter.IdGenerator;

namespace Rendanix.FileStorage.FileService
{
    /// <summary>
    /// 文件服务
    /// </summary>
    [ApiDescriptionSettings("File", Module = "file", Order = 480)]
    public class FileService : IDynamicApiController, IFileService
    {
        /// <summary>
        /// When IsEnable is set, these settings decide the bucket name, the provider name and the
        /// public URL shape in the core writer.
        /// </summary>
        private readonly OSSProviderOptions _providerOptions;
        private readonly UploadOptions _uploadOptions;
        private readonly ISqlSugarRepository<Model.File> _repository;
        private readonly IFileStorage _storage;
        /// <summary>
        /// Used to resolve IUserClient at call time inside the avatar and signature uploads rather
        /// than through the constructor.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Whitelist used by the avatar and signature uploads, tested with string containment
        /// against the dotted suffix, so ".png" is accepted because it occurs in this text.
        /// </summary>
        private readonly string _imageType = ".jpeg.jpg.png.bmp.gif.tif";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="providerOptions"></param>
        /// <param name="uploadOptions"></param>
        /// <param name="repository"></param>
        /// <param name="storage"></param>
        /// <param name="serviceProvider"></param>
        public FileService(
            IOptions<OSSProviderOptions> providerOptions,
            IOptions<UploadOptions> uploadOptions,
            ISqlSugarRepository<Model.File> repository,
            IFileStorage storage,
            IServiceProvider serviceProvider)
        {
            _providerOptions = providerOptions.Value;
            _repository = repository;
            _uploadOptions = uploadOptions.Value;
            _storage = storage;
            _serviceProvider = serviceProvider;
        }

        /// <inheritdoc />
        [DisplayName("获取文件分页列表")]
        public Task<PagedList<FileItem>> GetPageAsync([FromQuery] PageFileRequest request,
            CancellationToken cancellationToken = default)
        {
            // Each filter applies only when its input is present: the name filter trims the
            // request text and matches by substring, and the date range needs both bounds to
            // render non-empty; results are newest first, then paged and mapped to FileItem.
            return _repository.AsQueryable()
                .WhereIF(!string.IsNullOrWhiteSpace(request.FileName), u => !string.IsNullOrWhiteSpace(u.FileName) && u.FileName.Contains(request.FileName.Trim()))
                .WhereIF(!string.IsNullOrWhiteSpace(request.StartTime.ToString()) && !string.IsNullOrWhiteSpace(request.EndTime.ToString()), u => u.CreateTime >= request.StartTime && u.CreateTime <= request.EndTime)
                .OrderBy(u => u.CreateTime, SqlSugar.OrderByType.Desc)
                .ToPagedListAsync<Model.File, FileItem>(request, cancellationToken);
        }

        /// <inheritdoc />
        [ApiDescriptionSettings(Name = "UploadFile")]
        [HttpPost]
        public virtual Task<IFileItem> WriteAsync([FromForm] FileUploadRequest request, CancellationToken cancellationToken = default)
        {
            // Passes an empty allowSuffix, so the core writer skips the suffix whitelist and
            // relies only on the configured content types and the size limit.
            return WriteAsync(request.File, request.Path, "", request.FileType, request.IsPublic, request.BelongId, request.RelationName, request.RelationId, cancellationToken);
        }

        /// <inheritdoc />
        [ApiDescriptionSettings(Name = "UploadFileFromBase64")]
        [HttpPost]
        public virtual async Task<IFileItem> WriteAsync(UploadFileRequest request, CancellationToken cancellationToken = default)
        {
            // Convert.FromBase64String throws FormatException on malformed input, before any
            // stream or record is created.
            var fileData = Convert.FromBase64String(request.Base64);
            using var ms = new MemoryStream();
            ms.Write(fileData);
            // Rewinds after writing so the FormFile below, and the MD5 and byte reads in the core
            // writer, start from the first byte.
            ms.Seek(0, SeekOrigin.Begin);
            if (string.IsNullOrWhiteSpace(request.FileName))
            {
                // A generated numeric name with ".jpg" gives the core writer a suffix to work with
                // when the caller sends no name.
                request.FileName = $"{YitIdHelper.NextId()}.jpg";
            }
            if (string.IsNullOrWhiteSpace(request.ContentType))
            {
                request.ContentType = "image/jpg";
            }
            // Headers must be set because FormFile stores ContentType in its header dictionary.
            IFormFile file = new FormFile(ms, 0, fileData.Length, "file", request.FileName)
            {
                Headers = new HeaderDictionary(),
                ContentType = request.ContentType
            };
            // Awaited inside the using scope so the memory stream stays open while the core writer
            // reads it.
            return await WriteAsync(new FileUploadRequest
            {
                File = file,
                Path = request.Path,
                FileType = request.FileType,
                IsPublic = request.IsPublic,
                BelongId = request.BelongId,
                RelationId = request.RelationId,
                RelationName = request.RelationName
            }, cancellationToken);
        }

        /// <inheritdoc />
        [ApiDescriptionSettings(Name = "UploadFiles")]
        [HttpPost]
        public virtual async Task<IEnumerable<IFileItem>> WriteAsync([FromForm] UploadFilesRequest request, CancellationToken cancellationToken = default)
        {

            // A null or empty list is rejected with D0076 before any file is written.
            if (!request.Files.HasVal())
            {
                throw Oops.Oh(ErrorCode.D0076);
            }
            // Built lazily, so if every entry is null the method returns null; otherwise it holds
            // one result per non-null file, including null results from failed writes.
            IList<IFileItem>? result = null;
            foreach (var file in request.Files!)
            {
                if (file != null)
                {
                    result ??= new List<IFileItem>();
                    // Files are written one at a time, so an exception on a later file leaves the
                    // earlier ones already stored and recorded.
                    result.Add(await WriteAsync(new FileUploadRequest
                    {
                        File = file,
                        Path = request.Path,
                        FileType = request.FileType,
                        IsPublic = request.IsPublic,
                        BelongId = request.BelongId,
                        RelationId = request.RelationId,
                        RelationName = request.RelationName
                    }, cancellationToken));
                }
            }
            return result!;
        }

        /// <summary>
        /// 上传头像
        /// </summary>
        /// <param name="file"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("上传头像")]
        public virtual async Task<IFileItem?> UploadAvatarAsync([Required] IFormFile file, CancellationToken cancellationToken = default)
        {
            var userClient = _serviceProvider.GetRequiredService<IUserClient>();
            // Stores under "upload/avatar", limited to the image suffix list and marked not
            // public.
            var result = await WriteAsync(file, "upload/avatar", _imageType, "", false, 0, "", 0, cancellationToken);
            // The stored URL is handed to the user client; if the write returned null or the
            // update reports false, D0077 is thrown, although an uploaded file stays stored.
            if (result != null && await userClient.UpdateAvatarAsync(result.Url, cancellationToken))
            {
                return result;
            }
            throw Oops.Oh(ErrorCode.D0077);
        }

        /// <summary>
        /// 上传电子签名
        /// </summary>
        /// <param name="file"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("上传电子签名")]
        public virtual async Task<IFileItem?> UploadSignatureAsync([Required] IFormFile file, CancellationToken cancellationToken = default)
        {
            var userClient = _serviceProvider.GetRequiredService<IUserClient>();
            // Same flow as the avatar upload but under "upload/signature" and updating the
            // signature field.
            var result = await WriteAsync(file, "upload/signature", _imageType, "", false, 0, "", 0, cancellationToken);
            if (result != null && await userClient.UpdateSignatureAsync(result.Url, cancellationToken))
            {
                return result;
            }
            throw Oops.Oh(ErrorCode.D0077);
        }

        [DisplayName("更新文件")]
        [ApiDescriptionSettings(Name = "Update")]
        [HttpPost]
        public virtual async Task<bool> UpdateFileAsync(UpdateFileRequest request, CancellationToken cancellationToken = default)
        {
            // Existence is checked first so a missing id raises D0071 instead of returning a false
            // update result.
            var isExist = await _repository.IsAnyAsync(u => u.Id == request.Id, cancellationToken);
            if (!isExist)
            {
                throw Oops.Oh(ErrorCode.D0071);
            }
            // Only FileName, FileType and IsPublic are written, and with ignoreNullColumns false a
            // null FileName in the request is written as null.
            return await _repository.UpdateAsync(u => new Model.File
            {
                FileName = request.FileName,
                FileType = request.FileType,
                IsPublic = request.IsPublic
            }, u => u.Id == request.Id, ignoreNullColumns: false, cancellationToken);
        }

        /**
         * Get和Download有区别
         * Get是将文件流输出浏览器
         * Download是点击下载
         */
        public virtual async Task<IActionResult> GetPreviewAsync([FromRoute] long id, CancellationToken cancellationToken = default)
        {
            // A non-positive or unknown id yields null here, which ReadBytesAsync turns into
            // D0071.
            var file = await ToFileItemAsync(id, cancellationToken);
            var bytes = await ReadBytesAsync(file, cancellationToken);
            var contentType = string.Empty;
            
            if (!string.IsNullOrWhiteSpace(file.Suffix))
            {
                // The MIME type is looked up from the stored suffix, e.g. ".png" to an image type,
                // falling back to octet-stream when the lookup gives nothing.
                contentType = file.Suffix.ContentType();
            }

            if (string.IsNullOrWhiteSpace(contentType))
            {
                contentType = "application/octet-stream";
            }

            // Path.GetFileName strips any directory part from the combined name before it is used
            // as the download name.
            return new FileStreamResult(bytes.ToStream(), contentType)
            {
                FileDownloadName = Path.GetFileName(file.FileName + file.Suffix)
            };
        }

        /// <inheritdoc />
        [ApiDescriptionSettings(Name = "Download")]
        [HttpGet]
        public virtual Task<IActionResult> DownloadFileAsync([FromQuery] string url, CancellationToken cancellationToken = default)
        {
            // Unlike preview, the download always uses octet-stream regardless of suffix.
            return FileActionResultAsync(url, cancellationToken);
        }

        /// <inheritdoc />
        [ApiDescriptionSettings(Name = "DownloadFileBase64")]
        [HttpGet]
        public virtual async Task<string> DownloadFileBase64Async([FromQuery] string url, CancellationToken cancellationToken = default)
        {
            IFileItem? file = null;
            // The id is taken from the URL's last segment without its extension, e.g.
            // "upload/avatar/123456.png" gives 123456; an unparseable URL leaves file null and
            // raises D0071.
            if (long.TryParse(Path.GetFileNameWithoutExtension(url), out long id))
            {
                file = await _repository.GetByIdAsync(id);
            }
            if (file == null)
            {
                throw Oops.Oh(ErrorCode.D0071);
            }
            var folder = string.IsNullOrWhiteSpace(file.FilePath) ? string.Empty : file.FilePath;
            // Rebuilds the same key shape the read and delete paths use: folder plus
            // "{Id}{Suffix}".
            string filePath = Path.Combine(folder, $"{file.Id}{file.Suffix}");
            var bytes = await _storage.ReadAsync(filePath, cancellationToken);
            return Convert.ToBase64String(bytes);
        }

        [DisplayName("获取文件")]
        public virtual async Task<IFileItem> GetFileAsync([FromQuery] GetRequest request, CancellationToken cancellationToken = default)
        {
            // Returns the full record, and a missing id raises D0071.
            var file = await _repository.GetFirstAsync(u => u.Id == request.Id, cancellationToken);
            return file ?? throw Oops.Oh(ErrorCode.D0071);
        }

        [DisplayName("根据关联查询附件")]
        public virtual async Task<IEnumerable<IFileItem>?> GetRelationFilesAsync([FromQuery] RelationQueryRequest request, CancellationToken cancellationToken = default)
        {
            // Soft-deleted rows are excluded, each filter applies only when supplied, and
            // FileTypes is split by GetFileTypeList into a list matched with Contains.
            return await _repository.AsQueryable().Where(m => !m.IsDeleted)
                     .WhereIF(request.RelationId is not null && request.RelationId > 0, m => m.RelationId == request.RelationId)
                     .WhereIF(request.BelongId is not null && request.BelongId > 0, m => m.BelongId == request.BelongId)
                     .WhereIF(!string.IsNullOrWhiteSpace(request.RelationName), m => m.RelationName == request.RelationName)
                     .WhereIF(!string.IsNullOrWhiteSpace(request.FileTypes), m => request.GetFileTypeList().Contains(m.FileType))
                    .Select(m => new FileItem()
                    {
                        Id = m.Id,
                        FileType = m.FileType,
                        FileName = m.FileName,
                        RelationId = m.RelationId,
                        BelongId = m.BelongId,
                        FilePath = m.FilePath,
                        SizeKb = m.SizeKb,
                        Suffix = m.Suffix,
                        RelationName = m.RelationName,
                        Url = SqlSugar.SqlFunc.MergeString("/file/preview/", m.Id.ToString()),
                        CreateUserName = m.CreateUserName,
                        CreateTime = m.CreateTime,
                    }).ToListAsync(cancellationToken);
        }

        /// <inheritdoc />
        [ApiDescriptionSettings(Name = "DeleteById")]
        [HttpDelete]
        public virtual async Task<bool> DeleteByIdAsync([FromQuery] long id, CancellationToken cancellationToken = default)
        {
            // A missing id gives null, which DeleteAsync rejects with D0071.
            var file = await _repository.GetByIdAsync(id, cancellationToken);
            return await DeleteAsync(file, cancellationToken);
        }

        /// <inheritdoc />
        [ApiDescriptionSettings(Name = "DeleteByUrl")]
        [HttpDelete]
        public virtual async Task<bool> DeleteByUrlAsync([FromQuery] string url, CancellationToken cancellationToken = default)
        {
            IFileItem? file = null;
            // Same id recovery as the Base64 download: the numeric file name in the URL selects
            // the record.
            if (long.TryParse(Path.GetFileNameWithoutExtension(url), out long id))
            {
                file = await _repository.GetByIdAsync(id, cancellationToken);
            }
            return await DeleteAsync(file, cancellationToken);
        }

        #region private

        /// <inheritdoc />
        [NonAction]
        protected virtual async Task<IFileItem?> WriteAsync(IFormFile? file, string savePath, string allowSuffix = "", string fileType = "",
            bool isPublic = false, long belongId = 0, string relationName = "", long relationId = 0, CancellationToken cancellationToken = default)
        {
            // A null file raises D0071 before any option checks.
            if (file == null)
            {
                throw Oops.Oh(ErrorCode.D0071);
            }
            // Integer division truncates, e.g. 1500 bytes gives 1 KB and anything under 1024 bytes
            // gives 0, which also feeds the duplicate match and the max-size check.
            var size = file.Length / 1024;
            var fileMd5 = string.Empty;
            //开了文件重复性检测
            if (_uploadOptions.EnableMd5)
            {
                //文件MD5值
                using (var stream = file.OpenReadStream())
                {
                    // The hash covers the whole upload stream; the using block disposes that read
                    // stream before later reads.
                    fileMd5 = OssUtils.ComputeContentMd5(stream, stream.Length);
                }
                // A row with the same MD5 and KB size is returned as is, skipping the
                // content-type, size and suffix checks and ignoring this call's type, visibility
                // and relation values.
                var sysFile = await _repository.GetFirstAsync(u => u.FileMd5 == fileMd5 && u.SizeKb == size, cancellationToken);
                if (sysFile != null)
                {
                    return sysFile;
                }
            }

            //判断内容类型
            if (!_uploadOptions.ContentType.Contains(file.ContentType))
            {
                // The declared content type must appear in the configured list, and the rejected
                // type is appended to the message.
                throw Oops.Oh($"{ErrorCode.D0072}:{file.ContentType}");
            }

            //文件大小
            if (size > _uploadOptions.MaxSize)
            {
                // Both sides are in KB, so a file at exactly MaxSize KB after truncation still
                // passes.
                throw Oops.Oh($"{ErrorCode.D0073}，允许最大：{_uploadOptions.MaxSize}KB");
            }

            //文件类型检测
            var suffix = Path.GetExtension(file.FileName).ToLower();  //文件后缀
            // With no extension, the suffix comes from the MIME subtype, e.g. "image/png" gives
            // ".png".
            if (string.IsNullOrWhiteSpace(suffix))
            {
                suffix = $".{file.ContentType.AsSpan(file.ContentType.LastIndexOf('/') + 1)}";
            }
            //PDA扫描图片类型为jpeg时，强制转化为jpg
            if (!string.IsNullOrWhiteSpace(suffix))
            {
                // ".jpeg" and ".jpe" are folded to ".jpg" so stored suffixes and later lookups
                // stay uniform.
                if (".jpeg" == suffix || ".jpe" == suffix)
                {
                    suffix = ".jpg";
                }
            }
            if (string.IsNullOrWhiteSpace(suffix))
            {
                throw Oops.Oh(ErrorCode.D0074);
            }
            // An empty allowSuffix disables this check; otherwise the suffix must occur in the
            // allow string.
            if (!string.IsNullOrWhiteSpace(allowSuffix) && !allowSuffix.Contains(suffix))
            {
                throw Oops.Oh(ErrorCode.D0074);
            }
            //后缀对应的内容类型也须允许，免得网页、脚本等以活动内容送出
            var suffixType = suffix.ContentType();
            // The suffix's own MIME type must also be allowed when one is known, so a permitted
            // declared type cannot carry a suffix that maps to a disallowed type; an unknown
            // mapping passes.
            if (!string.IsNullOrWhiteSpace(suffixType) && !_uploadOptions.ContentType.Contains(suffixType))
            {
                throw Oops.Oh(ErrorCode.D0074);
            }

            //存储路径
            var path = string.IsNullOrWhiteSpace(savePath) ? _uploadOptions.Path : savePath;

            //格式化日期路径
            path = path.ParseToDateTimeForRep();

            //路径不允许包含上级目录
            if (HasParentSegment(path))
            {
                throw Oops.Oh($"{ErrorCode.D0074}:{savePath}");
            }

            // The generated id becomes the stored file name, so the caller's original name
            // survives only in FileName; BucketName is "Local" when OSS is disabled.
            var newFile = new Model.File
            {
                Id = YitIdHelper.NextId(),
                BucketName = _providerOptions.IsEnable ? _providerOptions.Bucket : "Local",
                FileName = Path.GetFileNameWithoutExtension(file.FileName),  //文件名
                Suffix = suffix,  //后缀
                SizeKb = size,  //文件大小kb
                FilePath = path, //保存路径
                FileMd5 = fileMd5,
                FileType = fileType,
                IsPublic = isPublic,
                BelongId = belongId,
                RelationId = relationId,
                RelationName = relationName,
                CreateTime = DateTime.Now,
            };

            string filePath;
            // 最终文件名
            var finalName = $"{newFile.Id}{suffix}";

            if (_providerOptions.IsEnable)
            {
                // Records the provider enum name so the row shows which backend holds the bytes.
                newFile.Provider = Enum.GetName(_providerOptions.Provider);

                //文件路径
                filePath = path + "/" + finalName;

                //文件链接
                switch (_providerOptions.Provider)
                {
                    case OSSProvider.Aliyun:
                        newFile.Url = $"{(_providerOptions.IsEnableHttps ? "https" : "http")}://{newFile.BucketName}.{_providerOptions.Endpoint}/{filePath}";
                        break;
                    case OSSProvider.Minio:
                        // Minio puts the bucket in the path instead of the host name.
                        newFile.Url = $"{(_providerOptions.IsEnableHttps ? "https" : "http")}://{_providerOptions.Endpoint}/{newFile.BucketName}/{filePath}";
                        break;
                }
            }
            else if (App.Configuration["SSHProvider:IsEnable"].ToBoolean())
            {
                // Linux File Path
                filePath = (path.StartsWith('/') ? path : '/' + path) + "/" + finalName;
                // In the SSH branch the path is forced absolute, Provider is left unset, and the
                // URL points at the preview endpoint, which reads the bytes back through storage.
                newFile.Url = $"/file/preview/{newFile.Id}";
            }
            else
            {
                // In the local branch, filePath first names the target directory under the web
                // root.
                newFile.Provider = "";
                //存储路径
                filePath = Path.Combine(App.WebHostEnvironment.WebRootPath, path);   //在制定目录创建文件夹

                //保存目录必须位于站点根目录内
                var rootFull = Path.GetFullPath(App.WebHostEnvironment.WebRootPath);
                // Both paths are resolved to full form so relative pieces cannot step outside the
                // web root.
                var targetFull = Path.GetFullPath(filePath);
                // The trailing separator stops a sibling such as "wwwroot2" from passing the
                // prefix test for "wwwroot"; the equality test still allows the root itself.
                var rootPrefix = Path.EndsInDirectorySeparator(rootFull) ? rootFull : rootFull + Path.DirectorySeparatorChar;
                if (!targetFull.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(targetFull, Path.TrimEndingDirectorySeparator(rootFull), StringComparison.OrdinalIgnoreCase))
                {
                    throw Oops.Oh($"{ErrorCode.D0074}:{savePath}");
                }

                //保存上传的文件
                string realFile = Path.Combine(filePath, finalName); //上传文件的真实路径
                // From here on, filePath is the absolute file location passed to storage.
                filePath = realFile;

                //保存上传记录
                string host = Core.CommonUtil.GetLocalhost();
                if (!host.EndsWith("/"))
                {
                    host += "/";
                }
                // The public URL is the local host plus the relative stored path and the id-based
                // name.
                newFile.Url = host + newFile.FilePath + "/" + newFile.Id.ToString() + newFile.Suffix;
            }

            //写入文件
            var isSuccess = await _storage.WriteAsync(filePath, file.ToByteArray(), cancellationToken);
            // The row is inserted only after the storage write succeeds; if the insert fails the
            // bytes remain stored, and either failure makes the method return null.
            if (isSuccess)
            {
                isSuccess = await _repository.InsertAsync(newFile, cancellationToken);
            }
            return isSuccess ? newFile : default;
        }

        /// <inheritdoc />
        [NonAction]
        public virtual async Task<byte[]> ReadBytesAsync(string url, CancellationToken cancellationToken = default)
        {
            // Resolves the record from the URL, then reads through the shared key builder, so an
            // unknown URL ends in D0071.
            var file = await ToFileItemAsync(url, cancellationToken);
            return await ReadBytesAsync(file, cancellationToken);
        }

        /// <inheritdoc />
        [NonAction]
        protected virtual async Task<IActionResult> FileActionResultAsync(string url, CancellationToken cancellationToken = default)
        {
            // Shares the URL resolution and byte read with ReadBytesAsync and wraps the bytes as
            // an attachment stream.
            var file = await ToFileItemAsync(url, cancellationToken);
            var bytes = await ReadBytesAsync(file, cancellationToken);
            return new FileStreamResult(bytes.ToStream(), "application/octet-stream")
            {
                FileDownloadName = Path.GetFileName(file.FileName + file.Suffix)
            };
        }

        /// <inheritdoc />
        [NonAction]
        protected virtual async Task<bool> DeleteAsync(IFileItem? file, CancellationToken cancellationToken = default)
        {
            var result = false;
            if (file == null)
            {
                // Null covers both an unknown id and a URL with no parseable id.
                throw Oops.Oh(ErrorCode.D0071);
            }

            var folder = string.IsNullOrWhiteSpace(file.FilePath) ? string.Empty : file.FilePath;

            var filePath = Path.Combine(folder, $"{file.Id}{file.Suffix}");
            // The row is removed only when the storage delete reports success; otherwise the
            // method returns false and the record stays.
            if (await _storage.DeleteAsync(filePath, cancellationToken))
            {
                result = await _repository.DeleteByIdAsync(file.Id, cancellationToken);
            }

            return result;
        }

        /// <summary>
        /// 读取附件字节数组
        /// </summary>
        /// <param name="file"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<byte[]> ReadBytesAsync(IFileItem? file, CancellationToken cancellationToken = default)
        {
            if (file == null)
            {
                // Raised for null records so every caller reports a missing file the same way.
                throw Oops.Oh(ErrorCode.D0071);
            }

            var folder = string.IsNullOrWhiteSpace(file.FilePath) ? string.Empty : file.FilePath;

            // Path.Combine with an empty folder yields just "{Id}{Suffix}".
            var filePath = Path.Combine(folder, $"{file.Id}{file.Suffix}");
            return await _storage.ReadAsync(filePath, cancellationToken);
        }

        /// <summary>
        /// 转FileItem
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<IFileItem?> ToFileItemAsync(string url, CancellationToken cancellationToken = default)
        {
            IFileItem? file = null;
            // 以雪花ID命名
            if ((Regex.IsMatch(url, @"^\d+$") && long.TryParse(url, out long id)) || long.TryParse(Path.GetFileNameWithoutExtension(url), out id))
            {
                // An all-digit string such as "123456" parses directly; otherwise the file-name
                // part, e.g. "123456" from ".../123456.jpg", is tried, and a failure on both
                // leaves the result null.
                file = await ToFileItemAsync(id, cancellationToken);
            }

            return file;
        }

        private static bool HasParentSegment(string path)
        {
            // Whitespace around a segment is trimmed so " .. " is also treated as a parent
            // reference.
            return path.Split('/', '\\').Any(s => s.Trim() == "..");
        }

        private async Task<IFileItem?> ToFileItemAsync(long id, CancellationToken cancellationToken = default)
        {
            IFileItem? file = null;
            // Zero and negative ids skip the query and return null.
            if (id > 0)
            {
                file = await _repository.GetByIdAsync(id, cancellationToken);
            }
            return file;
        }

        #endregion private
    }
}
