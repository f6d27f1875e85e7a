// 桩：代替 Furion 框架的动态 API：实现 IDynamicApiController 的公开类即控制器，路由规则见 README。
using System.Reflection;
using System.Text.RegularExpressions;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Routing;

namespace Furion.DynamicApiController
{
    /// <summary>动态 API 控制器标记</summary>
    public interface IDynamicApiController
    {
    }

    /// <summary>接口描述设置</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class ApiDescriptionSettingsAttribute : Attribute
    {
        /// <summary>构造函数</summary>
        public ApiDescriptionSettingsAttribute(params string[] groups)
        {
        }
        /// <summary>动作名称</summary>
        public string? Name { get; set; }
        /// <summary>模块名称（路由首段）</summary>
        public string? Module { get; set; }
        /// <summary>排序</summary>
        public int Order { get; set; }
    }

    /// <summary>把动态 API 类识别为控制器</summary>
    public class DynamicApiControllerFeatureProvider : ControllerFeatureProvider
    {
        /// <inheritdoc />
        protected override bool IsController(TypeInfo typeInfo)
        {
            return base.IsController(typeInfo)
                || (typeInfo.IsPublic && !typeInfo.IsAbstract && typeof(IDynamicApiController).IsAssignableFrom(typeInfo));
        }
    }

    /// <summary>动态 API 路由、谓词与绑定约定</summary>
    public class DynamicApiControllerConvention : IApplicationModelConvention
    {
        /// <inheritdoc />
        public void Apply(ApplicationModel application)
        {
            foreach (var controller in application.Controllers.Where(c => typeof(IDynamicApiController).IsAssignableFrom(c.ControllerType)))
            {
                var module = controller.ControllerType.GetCustomAttribute<ApiDescriptionSettingsAttribute>()?.Module ?? controller.ControllerName;
                foreach (var action in controller.Actions)
                {
                    var method = action.ActionMethod;
                    var name = method.GetCustomAttribute<ApiDescriptionSettingsAttribute>()?.Name ?? Regex.Replace(method.Name, "^Get|Async$", "");
                    // Routes here have no api prefix and only lower-case the first letter, so
                    // GetPageAsync under File gives File/page. Furion by default adds api and
                    // splits camel-case names with hyphens.
                    var template = $"{module}/{char.ToLowerInvariant(name[0])}{name[1..]}";
                    foreach (var parameter in action.Parameters)
                    {
                        if (parameter.BindingInfo?.BindingSource == BindingSource.Path)
                        {
                            template += $"/{{{parameter.ParameterName}}}";
                        }
                        else if (parameter.BindingInfo == null && parameter.ParameterType.IsClass && parameter.ParameterType != typeof(string))
                        {
                            parameter.BindingInfo = new BindingInfo { BindingSource = BindingSource.Body };
                        }
                    }
                    var selector = action.Selectors[0];
                    selector.AttributeRouteModel = new AttributeRouteModel(new RouteAttribute(template));
                    if (!selector.ActionConstraints.OfType<HttpMethodActionConstraint>().Any())
                    {
                        // Any method that does not start with Get becomes POST in this stub, while
                        // Furion also maps prefixes such as Delete, Update or Put to their own
                        // verbs.
                        var verb = method.GetCustomAttribute<HttpMethodAttribute>()?.HttpMethods.First() ?? (method.Name.StartsWith("Get") ? "GET" : "POST");
                        selector.ActionConstraints.Add(new HttpMethodActionConstraint(new[] { verb }));
                    }
                }
            }
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>动态 API 注册</summary>
    public static class DynamicApiControllerMvcBuilderExtensions
    {
        /// <summary>注册动态 API 控制器</summary>
        public static IMvcBuilder AddDynamicApiControllers(this IMvcBuilder builder)
        {
            builder.ConfigureApplicationPartManager(manager => manager.FeatureProviders.Add(new DynamicApiControllerFeatureProvider()));
            return builder.AddMvcOptions(options => options.Conventions.Add(new DynamicApiControllerConvention()));
        }
    }
}
