using System;
using GALREVAN.PersonalizationService.Entities;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.PersonalizationService.DB
{
    /// <summary>
    /// The database of the personalization services. Its model is the schema.
    /// </summary>
    public class PersonalizationServiceDbContext : DbContext
    {
        // The services stamp local times (DateTime.Now), which Npgsql writes only with its legacy
        // timestamp behaviour.
        static PersonalizationServiceDbContext() => AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

        public PersonalizationServiceDbContext(DbContextOptions<PersonalizationServiceDbContext> options) : base(options)
        { }

        public DbSet<MyFavoriteEntity> MyFavorites => Set<MyFavoriteEntity>();
        public DbSet<TodoTaskEntity> TodoTasks => Set<TodoTaskEntity>();
        public DbSet<MyFilterEntity> MyFilters => Set<MyFilterEntity>();
    }
}
