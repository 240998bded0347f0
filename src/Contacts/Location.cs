/*
 * Holds the data for one contact location and applies two rules to it. Each string setter cuts its
 * value to a fixed maximum length. The ID and the location type can only be changed while the
 * object is marked new. The new flag can only go from true to false, so a caller sets LocationID
 * and LocationType first and then clears IsNew, after which those two values stay fixed. A null
 * passed to any string setter throws, because the setter reads its Length.
 */
using System;
using System.Web;
using System.Xml.XPath;
using System.Security.Authentication;
using System.Security.Permissions;

namespace LiveNet.Contacts
{
    /// <summary>
    /// Class to hold the location for contacts
    /// </summary>
    internal class Location
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        internal Location()
        {

        }
        #region Member Variables
        // String represents the contact ID, Guid is recommended
        private string m_guid = "";
        // Flag that tells us if the object is new or loaded
        private bool m_isNew = true;            
        /// <summary>
        /// Unless the type is set while the object is still new, every location reports Personal.
        /// </summary>
        private LocationType m_type = LocationType.Personal;
        private string m_officename = "";
        private string m_department = "";
        private string m_companyname = ""; 
        private string m_streetline1 = "";
        private string m_streetline2 = ""; 
        private string m_primarycity = "";
        private string m_secondcity = "";
        private string m_state = ""; 
        private string m_postcode = "";
        private string m_country = ""; 
        /// <summary>
        /// Latitude and longitude start at zero and are stored exactly as given, with no range
        /// check.
        /// </summary>
        private decimal m_lattitude;
        private decimal m_longitude;
        /// <summary>
        /// Nothing in this class keeps only one location marked as default; that is left to the
        /// caller.
        /// </summary>
        private bool m_isdefault = false;
      
        #endregion
        #region Public Properties
        /// <summary>
        /// Accessor for the ID of the location
        /// </summary>
        public string LocationID
        {
            get
            {
                return m_guid;
            }
            // Once IsNew is false the assignment is ignored without an error, so a later change to
            // the ID has no effect.
            set
            {
                if (IsNew)
                    m_guid = value;
            }
        }

        public LocationType LocationType
        {
            get { return m_type; }
            // Follows the same rule as LocationID: once the object is no longer new, the value is
            // ignored.
            set
            {
                if (IsNew)
                    m_type = value;
            }
        }

        /// <summary>
        /// Accessor for the office name
        /// </summary>
        public string Office
        {
            get { return m_officename; }
            set 
            {
                // Only the first 40 characters are kept. A 45-character office name keeps
                // characters 0 to 39, and a name of exactly 40 characters is kept whole.
                if (value.Length > 40)
                    m_officename = value.Substring(0, 40);
                else
                    m_officename = value;
            }
        }

        public string Department
        {
            get { return m_department; }
            set 
            {
                if (value.Length > 40)
                    m_department = value.Substring(0, 40);
                else
                    m_department = value;
            }
        }

        public string Company
        {
            get { return m_companyname; }
            set 
            {
                if (value.Length > 40)
                    m_companyname = value.Substring(0, 40);
                else
                    m_companyname = value;
            }
        }

        public string StreetLine1
        {
            get { return m_streetline1; }
            set 
            {
                // Street lines allow 256 characters rather than 40; a 300-character line keeps its
                // first 256.
                if (value.Length > 256)
                    m_streetline1 = value.Substring(0, 256);
                else
                    m_streetline1 = value;
            }
        }

        public string StreetLine2
        {
            get { return m_streetline2; }
            set 
            {
                if (value.Length > 256)
                    m_streetline2 = value.Substring(0, 256);
                else
                    m_streetline2 = value;
            }
        }

        public string PrimaryCity
        {
            get { return m_primarycity; }
            set 
            {
                if (value.Length > 40)
                    m_primarycity = value.Substring(0, 40);
                else
                    m_primarycity = value;
            }
        }

        public string SecondaryCity
        {
            get { return m_secondcity; }
            set 
            {
                if (value.Length > 40)
                    m_secondcity = value.Substring(0, 40);
                else
                    m_secondcity = value;
            }
        }

        public string StateProvince
        {
            get { return m_state; }
            set 
            {
                if (value.Length > 40)
                    m_state = value.Substring(0, 40);
                else
                    m_state = value;
            }
        }

        public string PostalCode
        {
            get { return m_postcode; }
            set 
            {
                // Postal codes share the 40-character limit of the other short fields.
                if (value.Length > 40)
                    m_postcode = value.Substring(0, 40);
                else
                    m_postcode = value;
            }
        }

        public string Country
        {
            get { return m_country; }
            set 
            {
                if (value.Length > 40)
                    m_country = value.Substring(0, 40);
                else
                    m_country = value;
            }
        }

        public decimal Lattitude
        {
            get { return m_lattitude; }
            set { m_lattitude = value; }
        }

        public decimal Longitude
        {
            get { return m_longitude; }
            set { m_longitude = value; }
        }

        public bool IsDefault
        {
            get { return m_isdefault; }
            set { m_isdefault = value; }
        }
       
        /// <summary>
        /// Accessor for the new flag
        /// </summary>
        public bool IsNew
        {
            get { return m_isNew; }
            // Clearing the flag also locks LocationID and LocationType, because their setters
            // check IsNew. Setting false when it is already false changes nothing.
            set
            {
                // We need to disallow going from non-new to new
                if (m_isNew && !value)
                    m_isNew = value;
            }
        }
        #endregion
    }
}
