using GALREVAN.PersonalizationService.Business;
using GALREVAN.PersonalizationService.DB;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.PersonalizationService.Tests;

/// <summary>
/// Wires the services as a host does, against the PostgreSQL server that scripts/with-postgres.sh starts.
/// </summary>
internal static class TestHost
{
    public static string ConnectionString { get; } =
        Environment.GetEnvironmentVariable("PersonalizationDbSettings__ConnectionString")
        ?? throw new InvalidOperationException("Run the tests through scripts/with-postgres.sh");

    /// <summary>
    /// The services on the default settings, with the schema created.
    /// </summary>
    public static ServiceProvider Postgres { get; } = CreateSchema(Build(
        ("PersonalizationDbSettings:ConnectionString", ConnectionString),
        ("PersonalizationDbSettings:DbType", "Postgres")));

    public static ServiceProvider Build(params (string Key, string? Value)[] settings)
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(settings.Select(s => KeyValuePair.Create(s.Key, s.Value)))
            .Build();
        var services = new ServiceCollection().AddLogging().AddHttpContextAccessor();
        services.RegisterPersonalizationServiceComponents(configuration);
        return services.BuildServiceProvider();
    }

    public static ServiceProvider CreateSchema(ServiceProvider provider)
    {
        using var scope = provider.CreateScope();
        scope.ServiceProvider.GetRequiredService<PersonalizationServiceDbContext>().Database.EnsureCreated();
        return provider;
    }

    /// <summary>
    /// A service resolved in a scope of its own, as one request would get it.
    /// </summary>
    public static T Service<T>(IServiceProvider? provider = null) where T : notnull
        => (provider ?? Postgres).CreateScope().ServiceProvider.GetRequiredService<T>();
}
