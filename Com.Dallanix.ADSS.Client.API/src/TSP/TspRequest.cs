/*
 * Builds a time-stamp request for a block of data and sends it over HTTP. The constructor stores
 * the data, the setters adjust options, and Send calls TspSend. TspSend turns the options into a
 * BouncyCastle TimeStampRequest through ToTSP, posts its DER encoding, and can check the reply
 * against that same request and the signer certificate. Signer certificates found during that
 * check are stored in the inherited m_objResponseSigningCertificates and passed to the TspResponse
 * built by ParseResponse, so verification has to finish before parsing. Transport and verification
 * failures come back as error responses instead of exceptions.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.IO.Packaging;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Transporter;

namespace Com.Dallanix.ADSS.Client.API.TSP
{
    public class TspRequest : Request
    {
        /// <summary>
        /// Raw data to time-stamp, or, when m_bComputeMessageImprint is false, a digest the caller
        /// already computed that goes into the request unchanged.
        /// </summary>
        private byte[] m_byteContentTBT;
        private string m_strPolicy;
        /// <summary>
        /// Matched without regard to case after trimming, so " sha256 " counts as SHA256. Any name
        /// other than MD5, SHA1, SHA256, SHA384, SHA512 or RIPEMD160 makes ToTSP throw.
        /// </summary>
        private String m_strDigestAlgorithm = "SHA256";
        /// <summary>
        /// Zero means no nonce: ToTSP adds a nonce only when this is non-zero, so a nonce of 0 is
        /// never sent.
        /// </summary>
        private long m_lNonce;
        private bool m_bRequireCert = false;
        /// <summary>
        /// True makes ToTSP hash m_byteContentTBT itself; false makes it use the bytes as the
        /// digest.
        /// </summary>
        private bool m_bComputeMessageImprint = true;

        public TspRequest(byte[] a_byteContentTBT)
                : base("ADSS-ClientSDK-TSP-Client")
        {
            // Rejecting null here lets ToTSP hash or copy the bytes without further checks; an
            // empty array is still accepted.
            if (a_byteContentTBT == null)
            {
                throw new Exception("data to be timestamped is required");
            }
            m_byteContentTBT = a_byteContentTBT;
        }

        public void SetPolicyId(string a_strPolicy)
        {
            m_strPolicy = a_strPolicy;
        }

        public void SetNonce(long a_lNonce)
        {
            m_lNonce = a_lNonce;
        }

        public void SetRequestCertificate(bool a_bFlag)
        {
            m_bRequireCert = a_bFlag;
        }

        public void SetDigestAlgorithm(String m_strDigestAlgorithm)
        {
            this.m_strDigestAlgorithm = m_strDigestAlgorithm;
        }
        public void SetComputeMessageImprint(bool a_bFlag)
        {
            m_bComputeMessageImprint = a_bFlag;
        }

        /// <summary>
        /// Sets the certReq flag, the optional policy, the message imprint and the optional nonce
        /// on a BouncyCastle generator. It throws for an unsupported algorithm name. TspSend calls
        /// it once per send and also uses the result as the reference for response validation.
        /// </summary>
        protected Org.BouncyCastle.Tsp.TimeStampRequest ToTSP()
        {
            Org.BouncyCastle.Tsp.TimeStampRequestGenerator generator = new Org.BouncyCastle.Tsp.TimeStampRequestGenerator();
            generator.SetCertReq(m_bRequireCert);
            // A null policy leaves the policy field out of the request.
            if (m_strPolicy != null)
            {
                generator.SetReqPolicy(m_strPolicy);
            }

            byte[] digest = null;
            string strDigestAlgorithmOID = null;
            if (m_bComputeMessageImprint)
            {
                // Normalising the name lets inputs such as "sha512" match the upper-case literals
                // below.
                String strDigestAlgo = m_strDigestAlgorithm.Trim().ToUpper();
                if ("MD5".Equals(strDigestAlgo))
                {
                    strDigestAlgorithmOID = Org.BouncyCastle.Tsp.TspAlgorithms.MD5;
                    MD5 objDigest = System.Security.Cryptography.MD5.Create();
                    digest = objDigest.ComputeHash(m_byteContentTBT);
                }
                else if ("SHA256".Equals(strDigestAlgo))
                {
                    strDigestAlgorithmOID = Org.BouncyCastle.Tsp.TspAlgorithms.Sha256;
                    SHA256 objDigest = System.Security.Cryptography.SHA256.Create();
                    digest = objDigest.ComputeHash(m_byteContentTBT);
                }
                else if ("SHA384".Equals(strDigestAlgo))
                {
                    strDigestAlgorithmOID = Org.BouncyCastle.Tsp.TspAlgorithms.Sha384;
                    SHA384 objDigest = System.Security.Cryptography.SHA384.Create();
                    digest = objDigest.ComputeHash(m_byteContentTBT);
                }
                else if ("SHA512".Equals(strDigestAlgo))
                {
                    strDigestAlgorithmOID = Org.BouncyCastle.Tsp.TspAlgorithms.Sha512;
                    SHA512 objDigest = System.Security.Cryptography.SHA512.Create();
                    digest = objDigest.ComputeHash(m_byteContentTBT);
                }
                else if ("RIPEMD160".Equals(strDigestAlgo))
                {
                    strDigestAlgorithmOID = Org.BouncyCastle.Tsp.TspAlgorithms.RipeMD160;
                    RIPEMD160 objDigest = System.Security.Cryptography.RIPEMD160.Create();
                    digest = objDigest.ComputeHash(m_byteContentTBT);
                }
                else if ("SHA1".Equals(strDigestAlgo))
                {
                    strDigestAlgorithmOID = Org.BouncyCastle.Tsp.TspAlgorithms.Sha1;
                    SHA1 objDigest = System.Security.Cryptography.SHA1.Create();
                    digest = objDigest.ComputeHash(m_byteContentTBT);
                }
                else
                {
                    throw new Exception("Digest algorithm '" + m_strDigestAlgorithm + "' not supported");
                }
            }
            else
            {
                // The caller's bytes become the imprint as they are, so SetDigestAlgorithm must
                // name the algorithm that produced them; for example, 32 bytes from SHA-256 need
                // "SHA256".
                digest = m_byteContentTBT;
                // Only turns the name into an OID; nothing is hashed on this path.
                strDigestAlgorithmOID = GetDigestAlgorithmOID(m_strDigestAlgorithm);
            }
            Org.BouncyCastle.Tsp.TimeStampRequest request = null;
            // For example, SetNonce(12345) puts nonce 12345 in the request, while the default 0
            // leaves the nonce out.
            if (m_lNonce != 0)
            {
                request = generator.Generate(strDigestAlgorithmOID, digest, Org.BouncyCastle.Math.BigInteger.ValueOf(m_lNonce));
            }
            else
            {
                request = generator.Generate(strDigestAlgorithmOID, digest);
            }
            return request;
        }
        public override Response Send(string a_strUrl)
        {
            return TspSend(a_strUrl);
        }
        protected Response TspSend(string a_strUrl)
        {
            // This same object is passed to Validate later, which compares the response's imprint
            // and nonce with the values sent.
            Org.BouncyCastle.Tsp.TimeStampRequest request = ToTSP();
            byte[] byteReq = request.GetEncoded();

            HTTPMessage requestMessage = new HTTPMessage();
            requestMessage.SetHeader("Content-Type", "application/timestamp-query");
            // The header carries the length of the DER encoding, and the body set below is the
            // same encoding.
            requestMessage.SetHeader("Content-Length", byteReq.Length + "");
            requestMessage.SetHeader("User-Agent", "application/dallanix-adss");
            requestMessage.SetBody(request.GetEncoded());
            HTTPTransporter httpTransporter = new HTTPTransporter(a_strUrl);
            // Client TLS credentials are applied only when the base request has them set.
            if (m_objSslKey != null)
            {
                httpTransporter.SetSslClientCredentials(m_objSslKey);
            }
            // -1 means no retry count was set, so the transporter keeps its own setting.
            if (m_iRequestRetries != -1)
            {
                httpTransporter.setConnectionRetries(m_iRequestRetries);
            }
            int iResult = httpTransporter.Send(requestMessage);
            if (iResult == HTTPTransporter.OK)
            {
                // With verification off, the body is parsed without signature checks and this
                // method stores no signer certificates.
                if (m_bVerifyResponse)
                {
                    try {
                        Org.BouncyCastle.Tsp.TimeStampResponse tspResponse = new Org.BouncyCastle.Tsp.TimeStampResponse(httpTransporter.GetResponse().GetBody());
                        // Throws if the response does not match the request, for example because
                        // of a different imprint or nonce; the catch below turns that into an
                        // error response.
                        tspResponse.Validate(request);
    
                        // Collects the certificates embedded in the token that match the token's
                        // signer identifier.
                        Org.BouncyCastle.X509.Store.IX509Store certificates = tspResponse.TimeStampToken.GetCertificates("Collection");
                        System.Collections.ICollection matches = certificates.GetMatches(tspResponse.TimeStampToken.SignerID);
                        if (matches != null && matches.Count > 0)
                        {
                            m_objResponseSigningCertificates = new System.Security.Cryptography.X509Certificates.X509Certificate[matches.Count];
                            System.Collections.IEnumerator itrMatches = matches.GetEnumerator();
                            int iCount = 0;
                            while (itrMatches.MoveNext())
                            {
                                // Only the first matching certificate is used to verify the token
                                // signature, but every match is copied out.
                                if (iCount == 0)
                                {
                                    tspResponse.TimeStampToken.Validate((Org.BouncyCastle.X509.X509Certificate)itrMatches.Current);
                                }
                                // Converts the BouncyCastle certificate to a framework
                                // X509Certificate by passing its DER encoding.
                                m_objResponseSigningCertificates[iCount] = new System.Security.Cryptography.X509Certificates.X509Certificate(((Org.BouncyCastle.X509.X509Certificate)
    
                                    itrMatches.Current).GetEncoded());
                                iCount++;
                            }
                        }
                        else
                        {
                            // A token whose signer certificate is not embedded cannot be checked
                            // here, so this case becomes an error response through the catch
                            // below.
                            throw new Exception("Failed to get response signing certificate");
                        }
                    }
                    catch (Exception ex) {
                        // Any exception during verification, including failure to decode the body,
                        // becomes an error TspResponse that carries the message and the exception.
                        return ParseResponse(ex.Message, ex);
                    }
                }
                // Reached when verification succeeded or was skipped; any stored signer
                // certificates go into the response.
                return ParseResponse(httpTransporter.GetResponse());
            }
            else
            {
                // Any transport result other than OK becomes an error response with the numeric
                // code appended to the text.
                return ParseResponse("TSP request failed, error code : " + iResult);
            }
        }
        protected override Response ParseResponse(string a_strErrorMessage, Exception ex)
        {
            return new TspResponse(a_strErrorMessage, ex);
        }
        protected override Response ParseResponse(object a_objHttpMessage)
        {
            // Hands over the certificates stored during TspSend's verification step; Parse then
            // fills in the token, the status and the nonce.
            TspResponse response = new TspResponse(m_objResponseSigningCertificates);
            response.Parse(a_objHttpMessage);
            return (response);
        }
        /// <summary>
        /// Time-stamp messages are binary ASN.1, so this returns a fixed XML error document instead
        /// of a representation of the request.
        /// </summary>
        public override XmlDocument ToXML()
        {
            System.Text.ASCIIEncoding objEncoder = new ASCIIEncoding();
            return Com.Dallanix.ADSS.Client.API.Util.Util.CreateDocument(objEncoder.GetBytes("<Error>This function only works for XML based protocols. TSP doesn't support XML format</Error>"));
        }
        /// <summary>
        /// Holds the same list of names and OIDs as the branches in ToTSP, so adding an algorithm
        /// means updating both places.
        /// </summary>
        string GetDigestAlgorithmOID(String a_strDigestAlgorithm)
        {
            String strDigestAlgo = m_strDigestAlgorithm.Trim().ToUpper();
            if ("MD5".Equals(strDigestAlgo))
            {
                return Org.BouncyCastle.Tsp.TspAlgorithms.MD5;
            }
            if ("SHA256".Equals(strDigestAlgo))
            {
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha256;
            }
            if ("SHA384".Equals(strDigestAlgo))
            {
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha384;
            }
            if ("SHA512".Equals(strDigestAlgo))
            {
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha512;
            }
            if ("RIPEMD160".Equals(strDigestAlgo))
            {
                return Org.BouncyCastle.Tsp.TspAlgorithms.RipeMD160;
            }
            if ("SHA1".Equals(strDigestAlgo))
            {
                return Org.BouncyCastle.Tsp.TspAlgorithms.Sha1;
            }
            else
            {
                throw new Exception("Digest algorithm '" + m_strDigestAlgorithm + "' not supported");
            }
        }
    }
}
