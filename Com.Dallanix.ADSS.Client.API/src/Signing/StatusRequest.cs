/*
 * Asks the signing server for the status of an earlier transaction, identified by an originator ID
 * and a transaction ID that the constructor requires. Send posts a multipart HTTP request filled
 * by the ToHTTP overload that takes an HttpMultipartComposer, then hands a multipart parser on the
 * same connection, followed by the request mode, to ParseResponse, which lets StatusResponse read
 * the reply. Failures inside Send, a missing URL included, are turned into an error StatusResponse
 * instead of escaping, and the connection is disposed in the finally block whenever it was
 * created. An optional profile ID from SetProfileID becomes a header only when it is not null.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Multipart;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Collections;
using System.Text;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    public class StatusRequest : Request
    {
        #region Protected Member Variables
        protected String m_strTransactionID;
        protected String m_strProfileID;
        #endregion

        /// <summary>
        /// Both IDs are checked with Util.isNullOrEmptyString before being stored, so a null or
        /// empty value throws System.Exception and no object is created.
        /// </summary>
        public StatusRequest(
            #region Parameters
            String a_strOriginatorId,                                               // OriginatorId   ---> Identifying the requesting client/application
            String a_strTransactionID
            #endregion
            ) : base(a_strOriginatorId)
        {
            #region Method Implementation
            #region Check passed parameters
            if (Util.Util.isNullOrEmptyString(a_strOriginatorId))
            {
                #region handling collection object
                throw new Exception("client id is required");
                #endregion
            }
            if (Util.Util.isNullOrEmptyString(a_strTransactionID))
            {
                #region handling collection object
                throw new Exception("transaction id is required");
                #endregion
            }
            #endregion
            #region Handling optional parameters
            this.m_strOriginatorId = a_strOriginatorId;//clientId
            this.m_strTransactionID = a_strTransactionID;
            #endregion
            #endregion
        }
        /// <summary>
        /// Network and parsing failures come back as ParseResponse(message, exception) results
        /// rather than as thrown exceptions.
        /// </summary>
        public override API.Response Send(
            #region Parameters
            String a_strURL                                                    // Server URL (e.g. http://localhost/adss/signing/http
            #endregion
            )
        {
            #region Method Implementation
            StatusHttpConnection objTransportConnection = null;
            HttpWebResponse objHttpWebResponse = null;
            HttpWebRequest objSignServerHttpWebRequest = null;
            try
            {
                #region Check Url parameter
                // A null URL skips straight to the throw below, which the outer catch converts
                // into an error response.
                if (a_strURL != null)
                {
                    ArrayList alStatusResponseResult = new ArrayList();
                    objSignServerHttpWebRequest = (HttpWebRequest)WebRequest.Create(a_strURL);
                    objSignServerHttpWebRequest.Method = "POST";
                    // When the base class holds an SSL key it is attached as a client certificate
                    // for TLS; the cast requires it to be an X509Certificate.
                    if (m_objSslKey != null)
                    {
                        objSignServerHttpWebRequest.ClientCertificates.Add((X509Certificate)m_objSslKey);
                    }
                    try
                    {
                        #region Create http connection object and make it "POST" by setting Method
                        objTransportConnection = new StatusHttpConnection(objSignServerHttpWebRequest, objHttpWebResponse);
                        #endregion
                        #region Create http multipart composer class object
                        HttpMultipartComposer objHttpMultipartCompsr = new HttpMultipartComposer(objTransportConnection);
                        #endregion
                        #region Compose http multipart
                        // Fills the composer with the headers and the placeholder part before it
                        // is sent.
                        objHttpMultipartCompsr = ToHTTP(objHttpMultipartCompsr);
                        #endregion
                        #region Send Signature Request on http multipart
                        objHttpMultipartCompsr.Send();
                        #endregion
                        #region Create http multipart parser class object
                        // The parser is created on the same connection after sending, so it reads
                        // the server's reply to this request.
                        HttpMultipartParser objHttpMultipartParser = new HttpMultipartParser(objTransportConnection);
                        #endregion
                        #region Add multipart parser in array list 
                        alStatusResponseResult.Add(objHttpMultipartParser);
                        #endregion
                    }
                    #region Catch any exception occured while handling request
                    catch (Exception ex)
                    {
                        #region Handling collection object
                        // Failures while composing, sending or creating the parser return here,
                        // and the finally block still disposes the connection.
                        return ParseResponse(ex.Message, ex);
                        #endregion
                    }
                    #endregion
                    #region Add request mode int array list
                    // The list now holds the parser at index 0 and the request mode at index 1,
                    // the order in which StatusResponse.Parse receives them.
                    alStatusResponseResult.Add(m_iRequestMode);
                    #endregion
                    #region Parse Status response
                    return ParseResponse(alStatusResponseResult);
                    #endregion
                }
                #endregion
                #region Throw exception if URL is not given
                throw new Exception("Server URL is required");
                #endregion
            }
            #region Catch any exception occured while handling request
            catch (Exception ex)
            {
                #region Handling collection object
                return ParseResponse(ex.Message, ex);
                #endregion
            }
            #endregion
            #region Finnaly cleaning up all used object
            finally
            {
                // The connection is still null when the failure happened before it was created,
                // for example a null URL or a URL that WebRequest.Create rejects.
                if (objTransportConnection != null)
                {
                    objTransportConnection.Dispose();
                }
            }
            #endregion
            #endregion
        }

        #region Protected/Friend Internal internal/protected internal Methods
        /// <summary>
        /// Adds the same headers as the multipart overload below, so a header added to one overload
        /// is not sent by the other unless it is added there too.
        /// </summary>
        protected internal override HTTPMessage ToHTTP()
        {
            #region Method Implementation
            HTTPMessage objHTTPMessage = new HTTPMessage();
            objHTTPMessage.SetHeader(HTTPMessageConstants.ORIGINATOR_ID, m_strOriginatorId);
            if (m_strTransactionID != null)
            {
                objHTTPMessage.SetHeader(HTTPMessageConstants.TRANSACTION_ID, m_strTransactionID);
            }
            objHTTPMessage.SetHeader(HTTPMessageConstants.MIME_TYPE, HTTPMessageConstants.MIME_TYPE_STATUS);

            if (m_strProfileID != null)
            {
                objHTTPMessage.SetHeader(HTTPMessageConstants.PROFILE_ID, m_strProfileID);
            }

            // The body is a fixed ASCII string; the status query itself is carried entirely in the
            // headers.
            objHTTPMessage.SetBody(System.Text.Encoding.ASCII.GetBytes("hello"));
            return objHTTPMessage;
            #endregion
        }
        protected internal HttpMultipartComposer ToHTTP(
            #region Parameters
            HttpMultipartComposer a_objHttpMultipartComposer
            #endregion
            )
        {
            #region Method Implementation
            #region Add headers in http header hash table
            // Hashtable.Add throws ArgumentException on a repeated key, so each header constant
            // can be added only once.
            Hashtable htHttpHeader = new Hashtable();
            htHttpHeader.Add(HTTPMessageConstants.ORIGINATOR_ID, m_strOriginatorId);
            // The constructor already rejects a null transaction ID, so this check matters only if
            // the protected field is changed afterwards.
            if (m_strTransactionID != null)
            {
                htHttpHeader.Add(HTTPMessageConstants.TRANSACTION_ID, m_strTransactionID);
            }
            htHttpHeader.Add(HTTPMessageConstants.MIME_TYPE, HTTPMessageConstants.MIME_TYPE_STATUS);

            if (m_strProfileID != null)
            {
                htHttpHeader.Add(HTTPMessageConstants.PROFILE_ID, m_strProfileID);
            }
            #endregion
            #region Add http header into http multipart composer object
            a_objHttpMultipartComposer.SetHeaders(htHttpHeader);
            #endregion
            #region Add message payload (not significance to Status Request but required by ADSS
            // The part body is zero bytes; only the part's headers carry anything.
            Hashtable mpHeaders = new Hashtable();
            mpHeaders.Add("Content-ID", "1");
            mpHeaders.Add("Content-Type", "text/xml");
            a_objHttpMultipartComposer.SetParameter("Part-1", mpHeaders, System.Text.Encoding.ASCII.GetBytes(""));
            #endregion

            return a_objHttpMultipartComposer;
            #endregion
        }

        /// <summary>
        /// Must be called before Send or ToHTTP for the profile header to be included; null leaves
        /// it out.
        /// </summary>
        public void SetProfileID(
            #region Parameters
            String a_strProfileID
            #endregion
            )
        {
            #region Method Implementation
            this.m_strProfileID = a_strProfileID;
            #endregion
        }
        #endregion
        #region Protected/Friend Internal internal/protected internal Methods
        protected override API.Response ParseResponse(
            #region Parameters
            Object a_objDocument
            #endregion
            )
        {
            #region Method Implementation
            #region Cast document in array list
            // Expects the ArrayList built in Send; any other object makes this cast throw
            // InvalidCastException.
            ArrayList alStatusResponseResult = (ArrayList)a_objDocument;
            #endregion
            StatusResponse objStatusResponse = new StatusResponse(m_objResponseSigningCertificates);
            #region Parse status response
            objStatusResponse.Parse(alStatusResponseResult);
            #endregion
            return objStatusResponse;
            #endregion
        }
        protected override API.Response ParseResponse(
            #region Parameters
            String a_strErrorMessage,
            Exception ex
            #endregion
            )
        {
            #region Method Implementation
            // Builds the error response used by both catch blocks in Send from the message and the
            // exception.
            return new StatusResponse(a_strErrorMessage, ex);
            #endregion
        }
        public override XmlDocument ToXML()
        {
            #region Method Implementation
            // Always throws, so this request can only be sent over HTTP through Send.
            throw new Exception("Not supported yet.");
            #endregion
        }
        #endregion
    }
}
