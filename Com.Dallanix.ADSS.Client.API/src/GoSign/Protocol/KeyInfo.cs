/*
 * Plain holder for a key name and three byte arrays: a key bag, a public key and a PKCS#10 value.
 * Each is set and read through a paired method with no validation. A value that was never set
 * reads back as null.
 */
using System;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Constants;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Util;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
    public class KeyInfo
    {
        #region Variables
        private string m_strKeyName;
        private byte[] m_byteArrKeyBag;
        private byte[] m_byteArrPublicKey;
        private byte[] m_byteArrPKCS10;
        #endregion

        public KeyInfo()
        {
        }

        #region Methods
        public void SetKeyName(string a_strKeyName)
        {
            m_strKeyName = a_strKeyName;
        }

        /// <summary>
        /// Keeps the caller's array reference rather than a copy, so later changes to that array
        /// show through GetKeyBag. The other byte-array setters behave the same way.
        /// </summary>
        public void SetKeyBag(byte[] a_byteArrKeyBag)
        {
            m_byteArrKeyBag = a_byteArrKeyBag;
        }

        public void SetPublicKey(byte[] a_byteArrPublicKey)
        {
            m_byteArrPublicKey = a_byteArrPublicKey;
        }

        public void SetPKCS10(byte[] a_byteArrPKCS10)
        {
            m_byteArrPKCS10 = a_byteArrPKCS10;
        }

        public String GetKeyName()
        {
            return (m_strKeyName);
        }

        public byte[] GetKeyBag()
        {
            return (m_byteArrKeyBag);
        }

        public byte[] GetPublicKey()
        {
            return (m_byteArrPublicKey);
        }

        public byte[] GetPKCS10()
        {
            return (m_byteArrPKCS10);
        }
        #endregion
    }
}
