/*
 * Plain holder for a name and two Hashtables, blank fields and contacts, each set and read through
 * a paired method with no checks. Any field left unset reads back as null.
 */
using System;
using System.Collections;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Constants;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Util;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
    public class Group
    {
        #region Variables
        private string m_strName;
        private Hashtable m_htBlankFields;
        private Hashtable m_htContacts;
        #endregion

        public Group()
        {
        }

        #region Methods
        public void SetName(string a_strName)
        {
            m_strName = a_strName;
        }

        public String GetName()
        {
            return(m_strName);
        }

        /// <summary>
        /// Stores the caller's table reference, so later changes to that table show through
        /// GetBlankFields; SetContacts behaves the same way.
        /// </summary>
        public void SetBlankFields(Hashtable a_htBlankFields)
        {
            m_htBlankFields = a_htBlankFields;
        }

        public Hashtable GetBlankFields()
        {
            return (m_htBlankFields);
        }

        public void SetContacts(Hashtable a_htContacts)
        {
            m_htContacts = a_htContacts;
        }

        public Hashtable GetContacts()
        {
            return(m_htContacts);
        }
        #endregion
    }
}
