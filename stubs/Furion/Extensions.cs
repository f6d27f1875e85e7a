// 桩：代替 Furion 框架的扩展方法，只含本模块调用的几个。
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

namespace Furion.Extensions
{
    /// <summary>常用扩展</summary>
    public static class CommonExtensions
    {
        private static readonly FileExtensionContentTypeProvider _contentTypeProvider = new();

        /// <summary>字符串转布尔，无法转换时为 false</summary>
        public static bool ToBoolean(this string? value) => bool.TryParse(value, out var result) && result;
        /// <summary>集合是否有元素</summary>
        public static bool HasVal<T>(this IEnumerable<T>? collection) => collection != null && collection.Any();
        /// <summary>文件后缀对应的 MIME 类型，未知时为空</summary>
        public static string ContentType(this string suffix)
        {
            return _contentTypeProvider.TryGetContentType(suffix, out var contentType) ? contentType : string.Empty;
        }
        /// <summary>字节数组转流</summary>
        public static Stream ToStream(this byte[] bytes) => new MemoryStream(bytes);
        /// <summary>上传文件转字节数组</summary>
        public static byte[] ToByteArray(this IFormFile file)
        {
            using var stream = new MemoryStream();
            file.CopyTo(stream);
            return stream.ToArray();
        }
        /// <summary>把每个 {格式} 占位符替换为当前时间的该格式</summary>
        public static string ParseToDateTimeForRep(this string value)
        {
            var now = DateTime.Now;
            return Regex.Replace(value, @"\{([^{}]+)\}", match => now.ToString(match.Groups[1].Value));
        }
    }
}
