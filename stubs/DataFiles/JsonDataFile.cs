// Stand-in helper for the maker's read-side modules: reads stubs/data/<name>.json (copied to <output>/data/)
// again on each call, so edits show at once.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace StubData;

internal static class JsonDataFile
{
    /// <summary>Full path of data/&lt;name&gt;.json next to the running application.</summary>
    public static string PathOf(string name)
    {
        return Path.Combine(AppContext.BaseDirectory, "data", name + ".json");
    }

    /// <summary>Reads a JSON array of items; property names match case-insensitively.</summary>
    public static List<T> ReadList<T>(string name)
    {
        var path = PathOf(name);
        if (!File.Exists(path))
        {
            throw new FileNotFoundException($"Data file '{path}' is missing (stubs/data/{name}.json is copied to the output folder).", path);
        }

        try
        {
            return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) ?? new List<T>();
        }
        catch (JsonException ex)
        {
            throw new InvalidDataException($"Data file '{path}' is not a valid JSON array: {ex.Message}", ex);
        }
    }

    public static long VersionOf(string name)
    {
        var path = PathOf(name);
        return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks : 0;
    }
}
