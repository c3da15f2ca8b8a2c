/*
 * Adds a negated string.IsNullOrEmpty check callable on any string.
 */
namespace SolriVex.Common.ExtensionMethods;

public static class StringExtensions
{
    public static bool IsNotNullOrEmpty(this string value)
    {
        return !string.IsNullOrEmpty(value);
    }
}
