// Stand-in for the maker's framework (GALREVAN.Framework.Configuration), which can't be had here.
using Microsoft.Extensions.Configuration;

namespace GALREVAN.Framework.Configuration
{
    public static class SettingsExtensions
    {
        /// <summary>
        /// Binds the section named after T, or null where it is absent.
        /// </summary>
        public static T? GetDefaultSetting<T>(this IConfiguration configuration)
            => configuration.GetSection(typeof(T).Name).Get<T>();

        /// <summary>
        /// Binds the entry named by key inside the section named after T, or null where it is absent.
        /// </summary>
        public static T? GetSetting<T>(this IConfiguration configuration, string key)
            => configuration.GetSection(typeof(T).Name).GetSection(key).Get<T>();
    }
}
