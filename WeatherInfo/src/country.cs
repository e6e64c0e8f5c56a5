/*
 * Entity class for the country type of GeonamesModel. It has a key id, required name, code_2 and
 * code strings, optional tld, capital, area and population, and a required continent_id. The class
 * sits between two associations: it owns a cities collection and points at one continent through
 * both the continent property and its continentReference wrapper. Every scalar setter reports the
 * change before and after writing its field. Createcountry sets only the required members, so the
 * optional ones stay null until assigned.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WeatherInfo
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="GeonamesModel", Name="country")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class country : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new country object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="name">Initial value of the name property.</param>
        /// <param name="code_2">Initial value of the code_2 property.</param>
        /// <param name="code">Initial value of the code property.</param>
        /// <param name="continent_id">Initial value of the continent_id property.</param>
        public static country Createcountry(global::System.Int32 id, global::System.String name, global::System.String code_2, global::System.String code, global::System.Int32 continent_id)
        {
            // Assigning through the setters means a null name, code_2 or code throws here rather
            // than later. continent_id only stores a number and does not attach a continent
            // object.
            country country = new country();
            country.id = id;
            country.name = name;
            country.code_2 = code_2;
            country.code = code;
            country.continent_id = continent_id;
            return country;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 id
        {
            get
            {
                return _id;
            }
            set
            {
                // Only the key setter skips equal values. The other setters report a change even
                // when the value is the same.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                }
            }
        }
        private global::System.Int32 _id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String name
        {
            get
            {
                return _name;
            }
            set
            {
                ReportPropertyChanging("name");
                // With false, SetValidValue throws a ConstraintException for null. For example,
                // Createcountry(1, null, ...) fails at this line.
                _name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("name");
            }
        }
        private global::System.String _name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String code_2
        {
            get
            {
                return _code_2;
            }
            set
            {
                ReportPropertyChanging("code_2");
                // code_2 and code are both required strings and are validated the same way as
                // name.
                _code_2 = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("code_2");
            }
        }
        private global::System.String _code_2;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String code
        {
            get
            {
                return _code;
            }
            set
            {
                ReportPropertyChanging("code");
                _code = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("code");
            }
        }
        private global::System.String _code;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String tld
        {
            get
            {
                return _tld;
            }
            set
            {
                ReportPropertyChanging("tld");
                // Passing true allows null, so tld may be left unset. Createcountry never touches
                // it, which leaves it null.
                _tld = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("tld");
            }
        }
        private global::System.String _tld;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String capital
        {
            get
            {
                return _capital;
            }
            set
            {
                ReportPropertyChanging("capital");
                // capital is optional like tld and is stored as given, null included.
                _capital = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("capital");
            }
        }
        private global::System.String _capital;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Double> area
        {
            get
            {
                return _area;
            }
            set
            {
                ReportPropertyChanging("area");
                // A Nullable<double> accepts null, so an unknown area is kept as null rather than
                // as zero.
                _area = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("area");
            }
        }
        private Nullable<global::System.Double> _area;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> population
        {
            get
            {
                return _population;
            }
            set
            {
                ReportPropertyChanging("population");
                // population is optional in the same way: a newly created country reports HasValue
                // false until a value is assigned.
                _population = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("population");
            }
        }
        private Nullable<global::System.Int32> _population;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 continent_id
        {
            get
            {
                return _continent_id;
            }
            set
            {
                // Unlike id, this setter has no equality guard. It only stores the number and does
                // not touch the continent reference below.
                ReportPropertyChanging("continent_id");
                _continent_id = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("continent_id");
            }
        }
        private global::System.Int32 _continent_id;
    
        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("GeonamesModel", "FK__cities__000000000000008B", "city")]
        public EntityCollection<city> cities
        {
            get
            {
                // This relationship name differs from the one on timezone's cities collection. A
                // city therefore takes part in two separate associations, one with a country and
                // one with a timezone.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<city>("GeonamesModel.FK__cities__000000000000008B", "city");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<city>("GeonamesModel.FK__cities__000000000000008B", "city", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("GeonamesModel", "FK__countries__000000000000006F", "continent")]
        public continent continent
        {
            get
            {
                // Returns the reference's Value. This is null when no continent is related, or,
                // without lazy loading, when the continent has not been loaded yet.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<continent>("GeonamesModel.FK__countries__000000000000006F", "continent").Value;
            }
            // Assigning an entity relates this country to it. Assigning null removes the
            // relationship to the current continent.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<continent>("GeonamesModel.FK__countries__000000000000006F", "continent").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<continent> continentReference
        {
            // BrowsableAttribute(false) hides this from designers and property grids. It exposes
            // the EntityReference itself, for example to call Load() explicitly or to read the
            // EntityKey without fetching the continent.
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<continent>("GeonamesModel.FK__countries__000000000000006F", "continent");
            }
            set
            {
                // A null value is ignored, so the existing reference object stays in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<continent>("GeonamesModel.FK__countries__000000000000006F", "continent", value);
                }
            }
        }

        #endregion

    }

    #endregion

    
}
