// Stand-in for the maker's utility library (Jalrinix.Utility, not available here): string helpers this module calls.
using System.Text;

namespace Jalrinix.Utility.String;

public static class StringExtensions
{
    /// <summary>
    /// Writes every UTF-16 unit as \uXXXX (lowercase hex), e.g. "String" gives
    /// "\u0053\u0074\u0072\u0069\u006e\u0067"; null gives null.
    /// </summary>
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
