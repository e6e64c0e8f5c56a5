/*
 * Entity Framework object context that exposes four entity sets: cities, continents, countries and
 * timezones. Each constructor picks a connection source and turns on lazy loading, so navigation
 * properties on attached entities can fetch related rows when first read. The set properties
 * create their ObjectSet once and cache it in a backing field. The AddTo methods queue a new
 * entity for insertion when SaveChanges is next called.
 */
using System.Data.Objects;
using System.Data.EntityClient;

namespace WeatherInfo
{
    public class GeonamesEntities : ObjectContext
    {
        #region Constructors
    
        public GeonamesEntities()
            : base("name=GeonamesEntities", "GeonamesEntities")
        {

            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Unlike the parameterless constructor, this one takes the connection string text directly
        /// instead of a configuration entry name.
        /// </summary>
        public GeonamesEntities(string connectionString)
            : base(connectionString, "GeonamesEntities")
        {

            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        public GeonamesEntities(EntityConnection connection)
            : base(connection, "GeonamesEntities")
        {

            this.ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion

        #region ObjectSet Properties
    
        public ObjectSet<city> cities
        {
            // The set is built on the first read and the same instance is returned afterwards. The
            // string passed in must match an entity set name in the model.
            get { return _cities  ?? (_cities = CreateObjectSet<city>("cities")); }
        }
        private ObjectSet<city> _cities;
    
        public ObjectSet<continent> continents
        {
            get { return _continents  ?? (_continents = CreateObjectSet<continent>("continents")); }
        }
        private ObjectSet<continent> _continents;
    
        public ObjectSet<country> countries
        {
            get { return _countries  ?? (_countries = CreateObjectSet<country>("countries")); }
        }
        private ObjectSet<country> _countries;
    
        public ObjectSet<timezone> timezones
        {
            get { return _timezones  ?? (_timezones = CreateObjectSet<timezone>("timezones")); }
        }
        private ObjectSet<timezone> _timezones;

        #endregion

        #region AddTo Methods
    
        public void AddTocities(city city)
        {
            // AddObject puts the entity into the Added state under the named set. Nothing is
            // written to the database until SaveChanges runs.
            base.AddObject("cities", city);
        }
    
        public void AddTocontinents(continent continent)
        {
            base.AddObject("continents", continent);
        }
    
        public void AddTocountries(country country)
        {
            base.AddObject("countries", country);
        }
    
        public void AddTotimezones(timezone timezone)
        {
            base.AddObject("timezones", timezone);
        }

        #endregion

    }
}
