/*
 * String and float helpers: one removes every double quote, the other rounds to two decimals, so
 * 1.236 becomes 1.24.
 */
using UnityEngine;

namespace Project.Utility
{
    public static class MethodExtensions
    {
        public static string RemoveQuotes(this string Value)
        {
            return Value.Replace("\"", "");
        }

        public static float TwoDecimals(this float Value)
        {
            return (Mathf.Round(Value * 100) / 100.0f);
        }
    }
}
