/*
 * Registers the personalization service's cache components, its database context and three
 * business services on a service collection. When a default setting with a connection string
 * exists, the context's connection string is chosen each time the context is built, from the
 * current HTTP request's application id, with the default as fallback. Otherwise a pooled context
 * uses one fixed settings section. In both paths the DbType string selects PostgreSQL or SQL
 * Server.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Cache.Integrations;
using GALREVAN.PersonalizationService.Business.Configs;
using GALREVAN.PersonalizationService.Business.MyFavorite;
using GALREVAN.PersonalizationService.Business.MyFilter;
using GALREVAN.PersonalizationService.Business.TodoTask;
using GALREVAN.PersonalizationService.DB;
using GALREVAN.Framework.Configuration;
using Npgsql.EntityFrameworkCore.PostgreSQL.Infrastructure;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.PersonalizationService.Business
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Returns the same collection so calls can be chained; the configuration object is
        /// captured by the callback below and read again each time a context is built in the
        /// per-request mode.
        /// </summary>
        public static IServiceCollection RegisterPersonalizationServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.RegisterCacheComponents(configuration);

            var defaultDbSettings = configuration.GetDefaultSetting<PersonalizationDbSettings>();
            if (defaultDbSettings != null && !string.IsNullOrWhiteSpace(defaultDbSettings.ConnectionString))
            {
                // Not pooled: a pooled context builds its options once, so the first request's
                // application would fix the connection string for every later request.
                services.AddDbContext<PersonalizationServiceDbContext>(
                    (serviceProvider, optionsBuilder) =>
                    {
                        // The default connection string stays in effect when there is no accessor,
                        // no current request or no application id, as happens outside an HTTP
                        // request.
                        string connectionString = defaultDbSettings.ConnectionString;
                        // GetService yields null when IHttpContextAccessor is not registered,
                        // which the check below covers.
                        var httpContextAccessor = serviceProvider.GetService<IHttpContextAccessor>();
                        if (httpContextAccessor != null)
                        {
                            var request = httpContextAccessor.HttpContext?.Request;
                            if (request != null)
                            {
                                var appid = request.GetApplicationId();
                                if (appid != null)
                                {
                                    // Settings keyed by the application id's string form come
                                    // first; an entry without a connection string falls back to
                                    // the shared DbSettings section, and if that section is
                                    // missing too, the default connection string is kept.
                                    var dbSetting = configuration.GetSetting<PersonalizationDbSettings>(appid.ToString());
                                    if (dbSetting == null || string.IsNullOrWhiteSpace(dbSetting.ConnectionString))
                                    {
                                        dbSetting = configuration.GetSection("DbSettings").Get<PersonalizationDbSettings>();
                                    }

                                    if (dbSetting != null)
                                    {
                                        connectionString = dbSetting.ConnectionString;
                                    }
                                }
                            }
                        }

                        // The provider follows the default settings' DbType, not the
                        // per-application setting, so every application gets the same provider;
                        // any value other than the two Postgres spellings selects SQL Server.
                        if (defaultDbSettings.DbType == "PostgresDatabase" ||defaultDbSettings.DbType == "Postgres")
                        {
                            optionsBuilder.UseNpgsql(connectionString, b => b.MigrationsAssembly("GALREVAN.PersonalizationService.Db.Postgres"));
                        }
                        else
                        {
                            optionsBuilder.UseSqlServer(connectionString, b => b.MigrationsAssembly("GALREVAN.PersonalizationService.Db.SqlServer"));
                        }
                    }
                );
            }
            else
            {
                // This section is read once at registration and captured by the pool callback, so
                // the connection string cannot vary per request.
                var fixedDbSettings = configuration.GetSection("PersonalizationDbSettings").Get<PersonalizationDbSettings>();
                if (fixedDbSettings == null || string.IsNullOrWhiteSpace(fixedDbSettings.ConnectionString))
                {
                    fixedDbSettings = configuration.GetSection("DbSettings").Get<PersonalizationDbSettings>();
                }

                services.AddDbContextPool<PersonalizationServiceDbContext>(
                    (serviceProvider, optionsBuilder) =>
                    {
                        if (fixedDbSettings.DbType == "PostgresDatabase" ||fixedDbSettings.DbType == "Postgres")
                        {
                            // This path names a different migrations assembly from the per-request
                            // path for Postgres.
                            optionsBuilder.UseNpgsql(fixedDbSettings.ConnectionString, b => b.MigrationsAssembly("PostgresMigrationTools"));
                        }
                        else
                        {
                            // No migrations assembly is set here, so EF Core looks for migrations
                            // in the context's own assembly.
                            optionsBuilder.UseSqlServer(fixedDbSettings.ConnectionString);
                        }
                    }
                );
            }
           
            // These are transient, so each resolution gets a new instance, while the database
            // context is scoped, and comes from the pool only where the settings are fixed.
            services.AddTransient<IMyFavoriteService, MyFavoriteService>();
            services.AddTransient<ITodoTaskService, TodoTaskService>();
            services.AddTransient<IMyFilterService, MyFilterService>();
            return services;
        }
    }
}
