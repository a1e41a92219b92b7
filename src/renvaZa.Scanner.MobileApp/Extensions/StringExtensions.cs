using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace renvaZa.Scanner.MobileApp.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Sort key: no accents, case-insensitive, numbers in natural order ("Section 2" before "Section 10")
    /// </summary>
    public static string SanitizeStringForSort(this string value)
    {
        var withoutAccents = new string(value.Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            .ToArray());

        // Digit runs are padded to 10 digits, e.g. "Section 2" becomes "section 0000000002" and
        // "Section 10" becomes "section 0000000010". Longer runs stay as they are. A null value
        // throws.
        return Regex.Replace(withoutAccents.Trim().ToLowerInvariant(), @"\d+", m => m.Value.PadLeft(10, '0'));
    }

    /// <summary>
    /// Keeps letters, digits, '_', '-' and '.' of a scanned code (drops control characters a scanner may send)
    /// </summary>
    public static string RemoveSpecialCharacters(this string value) => Regex.Replace(value, @"[^\w.-]", string.Empty);
}
