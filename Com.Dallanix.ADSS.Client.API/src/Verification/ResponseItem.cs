using System;
using System.Collections;

namespace Com.Dallanix.ADSS.Client.API.Verification
{
    /// <summary>
    /// One item returned with a verified signature or certificate: its id, the kind of value
    /// and the value in the slot that kind fills (the others keep null, or -1 for the integer).
    /// </summary>
    public class ResponseItem
    {
        private String m_strResponseItemId;
        private String m_strValueType;
        private int m_iIntValue;
        private String m_strStringValue;
        private byte[] m_arrBase64Value;
        private ArrayList m_lstValues;

        public ResponseItem(String a_strResponseItemId, String a_strValueType, int a_iIntValue, String a_strStringValue,
            byte[] a_arrBase64Value, ArrayList a_lstValues)
        {
            m_strResponseItemId = a_strResponseItemId;
            m_strValueType = a_strValueType;
            m_iIntValue = a_iIntValue;
            m_strStringValue = a_strStringValue;
            m_arrBase64Value = a_arrBase64Value;
            m_lstValues = a_lstValues;
        }

        public String GetResponseItemId()
        {
            return m_strResponseItemId;
        }

        /// <summary>
        /// The decoded CRLs or OCSP responses (byte arrays) of an X509CRL or OCSP item.
        /// </summary>
        public ArrayList GetResponseItemValueAsCrlsOrOcspResponses()
        {
            return m_lstValues;
        }
    }
}
