/*
 * Maps each concrete application-service class to its short name once. For every request it parses
 * the JSON body, picks the best-matching method, installs a principal built from the request
 * headers, resolves the service from the request's container, invokes it and returns the result as
 * camelCase JSON. Exceptions become JSON error bodies whose status depends on the exception type.
 * Score and Bind match argument names to parameter names in the same case-insensitive way, so the
 * arguments that chose an overload are the ones bound to it.
 */
using System.Reflection;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Security.Claims;

namespace Jalrinix.EquipmentManagement.Host;

/// <summary>
/// Serves every application service of an assembly as ABP's API would:
/// POST /api/{service}/{method} with a JSON object of the arguments by parameter name.
/// Sign-in stand-in: the X-User-Id header (and optional X-Tenant-Id) names the current user.
/// </summary>
public class ApiDispatcher
{
    /// <summary>
    /// Shared by result output and argument binding: names are camelCase, and a reference loop is
    /// skipped instead of making serialization throw.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSettings = new()
    {
        ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    };

    /// <summary>
    /// The key is the class name without its suffix, e.g. DeviceAppService is stored under "Device"
    /// and looked up ignoring case; two qualifying classes with the same name make ToDictionary
    /// throw during construction.
    /// </summary>
    private readonly Dictionary<string, Type> _services;

    public ApiDispatcher(Assembly assembly)
    {
        _services = assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && typeof(IApplicationService).IsAssignableFrom(t) && t.Name.EndsWith("AppService"))
            .ToDictionary(t => t.Name[..^"AppService".Length], StringComparer.OrdinalIgnoreCase);
    }

    public async Task<IResult> HandleAsync(HttpContext http, string service, string method)
    {
        // An empty or whitespace body counts as no arguments, so a parameterless method needs no
        // body.
        var body = await new StreamReader(http.Request.Body).ReadToEndAsync();
        JObject args;
        try
        {
            args = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
        }
        catch (JsonException ex)
        {
            // Malformed JSON is answered with 400 before any service lookup.
            return Error(400, ex.Message);
        }
        var argNames = args.Properties().Select(p => p.Name).ToList();

        if (!_services.TryGetValue(service, out var type))
        {
            return Error(404, $"No application service '{service}'.");
        }

        // As ABP's API: the methods of the service's application-service interfaces, but those marked [RemoteService(false)].
        var target = type.GetInterfaces()
            .Where(i => typeof(IApplicationService).IsAssignableFrom(i))
            .SelectMany(i => type.GetInterfaceMap(i).TargetMethods)
            .Where(m => m.GetCustomAttribute<RemoteServiceAttribute>()?.IsEnabled != false)
            .Where(m => string.Equals(m.Name, method, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(m.Name, method + "Async", StringComparison.OrdinalIgnoreCase))
            .Where(m => argNames.All(a => m.GetParameters().Any(p => string.Equals(p.Name, a, StringComparison.OrdinalIgnoreCase))))
            .OrderByDescending(m => Score(m, args))
            .FirstOrDefault();
        // Null when no method is named method or method + "Async", or when the body names an
        // argument that none of them declares; among the rest the highest Score wins, and ties
        // keep interface order.
        if (target == null)
        {
            return Error(404, $"No method '{method}' on '{service}' takes ({string.Join(", ", argNames)}).");
        }

        var userId = http.Request.Headers["X-User-Id"].FirstOrDefault();
        var tenantId = http.Request.Headers["X-Tenant-Id"].FirstOrDefault();
        // Attributes are read from the class's implementing method and from the class;
        // [AllowAnonymous] on the method overrides both, and only the presence of a user id is
        // checked.
        var needsUser = target.GetCustomAttribute<AllowAnonymousAttribute>() == null
                        && (target.GetCustomAttributes<AuthorizeAttribute>(true).Any() || type.GetCustomAttributes<AuthorizeAttribute>(true).Any());
        if (needsUser && string.IsNullOrEmpty(userId))
        {
            return Error(401, "The current user is not signed in.");
        }

        var claims = new List<Claim>();
        if (!string.IsNullOrEmpty(userId))
        {
            claims.Add(new Claim(AbpClaimTypes.UserId, userId));
        }
        if (!string.IsNullOrEmpty(tenantId))
        {
            claims.Add(new Claim(AbpClaimTypes.TenantId, tenantId));
        }
        // With no claims the identity has no authentication type and is unauthenticated; with
        // claims, the "X-User-Id" type makes it authenticated.
        var identity = claims.Count == 0 ? new ClaimsIdentity() : new ClaimsIdentity(claims, "X-User-Id");
        // Disposing restores the previous principal, and the using spans the awaited call, so the
        // service sees this user throughout.
        using var principal = http.RequestServices.GetRequiredService<ICurrentPrincipalAccessor>().Change(new ClaimsPrincipal(identity));

        try
        {
            var instance = http.RequestServices.GetRequiredService(type);
            var values = target.GetParameters().Select(p => Bind(p, args)).ToArray();
            // A synchronous throw arrives wrapped in TargetInvocationException, which the catch
            // unwraps; a faulted task's exception arrives bare at the await.
            var returned = target.Invoke(instance, values);
            object? result = returned;
            if (returned is Task task)
            {
                await task;
                // The declared return type decides the result: Task<T> yields its Result, while a
                // plain Task has no Result property, so null is serialized.
                result = target.ReturnType.GetProperty("Result")?.GetValue(task);
            }
            return Results.Content(JsonConvert.SerializeObject(result, JsonSettings), "application/json");
        }
        catch (Exception ex)
        {
            var inner = ex is TargetInvocationException { InnerException: not null } ? ex.InnerException : ex;
            http.RequestServices.GetRequiredService<ILogger<ApiDispatcher>>().LogWarning(inner, "{Service}/{Method} failed", service, method);
            // Arms are tried in order and also match subclasses; binding errors such as a
            // JsonException from a mistyped argument give 400, and anything unlisted gives 500.
            return inner switch
            {
                AbpAuthorizationException => Error(401, inner.Message),
                EntityNotFoundException => Error(404, inner.Message),
                UserFriendlyException => Error(400, inner.Message),
                JsonException or FormatException => Error(400, inner.Message),
                _ => Error(500, inner.Message)
            };
        }
    }

    /// <summary>
    /// Chooses among overloads: the one whose parameters, and their members, the arguments name most.
    /// </summary>
    private static int Score(MethodInfo method, JObject args)
    {
        // Example: the body {"input":{"name":"a","foo":1}} against a parameter input whose type
        // has a Name property scores 1 for the parameter plus 1 for name; foo adds nothing, and
        // neither do non-object values.
        return method.GetParameters().Sum(p =>
        {
            var arg = args.Properties().FirstOrDefault(a => string.Equals(a.Name, p.Name, StringComparison.OrdinalIgnoreCase));
            if (arg == null)
            {
                return 0;
            }
            var members = arg.Value is JObject obj ? obj.Properties().Count(a => p.ParameterType.GetProperty(a.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null) : 0;
            return 1 + members;
        });
    }

    private static object? Bind(ParameterInfo parameter, JObject args)
    {
        // A value the body omits falls back to the parameter's declared default, then to the
        // type's zero value, e.g. Guid.Empty for Guid, or null for int? and reference types.
        var arg = args.Properties().FirstOrDefault(a => string.Equals(a.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
        if (arg != null)
        {
            return arg.Value.ToObject(parameter.ParameterType, JsonSerializer.Create(JsonSettings));
        }
        if (parameter.HasDefaultValue)
        {
            return parameter.DefaultValue;
        }
        return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
    }

    private static IResult Error(int status, string message)
    {
        return Results.Json(new { error = new { message } }, statusCode: status);
    }
}
