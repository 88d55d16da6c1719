using Nop.Core.Configuration;
using System;

namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    public static class UrlExtentions
    {
        /// <summary>
        /// Check if the string is URL.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool IsUrl(this string url)
        {
            // Null, empty or whitespace-only input is never a URL.
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }
                
            url = url.ToLower();
            if (url.StartsWith("https://") || url.StartsWith("http://"))
            {
                return true;
            }

            return false;
        }
    }
}
