using System;

namespace Shared
{
    public static class StringExtensions
    {
        // the string cut to at most n characters
        public static string Truncate(this string s, int n)
        {
            return s == null || s.Length <= n ? s : s.Substring(0, n);
        }
    }
}
