/*
 * Holds shared string constants naming signature modes and types and the SHA-1/SHA-2 algorithms in
 * three forms: short names, ASN.1 object identifiers and XML Signature URIs. Each algorithm keeps
 * the same suffix across forms, so callers pick matching entries by it.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.Signature
{
    public class Asc_SignatureConstants
    {
        /// <summary>
        /// Mode values distinguish a signature that wraps the signed content from one embedded
        /// inside it.
        /// </summary>
        public static String SIGNATURE_MODE_ENVELOPING = "ENVELOPING";
        public static String SIGNATURE_MODE_ENVELOPED = "ENVELOPED";
 
        /// <summary>
        /// XADES names the XAdES profile layered on plain XML signatures.
        /// </summary>
        public static String SIGNATURE_TYPE_XML = "XML";
        public static String SIGNATURE_TYPE_XADES = "XADES";

        public static String DIGEST_ALGORITHM_SHA1 = "SHA1";
        public static String DIGEST_ALGORITHM_SHA256 = "SHA256";
        public static String DIGEST_ALGORITHM_SHA384 = "SHA384";
        public static String DIGEST_ALGORITHM_SHA512 = "SHA512";

        //To be used in <DigestInfo>
        public static String DIGEST_ALGORITHM_OID_SHA1 = "1.3.14.3.2.26";
        public static String DIGEST_ALGORITHM_OID_SHA256 = "2.16.840.1.101.3.4.2.1";
        public static String DIGEST_ALGORITHM_OID_SHA384 = "2.16.840.1.101.3.4.2.2";
        public static String DIGEST_ALGORITHM_OID_SHA512 = "2.16.840.1.101.3.4.2.3";

        /// <summary>
        /// These OIDs identify RSA signatures combined with the matching digest (PKCS #1
        /// sha*WithRSAEncryption).
        /// </summary>
        public static String SIGNATURE_ALGORITHM_OID_SHA1 = "1.2.840.113549.1.1.5";
        public static String SIGNATURE_ALGORITHM_OID_SHA256 = "1.2.840.113549.1.1.11";
        public static String SIGNATURE_ALGORITHM_OID_SHA384 = "1.2.840.113549.1.1.12";
        public static String SIGNATURE_ALGORITHM_OID_SHA512 = "1.2.840.113549.1.1.13";

        //SignedInfo element will have URI value instead of OID
        public static String DIGEST_ALGORITHM_URI_SHA1   = "http://www.w3.org/2000/09/xmldsig#sha1";
        /// <summary>
        /// The namespaces differ per algorithm as the standard identifiers do, so a URI cannot be
        /// built from a common prefix.
        /// </summary>
        public static String DIGEST_ALGORITHM_URI_SHA256 = "http://www.w3.org/2001/04/xmlenc#sha256";
        public static String DIGEST_ALGORITHM_URI_SHA384 = "http://www.w3.org/2001/04/xmldsig-more#sha384";
        public static String DIGEST_ALGORITHM_URI_SHA512 = "http://www.w3.org/2001/04/xmlenc#sha512"; 

        /// <summary>
        /// RSA signature method URIs paired with the digest URIs above.
        /// </summary>
        public static String SIGNATURE_ALGORITHM_URI_SHA1="http://www.w3.org/2000/09/xmldsig#rsa-sha1";
        public static String SIGNATURE_ALGORITHM_URI_SHA256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        public static String SIGNATURE_ALGORITHM_URI_SHA384 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
        public static String SIGNATURE_ALGORITHM_URI_SHA512 ="http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";


    }
}
