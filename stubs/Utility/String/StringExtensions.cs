// Stand-in for the maker's utility library (Jalrinix.Utility, not available here): string helpers this module calls.
using System.Text;

namespace Jalrinix.Utility.String;

public static class StringExtensions
{
    public static string String2Unicode(this string source)
    {
        if (source == null)
        {
            return null;
        }

        var builder = new StringBuilder(source.Length * 6);
        foreach (var c in source)
        {
            builder.Append("\\u").Append(((int)c).ToString("x4"));
        }

        return builder.ToString();
    }
}
