/*
 * Abstract signing request that sends itself to a server either as an XML document or as an HTTP
 * message, depending on its request mode. Send picks the path by mode, calls XmlSend or HttpSend,
 * and hands ParseResponse either the transport exception or a list holding the response and the
 * mode. HttpSend builds a POST transporter from the base request's proxy, SSL key and timeout
 * fields. SetRequestMode must be called before Send to leave the HTTP default.
 */
using System;
using System.Xml;
using System.Collections;
using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Signing;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    abstract public class Request : Com.Dallanix.ADSS.Client.API.Request
    {
        public static int XML = 1;
        public static int DSS = 2;
        public static int HTTP = 3;

        /// <summary>
        /// Defaults to HTTP, so Send uses HttpSend unless the mode is changed first.
        /// </summary>
        protected int m_iRequestMode = HTTP;

        public Request(String originatorID): base(originatorID)
        {}

        /**
         * Sets the mode used to send the request
         * 
         * @param int
         *            a_iRequestMode : XML, DSS or HTTP
         */
        public void SetRequestMode(int a_iRequestMode)
        {
            // An invalid mode throws before the field is assigned, so the previous mode stays in
            // effect.
            if (!isRequestModeValid(a_iRequestMode))
            {
                throw new ArgumentException("Invalid request mode");
            }

            m_iRequestMode = a_iRequestMode;
        }

        /**
         * Send one sign request through the client connection mechanism
         * 
         * @param String
         *            a_strUrl : Signing Server URL
         * @return The response against sign request
         */
        override public API.Response Send(String a_strUrl)
        {
            ArrayList responseDataArray = new ArrayList();

            // XML and DSS both take the XML path; only HTTP builds an HTTPMessage.
            if (m_iRequestMode != HTTP)
            {
                XmlDocument requestDoc = ToXML();
                XmlDocument responseDoc = null;

                try
                {
                    responseDoc = XmlSend(requestDoc, a_strUrl);
                }
                catch (System.Exception ex)
                {
                    // A transport failure returns a response parsed from the exception message
                    // instead of propagating the exception.
                    return ParseResponse(ex.Message, ex);
                }

                responseDataArray.Add(responseDoc);
            }
            else
            {
                HTTPMessage requestMessage = ToHTTP();
                HTTPMessage responseMessage = null;

                try
                {
                    responseMessage = HttpSend(requestMessage, a_strUrl);
                }
                catch (System.Exception ex)
                {                    
                    return ParseResponse(ex.Message, ex);
                }
                responseDataArray.Add(responseMessage);
            }

            // The mode is appended after the response, so the list holds the response at index 0
            // and the mode at index 1.
            responseDataArray.Add(m_iRequestMode);
            return ParseResponse(responseDataArray);
        }
        
        /**
         * Builds the HTTP message carrying the request
         * 
         * @return The HTTP message
         */
        abstract protected internal HTTPMessage ToHTTP();

        protected internal HTTPMessage HttpSend(HTTPMessage a_objMessage, String a_strUrl)
        {
            try
            {
                HTTPTransporter connection = new HTTPTransporter(a_strUrl);
                connection.SetRequestMethod(HTTPTransporter.POST);
                connection.SetContentType("text/xml");

                if (m_strProxyHost != null)
                {
                    // Proxy credentials are passed only when a user name is set; otherwise the
                    // proxy is configured without authentication.
                    if (m_strProxyUser != null)
                    {
                        connection.SetProxy(m_strProxyHost, m_iPorxyPort, m_strProxyUser, m_strProxyPass, m_bDigestAuth);
                    }
                    else
                    {
                        connection.SetProxy(m_strProxyHost, m_iPorxyPort);
                    }
                }

                if (m_objSslKey != null)
                {
                    connection.SetSslClientCredentials(m_objSslKey);
                }

                connection.SetTimeout(m_iTimeout);

                int response = connection.Send(a_objMessage);
                // Any status other than OK becomes an exception carrying the code, which Send
                // turns into a parsed error response.
                if (response == HTTPTransporter.OK)
                {
                    return connection.GetResponse();
                }
                throw new Exception("Received HTTP Error Code : " + response);
            }
            catch (Exception ex)
            {
                // Rethrowing with throw ex resets the exception's stack trace to this line.
                throw ex;
            }
        }
    }
}
