/*
 * Holds the outcome of a time-stamp exchange: either an error made from a message and an
 * exception, or a parsed response body. Parse decodes the HTTP body with BouncyCastle, keeps the
 * token, the numeric PKI status and the nonce, and maps the status to a text in the inherited
 * m_strResponseStatus. The constructor passes signer certificates from request verification to the
 * base class.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Tsp;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Transporter;

namespace Com.Dallanix.ADSS.Client.API.TSP
{
    public class TspResponse : Response
    {
        /// <summary>
        /// Numeric PKI status values that Parse compares with BouncyCastle's
        /// TimeStampResponse.Status.
        /// </summary>
        public static int GRANTED = 0;
        public static int GRANTED_WITH_MODS = 1;
        public static int REJECTION = 2;
        public static int WAITING = 3;
        public static int REVOCATION_WARNING = 4;
        public static int REVOCATION_NOTIFICATION = 5;
        Org.BouncyCastle.Tsp.TimeStampToken m_objTimestampToken;
        /// <summary>
        /// Stays -1 until Parse reads a status, so a response that was never parsed, or failed to
        /// parse, can be told apart.
        /// </summary>
        int m_iPkiStatus = -1;
        /// <summary>
        /// Stays 0 when the token carries no nonce.
        /// </summary>
        long m_lNonce;

        protected internal TspResponse(X509Certificate[] a_objSigningCertificates)
            : base(a_objSigningCertificates)
        {
        }
        protected internal TspResponse(String a_strErrorMessage, Exception ex)
            : base(a_strErrorMessage, ex)
        {
        }
        public Org.BouncyCastle.Tsp.TimeStampToken GetTimestampToken()
        {
            return m_objTimestampToken;
        }
        public int GetPkiStatus()
        {
            return m_iPkiStatus;
        }
        public long GetNonce()
        {
            return m_lNonce;
        }
        public override void Parse(Object a_objMessage)
        {
            try
            {
                // The cast expects an HTTPMessage; any other object throws, and the catch reports
                // it through SetError.
                byte[] byteMessage = ((HTTPMessage)a_objMessage).GetBody();
                Org.BouncyCastle.Tsp.TimeStampResponse tspResponse = new Org.BouncyCastle.Tsp.TimeStampResponse(byteMessage);
                if (tspResponse != null)
                {
                    m_objTimestampToken = tspResponse.TimeStampToken;
                    m_iPkiStatus = tspResponse.Status;
                    if (m_iPkiStatus == GRANTED)
                    {
                        m_strResponseStatus = "granted";
                    }
                    else if (m_iPkiStatus == GRANTED_WITH_MODS)
                    {
                        m_strResponseStatus = "grantedWithMods";
                    }
                    else if (m_iPkiStatus == REJECTION)
                    {
                        m_strResponseStatus = "rejection";
                    }
                    else if (m_iPkiStatus == WAITING)
                    {
                        m_strResponseStatus = "waiting";
                    }
                    else if (m_iPkiStatus == REVOCATION_WARNING)
                    {
                        m_strResponseStatus = "revocationWarning";
                    }
                    else if (m_iPkiStatus == REVOCATION_NOTIFICATION)
                    {
                        m_strResponseStatus = "revocationNotification";
                    }
                    // Only statuses other than granted and grantedWithMods copy the server's
                    // status string into the error message.
                    if (m_iPkiStatus != GRANTED && m_iPkiStatus != GRANTED_WITH_MODS)
                    {
                        m_strErrorMessage = tspResponse.GetStatusString();
                    }
                    // Responses without a token, such as rejections, skip this step and keep the
                    // nonce at 0.
                    if (m_objTimestampToken != null && m_objTimestampToken.TimeStampInfo.Nonce != null)
                    {
                        m_lNonce = m_objTimestampToken.TimeStampInfo.Nonce.LongValue;
                    }
                }
                else
                {
                    m_strResponseStatus = "FAILED";
                }
            }
            catch (Exception e)
            {
                // Decoding errors do not propagate; the response becomes an error whose message is
                // prefixed with "Failed to parse TSP response : ".
                SetError("Failed to parse TSP response : " + e.Message, e);
            }
        }
        public override XmlDocument ToXML()
        {
            System.Text.ASCIIEncoding objEncoder = new ASCIIEncoding();
            return Com.Dallanix.ADSS.Client.API.Util.Util.CreateDocument(objEncoder.GetBytes("<Error>This function only works for XML based protocols. TSP doesn't support XML format</Error>"));
        }
    }
}
