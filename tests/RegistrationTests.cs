/*
 * Checks how registering the personalization components picks the database provider and connection
 * string from configuration. Each test builds its own provider through TestHost.Build from
 * in-memory settings and inspects the resolved PersonalizationServiceDbContext. The
 * PersonalizationDbSettings section is read first, DbSettings is the fallback, and a
 * per-application key is matched against the X-Application-Id request header.
 */
using GALREVAN.PersonalizationService.Business.MyFavorite;
using GALREVAN.PersonalizationService.DB;
using GALREVAN.PersonalizationService.Entities;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

namespace GALREVAN.PersonalizationService.Tests;

public class RegistrationTests
{
    /// <summary>
    /// Keeps the server and credentials of the script's connection string and swaps only the
    /// database name, so each test can target a database of its own.
    /// </summary>
    private static string WithDatabase(string database)
        => new NpgsqlConnectionStringBuilder(TestHost.ConnectionString) { Database = database }.ConnectionString;

    /// <summary>
    /// Each call resolves in a fresh scope, so the context reads the HttpContext present at that
    /// moment.
    /// </summary>
    private static DbContext Context(IServiceProvider provider) => TestHost.Service<PersonalizationServiceDbContext>(provider);

    [Theory]
    [InlineData("PostgresDatabase", "Npgsql.EntityFrameworkCore.PostgreSQL")]
    [InlineData("SqlServer", "Microsoft.EntityFrameworkCore.SqlServer")]
    public void DbTypeChoosesTheProvider(string dbType, string provider)
    {
        using var services = TestHost.Build(
            ("PersonalizationDbSettings:ConnectionString", TestHost.ConnectionString),
            ("PersonalizationDbSettings:DbType", dbType));
        // ProviderName comes from the options alone, so no server is contacted here.
        Assert.Equal(provider, Context(services).Database.ProviderName);
    }

    [Fact]
    public async Task WithoutAConnectionStringTheDbSettingsSectionIsUsed()
    {
        var connectionString = WithDatabase("personalization_fallback");
        // This SQL Server string is never opened; IsSqlServer only checks the configured provider.
        using var sqlServer = TestHost.Build(("DbSettings:ConnectionString", "Server=db;Database=p"), ("DbSettings:DbType", "SqlServer"));
        Assert.True(Context(sqlServer).Database.IsSqlServer());

        // PersonalizationDbSettings has a DbType but no connection string, so DbSettings supplies
        // both the string and its DbType "Postgres"; EnsureCreated then creates the fallback
        // database.
        using var services = TestHost.CreateSchema(TestHost.Build(
            ("PersonalizationDbSettings:DbType", "SqlServer"),
            ("DbSettings:ConnectionString", connectionString),
            ("DbSettings:DbType", "Postgres")));
        Assert.Equal(connectionString, Context(services).Database.GetConnectionString());
        var applicationId = Guid.NewGuid();
        // The save-and-find round trip proves the fallback database is usable, not just
        // configured.
        var saved = await TestHost.Service<IMyFavoriteService>(services).SaveAsync(applicationId, new MyFavoriteEntity { Name = "fallback" }, Guid.NewGuid());
        Assert.Equal("fallback", (await TestHost.Service<IMyFavoriteService>(services).FindAsync(applicationId, saved.Id)).Name);
    }

    [Fact]
    public async Task EachRequestConnectsToItsApplicationsDatabase()
    {
        var firstApplication = Guid.NewGuid();
        var firstDatabase = WithDatabase("personalization_app1");
        var sharedDatabase = WithDatabase("personalization_shared");
        using var services = TestHost.Build(
            ("PersonalizationDbSettings:ConnectionString", TestHost.ConnectionString),
            ("PersonalizationDbSettings:DbType", "Postgres"),
            ($"PersonalizationDbSettings:{firstApplication}:ConnectionString", firstDatabase),
            ("DbSettings:ConnectionString", sharedDatabase));
        // The accessor lets the helper below fake a request carrying a header.
        var accessor = services.GetRequiredService<IHttpContextAccessor>();
        string? ConnectionFor(string? applicationId)
        {
            // A new HttpContext on each call keeps a previous header from carrying over.
            accessor.HttpContext = new DefaultHttpContext();
            if (applicationId != null) accessor.HttpContext.Request.Headers["X-Application-Id"] = applicationId;
            return Context(services).Database.GetConnectionString();
        }

        // A known application gets its own string, an unknown one falls back to DbSettings, and a
        // missing header falls back to the PersonalizationDbSettings string.
        Assert.Equal(firstDatabase, ConnectionFor(firstApplication.ToString()));
        Assert.Equal(sharedDatabase, ConnectionFor(Guid.NewGuid().ToString()));
        Assert.Equal(TestHost.ConnectionString, ConnectionFor(null));

        // A favourite saved in the first application's request lands in its own database only.
        ConnectionFor(firstApplication.ToString());
        // The schema is created while the header still names the first application, so it lands in
        // personalization_app1.
        TestHost.CreateSchema(services);
        var saved = await TestHost.Service<IMyFavoriteService>(services).SaveAsync(firstApplication, new MyFavoriteEntity { Name = "own" }, Guid.NewGuid());
        Assert.NotNull(await TestHost.Service<IMyFavoriteService>(services).FindAsync(firstApplication, saved.Id));
        // Without a provider argument this reads through TestHost.Postgres, whose settings have no
        // per-application entry, so it queries the default database.
        Assert.Null(await TestHost.Service<IMyFavoriteService>().FindAsync(firstApplication, saved.Id));
    }
}
