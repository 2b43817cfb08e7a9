// Stand-in for the ABP framework's JSON localization (Volo.Abp.Localization is not served).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.Localization;

public class AbpLocalizationOptions
{
    public LocalizationResourceDictionary Resources { get; } = new();
}

public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
{
    public LocalizationResource Add<TResource>(string defaultCultureName = null)
    {
        var resource = new LocalizationResource(typeof(TResource), defaultCultureName);
        this[typeof(TResource)] = resource;
        return resource;
    }
}

public class LocalizationResource
{
    public Type ResourceType { get; }

    public string DefaultCultureName { get; set; }

    public List<string> VirtualJsonPaths { get; } = new();

    public LocalizationResource(Type resourceType, string defaultCultureName = null)
    {
        ResourceType = resourceType;
        DefaultCultureName = defaultCultureName;
    }

    public LocalizationResource AddVirtualJson(string virtualPath)
    {
        VirtualJsonPaths.Add(virtualPath);
        return this;
    }
}

public class AbpStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly AbpLocalizationOptions _options;
    private readonly AbpVirtualFileSystemOptions _fileSystemOptions;
    private readonly ConcurrentDictionary<Type, JsonStringLocalizer> _localizers = new();

    public AbpStringLocalizerFactory(IOptions<AbpLocalizationOptions> options, IOptions<AbpVirtualFileSystemOptions> fileSystemOptions)
    {
        _options = options.Value;
        _fileSystemOptions = fileSystemOptions.Value;
    }

    public IStringLocalizer Create(Type resourceSource) => _localizers.GetOrAdd(resourceSource, Load);

    public IStringLocalizer Create(string baseName, string location)
    {
        var type = _options.Resources.Keys.FirstOrDefault(t => t.FullName == baseName || t.Name == baseName)
                   ?? Type.GetType($"{baseName}, {location}", false);
        return type == null ? new JsonStringLocalizer(new Dictionary<string, Dictionary<string, string>>(), null) : Create(type);
    }

    private JsonStringLocalizer Load(Type resourceType)
    {
        _options.Resources.TryGetValue(resourceType, out var resource);
        var paths = resource?.VirtualJsonPaths.ToList() ?? new List<string>();
        if (paths.Count == 0)
        {
            // With no virtual JSON path registered, this stub guesses one from the resource type's
            // name; ABP adds no such path of its own.
            paths.Add("/Localization/" + Regex.Replace(resourceType.Name, "Resource$", string.Empty));
        }

        var assemblies = _fileSystemOptions.FileSets.Append(resourceType.Assembly).Distinct().ToList();
        var cultures = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        foreach (var path in paths)
        {
            var dotted = string.Join(".", path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(s => Regex.Replace(s, @"[^\w]", "_")));
            var pattern = new Regex(@"(^|\.)" + Regex.Escape(dotted) + @"\.([^.]+)\.json$", RegexOptions.IgnoreCase);
            foreach (var assembly in assemblies)
            {
                foreach (var name in assembly.GetManifestResourceNames())
                {
                    var match = pattern.Match(name);
                    if (match.Success)
                    {
                        ReadFile(assembly, name, match.Groups[2].Value, cultures);
                    }
                }
            }
        }
        return new JsonStringLocalizer(cultures, resource?.DefaultCultureName ?? cultures.Keys.FirstOrDefault());
    }

    private static void ReadFile(Assembly assembly, string resourceName, string fileCulture, Dictionary<string, Dictionary<string, string>> cultures)
    {
        using var stream = assembly.GetManifestResourceStream(resourceName)!;
        using var document = JsonDocument.Parse(stream, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        var root = document.RootElement;
        // A file without a "culture" property takes the culture from its resource name here, where
        // ABP throws because the culture is empty.
        var culture = root.TryGetProperty("culture", out var c) ? c.GetString() : fileCulture;
        if (!cultures.TryGetValue(culture!, out var texts))
        {
            cultures[culture!] = texts = new Dictionary<string, string>();
        }
        if (root.TryGetProperty("texts", out var items))
        {
            foreach (var item in items.EnumerateObject())
            {
                texts[item.Name] = item.Value.GetString();
            }
        }
    }
}

public class JsonStringLocalizer : IStringLocalizer
{
    private readonly Dictionary<string, Dictionary<string, string>> _cultures;
    private readonly string _defaultCulture;

    public JsonStringLocalizer(Dictionary<string, Dictionary<string, string>> cultures, string defaultCulture)
    {
        _cultures = cultures;
        _defaultCulture = defaultCulture;
    }

    public LocalizedString this[string name]
    {
        get
        {
            var text = Find(name);
            return new LocalizedString(name, text ?? name, text == null);
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            var text = Find(name);
            return new LocalizedString(name, string.Format(CultureInfo.CurrentCulture, text ?? name, arguments), text == null);
        }
    }

    /// <summary>
    /// includeParentCultures is ignored: parent cultures and the default culture are always
    /// included, unlike ABP, which honours the flag.
    /// </summary>
    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
        CandidateCultures().SelectMany(c => _cultures.TryGetValue(c, out var texts) ? texts.Keys : Enumerable.Empty<string>())
            .Distinct().Select(key => this[key]).ToList();

    private string Find(string name)
    {
        foreach (var culture in CandidateCultures())
        {
            if (_cultures.TryGetValue(culture, out var texts) && texts.TryGetValue(name, out var text))
            {
                return text;
            }
        }
        return null;
    }

    private IEnumerable<string> CandidateCultures()
    {
        for (var culture = CultureInfo.CurrentUICulture; !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
        {
            yield return culture.Name;
        }
        if (_defaultCulture != null)
        {
            yield return _defaultCulture;
        }
    }
}

public class AbpLocalizationModule : AbpStandInModule
{
}
