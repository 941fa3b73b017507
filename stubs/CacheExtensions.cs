// Stand-in for the maker's framework (GALREVAN.Framework.Cache.Integrations), which can't be had here.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.Framework.Cache.Integrations
{
    public static class CacheExtensions
    {
        /// <summary>
        /// Registers an in-memory cache.
        /// </summary>
        public static IServiceCollection RegisterCacheComponents(this IServiceCollection services, IConfiguration configuration)
            => services.AddMemoryCache();
    }
}
