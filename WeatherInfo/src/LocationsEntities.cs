/*
 * Entity Framework context over a SQLite table of cities and countries, connected through the
 * configuration entry named LocationsEntities.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace WeatherInfo
{
    public class LocationsEntities : DbContext
    {
        static LocationsEntities()
        {
            // A static constructor runs once, before the first use of the type, so the collation
            // is registered before any query.
            SQLiteFunction.RegisterFunction(typeof(SQLiteCaseInsensitiveCollation));
        }

        public LocationsEntities()
            : base("name=LocationsEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building a model from the classes, so the
            // mapping must come from the connection string.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<City> Cities { get; set; }
        public virtual DbSet<Country> Countries { get; set; }
    }
}
