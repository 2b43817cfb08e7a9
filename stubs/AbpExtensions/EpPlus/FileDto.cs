// Stand-in for the maker's AbpExtensions library (Jalrinix.AbpExtensions, not available here): a generated file to hand out.
namespace Jalrinix.AbpExtensions.EpPlus;

/// <summary>文件</summary>
public class FileDto
{
    /// <summary>Where the file is on this machine.</summary>
    public string FilePath { get; set; }

    public string FileName { get; set; }

    /// <summary>MIME type.</summary>
    public string FileType { get; set; }
}
