// 桩：代替 Furion 框架的友好异常：Oops.Oh 抛出的异常变为 HTTP 400，内容为其消息。
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Furion.FriendlyException
{
    /// <summary>友好异常</summary>
    public class AppFriendlyException : Exception
    {
        /// <summary>构造函数</summary>
        public AppFriendlyException(string message) : base(message)
        {
        }
    }

    /// <summary>抛出友好异常</summary>
    public static class Oops
    {
        /// <summary>以消息创建异常</summary>
        public static AppFriendlyException Oh(string errorMessage) => new(errorMessage);
        /// <summary>以错误码（其名称为消息）创建异常</summary>
        public static AppFriendlyException Oh(Enum errorCode) => new(errorCode.ToString());
    }

    /// <summary>把友好异常转为 HTTP 400</summary>
    public class FriendlyExceptionFilter : IExceptionFilter
    {
        /// <inheritdoc />
        public void OnException(ExceptionContext context)
        {
            if (context.Exception is AppFriendlyException exception)
            {
                // The body is the bare message; for an error code that is the enum name, such as
                // D0071, while Furion reads the text from ErrorCodeItemMetadata.
                context.Result = new BadRequestObjectResult(exception.Message);
            }
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>友好异常注册</summary>
    public static class FriendlyExceptionMvcBuilderExtensions
    {
        /// <summary>注册友好异常过滤器</summary>
        public static IMvcBuilder AddFriendlyException(this IMvcBuilder builder)
        {
            return builder.AddMvcOptions(options => options.Filters.Add<FriendlyExceptionFilter>());
        }
    }
}
