// Stand-in for the EPPlus 5 members the code calls that EPPlus 4.5.3.3 lacks (EPPlus 5+ is not served):
// the licence context (EPPlus 4 needs none; kept only so the call compiles) and SaveAsAsync.
using System.IO;
using System.Threading.Tasks;

namespace OfficeOpenXml;

public enum LicenseContext
{
    NonCommercial,
    Commercial
}

public static class ExcelPackageExtensions
{
    private static LicenseContext? _licenseContext;

    extension(ExcelPackage)
    {
        /// <summary>EPPlus 5's static licence setting; stored, not otherwise used by EPPlus 4.</summary>
        public static LicenseContext? LicenseContext
        {
            get => _licenseContext;
            set => _licenseContext = value;
        }
    }

    public static Task SaveAsAsync(this ExcelPackage package, FileInfo file)
    {
        package.SaveAs(file);
        return Task.CompletedTask;
    }
}
