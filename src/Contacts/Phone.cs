/*
 * Holds one phone entry. PhoneID, PhoneType and IsIMEnabled accept writes only while IsNew is
 * true, and IsNew can only change from true to false. Those three values therefore freeze once
 * IsNew is cleared, so set them first.
 */
namespace LiveNet.Contacts
{
    class Phone
    {
        private bool m_isimenabled = false;
        private bool m_isdefault = false;
        private bool m_isNew = true;
        private string m_guid = "";
        private string m_number = "";
        /// <summary>
        /// Mobile stays unless it is changed before IsNew is cleared.
        /// </summary>
        private PhoneType m_phonetype = PhoneType.Mobile; // default;
        
        internal Phone()
        {
        }

        public string PhoneID
        {
            set
            {
                // Writes made after IsNew is false are silently ignored.
                if (IsNew)
                    m_guid = value;
            }
            get
            {
                return m_guid;
            }
        }

        public PhoneType PhoneType
        {
            set
            {
                if (IsNew)
                    m_phonetype = value;
            }
            get
            {
                return m_phonetype;
            }
        }

        public string PhoneNumber
        {
            set
            {
                // Keeps at most 50 characters; for example, a 60-character number keeps its first
                // 50. A null value throws NullReferenceException.
                if (value.Length > 50)
                    m_number = value.Substring(0,50); // truncate 
                else
                    m_number = value;
            }
            get
            {
                return m_number;
            }
        }

        public bool IsIMEnabled
        {
            set
            {
                if (IsNew)
                    m_isimenabled = value;
            }
            get
            {
                return m_isimenabled;
            }
        }

        public bool IsDefault
        {
            set
            {
                // Unlike the identity fields, this can be changed at any time.
                m_isdefault = value;
            }
            get
            {
                return m_isdefault;
            }
        }

        public bool IsNew
        {
            set
            {
                // Only true to false is accepted; setting true again later is ignored.
                if (m_isNew && !value)
                    m_isNew = value;
            }
            get
            {
                return m_isNew;
            }
        }
    }
}
