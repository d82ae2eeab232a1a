using System;
using System.Collections.Generic;

namespace Com.Dallanix.ADSS.Client.API.Transporter
{
    /// <summary>
    /// Class that presents http message into 2 parts, the headers which is a list/dictionary of key , value pairs and the
    /// message body.
    /// </summary>
    /// <version>1.0</version>
    public class HTTPMessage
    {
        /// <summary>
        /// HTTP message headers holder.
        /// </summary>
        private Dictionary<String, String> m_dicHeaders;

        /// <summary>
        /// HTTP message body bytes.
        /// </summary>
        private byte[] m_byteBody;

        /// <summary>
        /// HTTP Class Constructor.
        /// </summary>
        public HTTPMessage()
        {
            // Only this constructor creates a header dictionary. The other one keeps the argument
            // as given, so it may be null, and SetHeader then throws.
            m_dicHeaders = new Dictionary<String, String>();
        }


        /// <summary>
        /// HTTP Class Constructor.
        /// </summary>
        /// <param name="a_objHeaders">HTTP message headers as a dictionary</param>
        /// <param name="a_byteAbody">HTTP message body bytes</param>
        public HTTPMessage(Dictionary<String, String> a_objHeaders, byte[] a_byteAbody)
        {
            // The dictionary and array are kept by reference, so later changes by the caller show
            // up in this message.
            m_dicHeaders = a_objHeaders;
            m_byteBody = a_byteAbody;
        }

        /// <summary>
        /// Sets a message header by key and value.
        /// </summary>
        /// <param name="a_strKey">The header key</param>
        /// <param name="a_strValue">The header value</param>
        public void SetHeader(String a_strKey, String a_strValue)
        {
            // Add throws on a duplicate key. To replace a header, call RemoveHeader first.
            if(a_strKey != null && a_strValue != null)
                m_dicHeaders.Add(a_strKey, a_strValue);
        }

        /// <summary>
        /// Removes a message header by by key.
        /// </summary>
        /// <param name="a_strKey">The header key</param>
        /// <returns>True if removed successfully</returns>
        public Boolean RemoveHeader(String a_strKey)
        {
            return a_strKey != null ? m_dicHeaders.Remove(a_strKey) : false;
        }

        /// <summary>
        /// Gets a header value by key.
        /// </summary>
        /// <param name="a_strKey">The header key</param>
        /// <returns>the header value</returns>
        public String GetHeader(String a_strKey)
        {
            // A missing header returns an empty string instead of null, so a header set to ""
            // cannot be told apart from an absent one. A null key throws.
            return m_dicHeaders.ContainsKey(a_strKey) ? m_dicHeaders[a_strKey] : "";
        }

        /// <summary>
        /// Gets all http message headers.
        /// </summary>
        /// <returns>the http message headers as a dictionary</returns>
        public Dictionary<String, String> GetHeaders()
        {
            return m_dicHeaders;
        }

        /// <summary>
        /// Sets http message headers.
        /// </summary>
        /// <param name="a_dicHeaders">The http message headers as a dictionary</param>
        public void SetHeaders(Dictionary<String, String> a_dicHeaders)
        {
            m_dicHeaders = a_dicHeaders;
        }

        /// <summary>
        /// Gets http message body.
        /// </summary>
        /// <returns>the http message body as array of bytes</returns>
        public byte[] GetBody()
        {
            return m_byteBody;
        }

        /// <summary>
        /// Sets http message body.
        /// </summary>
        /// <param name="a_byteBody">the http message body as array of bytes</param>
        public void SetBody(byte[] a_byteBody)
        {
            m_byteBody = a_byteBody;
        }
    }
}
