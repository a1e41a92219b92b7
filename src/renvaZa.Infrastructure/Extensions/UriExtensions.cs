/*
 * Builds new URIs by resolving a relative path against a base URI, with one variant that forces a
 * trailing slash.
 */
using System;

namespace renvaZa.Infrastructure
{
    public static class UriExtensions
    {
        public static Uri Combine(this Uri uri, string path)
        {
            // The trailing slash makes the result act as a directory, so a later Combine appends
            // beneath it instead of replacing the last segment: a base ending "api/" combined with
            // "users" gives ".../api/users/".
            if (!path.EndsWith("/"))
            {
                path += "/";
            }

            return new Uri(uri, path);
        }

        /// <summary>
        /// Resolves path as given; if the base does not end in "/", its last segment is replaced.
        /// </summary>
        public static Uri Close(this Uri uri, string path) => new Uri(uri, path);
    }
}
