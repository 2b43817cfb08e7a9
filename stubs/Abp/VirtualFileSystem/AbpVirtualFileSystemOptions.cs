// Stand-in for the ABP framework's virtual file system options (Volo.Abp.VirtualFileSystem is not served):
// only the embedded file sets are kept, for the localization stand-in to read its JSON files from.
using System.Collections.Generic;
using System.Reflection;

namespace Volo.Abp.VirtualFileSystem;

public class AbpVirtualFileSystemOptions
{
    public VirtualFileSetList FileSets { get; } = new();
}

public class VirtualFileSetList : List<Assembly>
{
    /// <summary>Adds the embedded resources of <typeparamref name="T"/>'s assembly.</summary>
    public void AddEmbedded<T>(string baseNamespace = null, string baseFolder = null)
    {
        if (!Contains(typeof(T).Assembly))
        {
            Add(typeof(T).Assembly);
        }
    }
}
