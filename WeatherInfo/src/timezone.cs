/*
 * Entity class for the timezone type of GeonamesModel. It holds a key id, a required name, two
 * required double values (gmt_offset and dst_offset), and a cities collection. Setters report a
 * change around each field write so the owning context's change tracker sees it. Createtimezone
 * sets all four scalar properties at once.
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
    [EdmEntityTypeAttribute(NamespaceName="GeonamesModel", Name="timezone")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class timezone : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new timezone object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="name">Initial value of the name property.</param>
        /// <param name="gmt_offset">Initial value of the gmt_offset property.</param>
        /// <param name="dst_offset">Initial value of the dst_offset property.</param>
        public static timezone Createtimezone(global::System.Int32 id, global::System.String name, global::System.Double gmt_offset, global::System.Double dst_offset)
        {
            // All four scalar properties are required, so this factory leaves none of them unset.
            // A null name throws from the name setter before the object is returned.
            timezone timezone = new timezone();
            timezone.id = id;
            timezone.name = name;
            timezone.gmt_offset = gmt_offset;
            timezone.dst_offset = dst_offset;
            return timezone;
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
                // Reassigning the same id is skipped, so no change events are raised for it.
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
                // The false argument makes a null name throw a ConstraintException. Unlike the id
                // setter, any non-null value is reported as a change, even an identical one.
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
        public global::System.Double gmt_offset
        {
            get
            {
                return _gmt_offset;
            }
            set
            {
                ReportPropertyChanging("gmt_offset");
                // A double has no null to reject, so SetValidValue returns the value unchanged;
                // for example, 5.5 is stored as 5.5.
                _gmt_offset = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("gmt_offset");
            }
        }
        private global::System.Double _gmt_offset;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double dst_offset
        {
            get
            {
                return _dst_offset;
            }
            set
            {
                ReportPropertyChanging("dst_offset");
                // This follows the same pattern as gmt_offset. Nothing here checks the two values
                // against each other.
                _dst_offset = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("dst_offset");
            }
        }
        /// <summary>
        /// Because the field is a plain double rather than a Nullable type, a timezone created
        /// without the factory starts at 0 here.
        /// </summary>
        private global::System.Double _dst_offset;
    
        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("GeonamesModel", "FK__cities__000000000000008F", "city")]
        public EntityCollection<city> cities
        {
            get
            {
                // The relationship name differs from the one on country's cities collection. These
                // are only the cities linked through the timezone association.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<city>("GeonamesModel.FK__cities__000000000000008F", "city");
            }
            set
            {
                // A null value is ignored. Any other collection is passed to the relationship
                // manager to initialize this end of the association.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<city>("GeonamesModel.FK__cities__000000000000008F", "city", value);
                }
            }
        }
        
        #endregion

    }

    #endregion

    
}
