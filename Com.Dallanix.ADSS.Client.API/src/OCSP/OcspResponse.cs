/*
 * Wraps an OCSP reply that arrives as the body of an HTTP message. Parse decodes the body with
 * BouncyCastle's OcspResp, stores the numeric response status and its name in the inherited
 * m_strResponseStatus, and copies the nonce extension's octets, but only for a successful reply.
 * The date and status getters re-read the basic response on every call. The parameterless getters
 * use the first single response, while the overloads that take a certificate look up the entry
 * whose serial number matches. Parse must run first, because every getter reads m_objOcspResponse,
 * which starts null. Errors in Parse and in most getters are caught and handed to SetError instead
 * of being thrown.
 */
using System;
using System.Xml;
using System.Text;
using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;

using Com.Dallanix.ADSS.Client.API.Transporter;

using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Util;

using Org.BouncyCastle.X509;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509.Extension;
using Org.BouncyCastle.Math;


namespace Com.Dallanix.ADSS.Client.API.OCSP
{
    public class OcspResponse : Response
    {
        /// <summary>
        /// These are the OCSP responseStatus values. 4 is missing because the OCSP standard leaves
        /// that value unused.
        /// </summary>
        public static int SUCCESSFUL = 0;
        public static int MALFORMED_REQUEST = 1;
        public static int INTERNAL_ERROR = 2;
        public static int TRY_LATER = 3;
        public static int SIG_REQUIRED = 5;
        public static int UNAUTHORIZED = 6;

        /// <summary>
        /// These are the per-certificate status codes that GetCertStatus returns. A stored -1 means
        /// none of them has been set yet.
        /// </summary>
        public static int GOOD = 0;
        public static int REVOKED = 1;
        public static int UNKNOWN = 2;

        /// <summary>
        /// Each getter overwrites these cached values. They stay at default(DateTime) until a read
        /// succeeds, and a getter whose read fails returns whatever an earlier call stored.
        /// </summary>
        private DateTime m_dtProducedAt;
        private DateTime m_dtThisUpdate;
        private DateTime m_dtNextUpdate;

        private OcspResp m_objOcspResponse = null;

        /// <summary>
        /// Stays null unless Parse saw a successful reply that carries the nonce extension.
        /// </summary>
        private byte[] m_byteArrNonce = null;

        /// <summary>
        /// -1 means "not determined". The parameterless GetCertStatus does not reset it, so a
        /// failed call there returns the last stored status.
        /// </summary>
        private int m_iCertStatus = -1;
        private int m_iResponseStatus = -1;
        
        /// <summary>
        /// Used on the success path. The signing certificates go to the base Response.
        /// </summary>
        protected internal OcspResponse(System.Security.Cryptography.X509Certificates.X509Certificate[] a_objSigningCertificates) 
            : base(a_objSigningCertificates)
        {
        }

        /// <summary>
        /// Used to build a reply that already holds an error, with no parsed OCSP data behind it.
        /// </summary>
        protected internal OcspResponse(string a_strErrorMessage, Exception ex)
            : base(a_strErrorMessage, ex)
        {

        }

        /// <summary>
        /// Returns null before Parse runs, or when decoding the body failed.
        /// </summary>
        public OcspResp GetOcspResponse()
        {
            return m_objOcspResponse;
        }

        public int GetResponseStatus()
        {
            return m_iResponseStatus;
        }

        public byte[] GetNonce()
        {
            return m_byteArrNonce;
        }

        public DateTime GetProducedAt()
        {
            // There is no try/catch here. If Parse has not stored a reply, or the reply is not a
            // successful one, the failure reaches the caller.
            BasicOcspResp objOcspResponse = (BasicOcspResp)m_objOcspResponse.GetResponseObject();
            m_dtProducedAt = objOcspResponse.ProducedAt;
            return m_dtProducedAt;
        }

        public DateTime GetThisUpdate()
        {
            try
            {
                BasicOcspResp objOcspResponse = (BasicOcspResp)m_objOcspResponse.GetResponseObject();

                if (objOcspResponse != null)
                {
                    SingleResp[] aObjSingleResp = objOcspResponse.Responses;
                    // Only the first entry is read. If there are no entries, the indexing fails,
                    // the exception goes to SetError, and the earlier cached date is returned.
                    SingleResp objSingleResp = aObjSingleResp[0]; 
                    m_dtThisUpdate = objSingleResp.ThisUpdate;                    
                }                
            }
            catch (Exception ex)
            {
                SetError("Failed to parse OCSP response : " + ex.Message, ex);
            }

            return m_dtThisUpdate;
        }

        public DateTime GetThisUpdate(System.Security.Cryptography.X509Certificates.X509Certificate a_strTargetCert)
        {
            try
            {
                // GetSingleResponse returns null when no serial matches. Reading ThisUpdate then
                // fails inside the try, so the earlier m_dtThisUpdate is returned.
                SingleResp objSingleResp = this.GetSingleResponse(a_strTargetCert);
                m_dtThisUpdate = objSingleResp.ThisUpdate;                
            }
            catch (Exception ex)
            {
                SetError("Failed to parse OCSP response : " + ex.Message, ex);
            }

            return m_dtThisUpdate;
        }

        public DateTime GetNextUpdate()
        {
            try
            {
                BasicOcspResp objOcspResponse = (BasicOcspResp)m_objOcspResponse.GetResponseObject();

                if (objOcspResponse != null)
                {
                    SingleResp[] aObjSingleResp = objOcspResponse.Responses;
                    SingleResp objSingleResp = aObjSingleResp[0];
                    // nextUpdate is optional in OCSP. When a reply omits it, reading Value fails,
                    // the catch below records the error, and the earlier cached date is returned.
                    m_dtNextUpdate = objSingleResp.NextUpdate.Value;
                }
            }
            catch (Exception ex)
            {
                SetError("Failed to parse OCSP response : " + ex.Message, ex);
            }

            return m_dtNextUpdate;
        }

        public DateTime GetNextUpdate(System.Security.Cryptography.X509Certificates.X509Certificate a_strTargetCert)
        {
            try
            {
                // Same lookup as in GetThisUpdate(cert). No match or a missing nextUpdate both end
                // in SetError and the earlier value.
                SingleResp objSingleResp = this.GetSingleResponse(a_strTargetCert);
                m_dtNextUpdate = objSingleResp.NextUpdate.Value;
            }
            catch (Exception ex)
            {
                SetError("Failed to parse OCSP response : " + ex.Message, ex);
            }

            return m_dtNextUpdate;
        }

        public int GetCertStatus()
        {
            try
            {
                BasicOcspResp objOcspResponse = (BasicOcspResp)m_objOcspResponse.GetResponseObject();

                if (objOcspResponse != null)
                {
                    SingleResp[] aObjSingleResp = objOcspResponse.Responses;
                    SingleResp objSingleResp = aObjSingleResp[0];

                    // BouncyCastle reports a "good" status as null, which is why the null branch
                    // maps to GOOD.
                    object objCertStatus = objSingleResp.GetCertStatus();

                    // A status object of any other type leaves m_iCertStatus at whatever an
                    // earlier call stored.
                    if (objCertStatus == null)
                    {
                        m_iCertStatus = OcspResponse.GOOD;
                    }
                    else if (objCertStatus is RevokedStatus)
                    {
                        m_iCertStatus = OcspResponse.REVOKED;
                    }
                    else if (objCertStatus is UnknownStatus)
                    {
                        m_iCertStatus = OcspResponse.UNKNOWN;
                    }
                }
            }
            catch (Exception ex)
            {
                SetError("Failed to parse HTTP response : " + ex.Message, ex);
            }

            return m_iCertStatus;
        }

        public int GetCertStatus(System.Security.Cryptography.X509Certificates.X509Certificate a_objTargetCert)
        {
            try
            {
                // Reset first, so that no match, or a failure, yields -1 instead of a status left
                // over from another certificate.
                m_iCertStatus = -1;
                SingleResp objSingleResp = this.GetSingleResponse(a_objTargetCert);

                if (objSingleResp != null)
                {
                    object objCertStatus = objSingleResp.GetCertStatus();

                    if (objCertStatus == null)
                    {
                        m_iCertStatus = OcspResponse.GOOD;
                    }
                    else if (objCertStatus is RevokedStatus)
                    {
                        m_iCertStatus = OcspResponse.REVOKED;
                    }
                    else if (objCertStatus is UnknownStatus)
                    {
                        m_iCertStatus = OcspResponse.UNKNOWN;
                    }
                }
            }
            catch (Exception ex)
            {
                SetError("Failed to parse OCSP response : " + ex.Message, ex);
            }

            return m_iCertStatus;
        }

        private SingleResp GetSingleResponse(System.Security.Cryptography.X509Certificates.X509Certificate a_objTargetCert)
        {
            SingleResp objSingleResp = null;

            try
            {
                Org.BouncyCastle.X509.X509CertificateParser objCertParser = new Org.BouncyCastle.X509.X509CertificateParser();
                // The .NET certificate is parsed again from its raw DER to get a BouncyCastle
                // BigInteger serial, which CertID's SerialNumber can be compared with.
                Org.BouncyCastle.X509.X509Certificate objTargetCert = objCertParser.ReadCertificate(a_objTargetCert.GetRawCertData());
                
                BasicOcspResp objOcspResponse = (BasicOcspResp)m_objOcspResponse.GetResponseObject();

                if (objOcspResponse != null)
                {
                    SingleResp[] aObjSingleResp = objOcspResponse.Responses;

                    if (aObjSingleResp.Length > 0)
                    {
                        for (int iCounter = 0; iCounter < aObjSingleResp.Length; iCounter++)
                        {
                            SingleResp objSingleResponse = aObjSingleResp[iCounter];

                            // Only the serial number is compared. The loop does not stop at a
                            // match, so if two entries both carry the same serial, say 0x1A, the
                            // later one is returned.
                            if (objSingleResponse.GetCertID().SerialNumber.CompareTo(objTargetCert.SerialNumber) == 0)
                            {
                                objSingleResp = objSingleResponse;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetError("Failed to parse OCSP response : " + ex.Message, ex);
            }

            return objSingleResp;
        }

        public override void Parse(Object a_objMessage)
        {
            try
            {
                // The message must be an HTTPMessage. Any other type causes a cast failure that
                // goes to SetError, and all fields keep their initial values. The OcspResp
                // constructor decodes the DER body.
                OcspResp objOcspResp = new OcspResp(((HTTPMessage) a_objMessage).GetBody());
                m_objOcspResponse = objOcspResp;

                if (m_objOcspResponse != null)
                {
                    // A status code outside the listed values sets m_iResponseStatus but leaves
                    // m_strResponseStatus unchanged.
                    m_iResponseStatus = m_objOcspResponse.Status;

                    if (m_objOcspResponse.Status == OcspResponse.SUCCESSFUL)
                    {
                        m_strResponseStatus = "successful";
                    }
                    else if (m_iResponseStatus == OcspResponse.MALFORMED_REQUEST)
                    {
                        m_strResponseStatus = "malformedRequest";
                    }
                    else if (m_iResponseStatus == OcspResponse.INTERNAL_ERROR)
                    {
                        m_strResponseStatus = "internalError";
                    }
                    else if (m_iResponseStatus == OcspResponse.TRY_LATER)
                    {
                        m_strResponseStatus = "tryLater";
                    }
                    else if (m_iResponseStatus == OcspResponse.SIG_REQUIRED)
                    {
                        m_strResponseStatus = "sigRequired";
                    }
                    else if (m_iResponseStatus == OcspResponse.UNAUTHORIZED)
                    {
                        m_strResponseStatus = "unauthorized";
                    }
                }
                else
                {
                    m_strResponseStatus = "FAILED";
                }

                // Only a successful reply carries a basic response. For any other status the nonce
                // is skipped and m_byteArrNonce stays null.
                if (m_iResponseStatus == OcspResponse.SUCCESSFUL)
                {
                    BasicOcspResp objOcspResponse = (BasicOcspResp)m_objOcspResponse.GetResponseObject();

                    if (objOcspResponse.GetExtensionValue(OcspObjectIdentifiers.PkixOcspNonce) != null &&
                        !(objOcspResponse.GetExtensionValue(OcspObjectIdentifiers.PkixOcspNonce)).Equals(""))
                    {
                        // These bytes are the extension's extnValue contents exactly as the
                        // responder encoded them. Code that compares them with a request nonce
                        // must apply the same encoding to the request nonce.
                        m_byteArrNonce =
                            objOcspResponse.GetExtensionValue(OcspObjectIdentifiers.PkixOcspNonce).GetOctets();
                    }
                }
            }
            catch (Exception ex)
            {
                SetError("Failed to parse OCSP Response : " + ex.Message, ex);
            }
        }

        public override XmlDocument ToXML()
        {
            ASCIIEncoding objAsciiEncoding = new ASCIIEncoding();
            // OCSP replies are binary DER, so this returns a fixed error document and not the
            // parsed data.
            return Util.Util.CreateDocument(objAsciiEncoding.GetBytes("<Error>This function only works for XML based protocols. OCSP doesn't support XML format</Error>"));
        }
    }
}
