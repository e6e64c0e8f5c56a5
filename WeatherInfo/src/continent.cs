/*
 * Entity class for the continent type of GeonamesModel, with a key id, required name and code
 * strings, and a countries collection. Every setter wraps its field write in
 * ReportPropertyChanging and ReportPropertyChanged, so the owning context's change tracker records
 * the old value and marks the property modified. Createcontinent fills all three scalar properties
 * in one call. The countries collection is reached through the relationship manager rather than a
 * field.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WeatherInfo
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="GeonamesModel", Name="continent")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class continent : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new continent object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="name">Initial value of the name property.</param>
        /// <param name="code">Initial value of the code property.</param>
        public static continent Createcontinent(global::System.Int32 id, global::System.String name, global::System.String code)
        {
            // The assignments go through the property setters, so their null checks on name and
            // code apply here too.
            continent continent = new continent();
            continent.id = id;
            continent.name = name;
            continent.code = code;
            return continent;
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
                // Because of this equality guard, assigning the current key again raises no change
                // notifications.
                if (_id != value)
                {
                    // The change must be reported before the field is written, so the tracker can
                    // capture the original value.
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
                // Passing false makes SetValidValue throw a ConstraintException when value is
                // null, matching IsNullable=false on the attribute. There is no equality check
                // here, so even an unchanged name is reported as a change.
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
        public global::System.String code
        {
            get
            {
                return _code;
            }
            set
            {
                ReportPropertyChanging("code");
                // The code property follows the same rule as name: a null value throws, and any
                // other value is reported and stored.
                _code = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("code");
            }
        }
        private global::System.String _code;
    
        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("GeonamesModel", "FK__countries__000000000000006F", "country")]
        public EntityCollection<country> countries
        {
            get
            {
                // country's continent reference uses the same relationship name, so both ends
                // describe one association.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<country>("GeonamesModel.FK__countries__000000000000006F", "country");
            }
            set
            {
                // A null assignment is ignored, which leaves the current collection in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<country>("GeonamesModel.FK__countries__000000000000006F", "country", value);
                }
            }
        }
        
        #endregion

    }

    #endregion

    
}
