// Stand-in for the maker's FileManagement module (Jalrizo.FileManagement, not available here): "uploading"
// copies the file into FileManagement:Folder (default <app>/files) under a new token, returned.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace Jalrizo.FileManagement.Files;

/// <summary>文件上传助手</summary>
public class RemoteFileHelper : ITransientDependency
{
    public const string FolderConfigurationKey = "FileManagement:Folder";

    private readonly IConfiguration _configuration;

    public RemoteFileHelper(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    /// <summary>The folder files are stored in.</summary>
    public string Folder
    {
        get
        {
            var folder = _configuration?[FolderConfigurationKey];
            return string.IsNullOrWhiteSpace(folder) ? Path.Combine(AppContext.BaseDirectory, "files") : folder;
        }
    }

    public async Task<string> UploadAsync(string filePath, string fileName)
    {
        Check.NotNullOrWhiteSpace(filePath, nameof(filePath));
        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException($"File to upload not found: {filePath}", filePath);
        }

        var name = Path.GetFileName(string.IsNullOrWhiteSpace(fileName) ? filePath : fileName);
        var token = Guid.NewGuid().ToString("N");
        var targetFolder = Path.Combine(Folder, token);
        Directory.CreateDirectory(targetFolder);

        await using (var source = File.OpenRead(filePath))
        await using (var target = File.Create(Path.Combine(targetFolder, name)))
        {
            await source.CopyToAsync(target).ConfigureAwait(false);
        }

        return token;
    }
}
