/*
 * Builds an XML digital signature, optionally with XAdES signed properties, in two calls around an
 * external signer. Setters first store the options. GetToBeSignedData then parses the input bytes,
 * digests either the whole document or the elements picked by an XPath filter, and assembles
 * SignedInfo. It returns either the canonical SignedInfo bytes or a DER DigestInfo over their
 * hash. GetSignature takes the raw signature value produced from those bytes and wraps SignedInfo,
 * the value, the certificate chain and any XAdES object into a ds:Signature. Both calls share the
 * parsed document, SignedInfo, XAdES object and random Id held in fields, so GetToBeSignedData
 * must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using System.Security.Cryptography;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Util;
using System.Security.Cryptography.Xml;
using System.IO;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using System.Numerics;

namespace Com.Dallanix.ADSS.Client.API.Signature
{
    public class ASC_XmlSignature
    {
        /// <summary>
        /// The digest name is compared case-insensitively against the signature constants. An
        /// unknown name falls back to SHA-256 in ComputeHash, GetDigestAlgorithmOID and
        /// GetDigestAlgorithmUri alike, so the hash, its OID and its URI stay consistent.
        /// </summary>
        private string m_strDigestAlgorithm = "SHA256";
        /// <summary>
        /// Tested with Contains against the XAdES constant, so any value that includes that text
        /// turns on the XAdES signed properties.
        /// </summary>
        private string m_strSignatureType = "XML";
        /// <summary>
        /// Only a case-insensitive match with the enveloping constant changes behaviour. Any other
        /// value, null included, takes the enveloped path, where the signature is appended inside
        /// the document's root.
        /// </summary>
        private string m_strSignatureMode = "ENVELOPED";
        /// <summary>
        /// Only "PSS", in any case, switches GetSignatureAlgorithmUri to the MGF1 URIs; every other
        /// value yields the PKCS#1 v1.5 RSA URIs.
        /// </summary>
        private string m_strSignaturePaddingScheme = "PKCS1";
        /// <summary>
        /// Parsed from the input in GetToBeSignedData. It is the owner document of every element
        /// built afterwards, including those GetSignature creates.
        /// </summary>
        private XmlDocument m_objDocSignature;
        /// <summary>
        /// Canonicalized in GetToBeSignedData and then moved unchanged into ds:Signature by
        /// GetSignature. Any change between the two calls would make the signed bytes differ from
        /// the serialized SignedInfo.
        /// </summary>
        private XmlElement m_objSignedInfo;
        /// <summary>
        /// ds:Object holding QualifyingProperties. It is set only by AddXadesElements and appended
        /// by GetSignature only when the signature type is XAdES.
        /// </summary>
        private XmlElement m_objXadesObject;
        /// <summary>
        /// The element whose content is digested: the document root in enveloped mode, or the
        /// ds:Object wrapper from EnvelopeDocument in enveloping mode.
        /// </summary>
        private XmlElement m_objDocElement;
        /// <summary>
        /// When true, GetToBeSignedData returns a DER DigestInfo of the SignedInfo hash instead of
        /// the canonical SignedInfo bytes.
        /// </summary>
        private bool m_bReturnHash;
        private byte[] m_byteArrData;
        private X509Certificate2 m_signerCert;
        private X509Certificate2Collection m_objSignerCertificateChain;
        private string m_strDocumentFormat;
        private string m_strCommitmentType;
        private string m_strCity;
        private string m_strStreetAddress;
        private string m_strStateOrProvince;
        private string m_strPostalCode;
        private string m_strCountryName;
        private string m_strSignerRole;
        private string m_strMimeTypeAttribute;
        /// <summary>
        /// Decimal text appended to the Id values of SignedInfo, the data Reference and
        /// SignedProperties, so references built in one run point at each other.
        /// </summary>
        private string m_strRandomId;
        private string m_strSamlAssertion;
        private string m_strSignaturePolicyOID;
        private string m_strSignaturePolicyURI;
        private string m_strSignaturePolicyUserNotice;
        private byte[] m_byteArrPolicyDocument;
        private byte[] m_byteArrComputedDTS;
        /// <summary>
        /// Comma-separated element names or XPath expressions. When non-empty, an XPath Filter 2.0
        /// intersect transform is added and only the matched nodes are digested.
        /// </summary>
        private string m_strSigningElementName;
        /// <summary>
        /// Trimmed and used as the ds:Object Id and the matching "#Id" reference URI in enveloping
        /// mode; blank or null means "object".
        /// </summary>
        private string m_strXmlObjectID;
        /// <summary>
        /// The bytes are only stored here. They are parsed in GetToBeSignedData, where input that
        /// is not well-formed XML makes XmlDocument.Load throw.
        /// </summary>
        public ASC_XmlSignature(byte[] a_byteArrData)
        {
            m_byteArrData = a_byteArrData;
        }
        public void SetDigestAlgorithm(string a_strDigestAlgorithm)
        {
            m_strDigestAlgorithm = a_strDigestAlgorithm;
        }
        public void SetSignatureType(string a_strSignatureType)
        {
            m_strSignatureType = a_strSignatureType;
        }
        public void SetSignaturePaddingScheme(string a_strSignaturePaddingScheme)
        {
            // A null or empty value resets to PKCS1 instead of storing it, so
            // GetSignatureAlgorithmUri always has a string to call Equals on.
            if (a_strSignaturePaddingScheme != null && !a_strSignaturePaddingScheme.Equals(""))
            {
                m_strSignaturePaddingScheme = a_strSignaturePaddingScheme;
            }
            else
            {
                m_strSignaturePaddingScheme = "PKCS1";
            }
        }
        public void SetSignerCertificateChain(X509Certificate2Collection a_objSignerCertificateChain)
        {
            m_objSignerCertificateChain = a_objSignerCertificateChain;
        }

        public void SetSignerCertificate(X509Certificate2 a_objSignerCertificate)
        {
            m_signerCert = a_objSignerCertificate;
        }
        public void SetSignatureMode(string a_strSignatureMode)
        {
            m_strSignatureMode = a_strSignatureMode;
        }
        /// <summary>
        /// Despite the method name, this sets whether GetToBeSignedData returns a DigestInfo (true)
        /// or the raw canonical SignedInfo (false).
        /// </summary>
        public void SetSignHash(bool a_bReturnHash)
        {
            m_bReturnHash = a_bReturnHash;
        }
        public void SetDocumentFormat(string a_strDocumentFormat)
        {
            m_strDocumentFormat = a_strDocumentFormat;
        }
        public void SetCommitmentType(string a_strCommitmentType)
        {
            m_strCommitmentType = a_strCommitmentType;
        }
        public void SetCity(string a_strCity)
        {
            m_strCity = a_strCity;
        }
        public void SetStreetAddress(string a_strStreetAddress)
        {
            m_strStreetAddress = a_strStreetAddress;
        }
        public void SetPostalCode(string a_strPostalCode)
        {
            m_strPostalCode = a_strPostalCode;
        }
        public void SetCountryName(string a_strCountryName)
        {
            m_strCountryName = a_strCountryName;
        }
        public void SetSignerRole(string a_strSignerRole)
        {
            m_strSignerRole = a_strSignerRole;
        }
        public void SetMimeTypeAttribute(string a_strMimeTypeAttribute)
        {
            m_strMimeTypeAttribute = a_strMimeTypeAttribute;
        }
        public void SetStateOrProvince(string a_strStateOrProvince)
        {
            m_strStateOrProvince = a_strStateOrProvince;
        }
        public Byte[] GetPolicyDocument()
        {
            return m_byteArrPolicyDocument;
        }
        /// <summary>
        /// The parameter shadows the field of the same name, hence the this. qualifier here and in
        /// the other policy setters.
        /// </summary>
        public void SetPolicyDocument(byte[] m_byteArrPolicyDocument)
        {
            this.m_byteArrPolicyDocument = m_byteArrPolicyDocument;
        }
        public string GetSignaturePolicyOID()
        {
            return m_strSignaturePolicyOID;
        }
        public void SetSignaturePolicyOID(string m_strSignaturePolicyOID)
        {
            this.m_strSignaturePolicyOID = m_strSignaturePolicyOID;
        }
        public string GetSignaturePolicyURI()
        {
            return m_strSignaturePolicyURI;
        }
        public void SetSignaturePolicyURI(string m_strSignaturePolicyURI)
        {
            this.m_strSignaturePolicyURI = m_strSignaturePolicyURI;
        }
        /// <summary>
        /// Returns the X509Certificate2 passed to SetSignerCertificate, typed as its base class.
        /// </summary>
        public X509Certificate GetSignerCertificate()
        {
            return m_signerCert;
        }
        public string GetSignaturePolicyUserNotice()
        {
            return m_strSignaturePolicyUserNotice;
        }
        public void SetSignaturePolicyUserNotice(string m_strSignaturePolicyUserNotice)
        {
            this.m_strSignaturePolicyUserNotice = m_strSignaturePolicyUserNotice;
        }
        public void SetSigningElementName(String a_strSigningElementName)
        {
            m_strSigningElementName = a_strSigningElementName;
        }

        public void SetXmlObjectID(string a_strXmlObjectID)
        {
            m_strXmlObjectID = a_strXmlObjectID;
        }

        public void SetSamlAssertion(string a_strSamlAssertion)
        {
            m_strSamlAssertion = a_strSamlAssertion;
        }

        /// <summary>
        /// Each call reparses the input and regenerates the random Id, so the SignedInfo it returns
        /// belongs only to the state of this call. It returns null when signing element names are
        /// set but select no nodes, or when those nodes serialize to zero bytes.
        /// </summary>
        public byte[] GetToBeSignedData()
        {
            byte[] byteToBeSignedData = null;
            // The length argument does not affect the result's length; see CreateRandomNumber.
            m_strRandomId = CreateRandomNumber(14);
            MemoryStream msData = new MemoryStream(m_byteArrData);
            m_objDocSignature = new XmlDocument();
            m_objDocSignature.Load(msData);
            msData.Close();
            // In enveloping mode the original root is moved into a ds:Object, and that wrapper is
            // what gets digested and later embedded.
            if (m_strSignatureMode != null && m_strSignatureMode.Equals(Asc_SignatureConstants.SIGNATURE_MODE_ENVELOPING, StringComparison.InvariantCultureIgnoreCase))
            {
                m_objDocElement = EnvelopeDocument();
            }
            else
            {
                m_objDocElement = m_objDocSignature.DocumentElement;
            }
            // Default digest input is the canonical form of the whole element. The Signature
            // element is not in the tree yet, so in enveloped mode these bytes match what the
            // enveloped-signature transform leaves for a verifier.
            byte[] bDigestValue = CanonicalizeXml(m_objDocElement);
            XmlElement objTransform = m_objDocSignature.CreateElement("ds", "Transform", SignedXml.XmlDsigNamespaceUrl);
            // The declared transform follows the mode: exclusive C14N for the enveloping object,
            // and the enveloped-signature transform otherwise.
            if (m_strSignatureMode != null && m_strSignatureMode.Equals(Asc_SignatureConstants.SIGNATURE_MODE_ENVELOPING, StringComparison.InvariantCultureIgnoreCase))
            {
                objTransform.SetAttribute("Algorithm", "http://www.w3.org/2001/10/xml-exc-c14n#");
            }
            else
            {
                objTransform.SetAttribute("Algorithm", "http://www.w3.org/2000/09/xmldsig#enveloped-signature");
            }
            XmlElement xpathTransform = null;
            // Example: "Invoice, /a/b" gives the expression "//Invoice|/a/b" through
            // GetFinalXPath. The same expression is written into the Filter 2.0 XPath element and
            // used to select the nodes digested here.
            if (m_strSigningElementName != null && !m_strSigningElementName.Equals(""))
            {
                xpathTransform = m_objDocSignature.CreateElement("ds", "Transform", SignedXml.XmlDsigNamespaceUrl);
                xpathTransform.SetAttribute("Algorithm", "http://www.w3.org/2002/06/xmldsig-filter2");
                XmlElement objXPathElement = m_objDocSignature.CreateElement("XPath", "http://www.w3.org/2002/06/xmldsig-filter2");
                objXPathElement.SetAttribute("Filter", "intersect");
                string finalXPath = GetFinalXPath(m_strSigningElementName);
                objXPathElement.InnerText = finalXPath;
                xpathTransform.AppendChild(objXPathElement);
                // Prefixes are resolved with every namespace declared anywhere in the document.
                // The default namespace is bound to the prefix "DEFAULT", so elements in it are
                // written as DEFAULT:name in the expression.
                XmlNodeList objNodeListToBeSigned = m_objDocSignature.SelectNodes(finalXPath, GetAllNamespaces(m_objDocSignature));
                // No matching nodes means there is nothing to sign, so null is returned before any
                // SignedInfo is built.
                if (objNodeListToBeSigned == null || objNodeListToBeSigned.Count <= 0)
                {
                    return null;
                }
                // With a filter, the digest input becomes the UTF-8 of the matched nodes'
                // OuterXml, concatenated in the order SelectNodes returns them, instead of the
                // canonical root.
                bDigestValue = ConvertToByteArray(objNodeListToBeSigned);
                if (bDigestValue != null && bDigestValue.Length <= 0) 
                {
                    return null;
                }
            }

            // The mode transform comes first and the XPath filter second; verifiers apply
            // transforms in this order.
            XmlElement objTransforms = m_objDocSignature.CreateElement("ds", "Transforms", SignedXml.XmlDsigNamespaceUrl);
            objTransforms.AppendChild(objTransform);
            if (xpathTransform != null) 
            {
                objTransforms.AppendChild(xpathTransform);
            }

            XmlElement objDigestMethod = m_objDocSignature.CreateElement("ds", "DigestMethod", SignedXml.XmlDsigNamespaceUrl);
            // The same digest algorithm name drives the URI here and the hash in GetEncodedHash,
            // so the two always name the same function.
            objDigestMethod.SetAttribute("Algorithm", GetDigestAlgorithmUri());
            XmlElement objDigestValue = m_objDocSignature.CreateElement("ds", "DigestValue", SignedXml.XmlDsigNamespaceUrl);
            objDigestValue.InnerText = GetEncodedHash(bDigestValue);
            XmlElement objReference = m_objDocSignature.CreateElement("ds", "Reference", SignedXml.XmlDsigNamespaceUrl);
            // The enveloping URI uses the same trimmed value and the same "object" fallback as
            // EnvelopeDocument, so "#id" resolves to that ds:Object.
            if (m_strSignatureMode != null && m_strSignatureMode.Equals(Asc_SignatureConstants.SIGNATURE_MODE_ENVELOPING, StringComparison.InvariantCultureIgnoreCase))
            {
                if(m_strXmlObjectID != null && !m_strXmlObjectID.Trim().Equals(""))
                {
                    objReference.SetAttribute("URI", "#" + m_strXmlObjectID.Trim());
                }
                else
                {
                    objReference.SetAttribute("URI", "#object");
                }
            }
            else
            {
                // An empty URI references the whole containing document. The Id is what
                // DataObjectFormat's ObjectReference points to.
                objReference.SetAttribute("URI", "");
                objReference.SetAttribute("Id", "SignedDataObject_" + m_strRandomId);
            }
            objReference.AppendChild(objTransforms);
            objReference.AppendChild(objDigestMethod);
            objReference.AppendChild(objDigestValue);
            // The XAdES reference must exist before SignedInfo is assembled, because its digest
            // covers the finished SignedProperties. The call also fills m_objXadesObject for
            // GetSignature.
            XmlElement objXadesReference = null;
            if (m_strSignatureType != null && m_strSignatureType.Contains(Asc_SignatureConstants.SIGNATURE_TYPE_XADES))
            {
                objXadesReference = AddXadesElements();
            }
            XmlElement objSignatureMethod = m_objDocSignature.CreateElement("ds", "SignatureMethod", SignedXml.XmlDsigNamespaceUrl);
            objSignatureMethod.SetAttribute("Algorithm", GetSignatureAlgorithmUri());
            XmlElement objCanonicalizationMethod = m_objDocSignature.CreateElement("ds", "CanonicalizationMethod", SignedXml.XmlDsigNamespaceUrl);
            objCanonicalizationMethod.SetAttribute("Algorithm", "http://www.w3.org/2001/10/xml-exc-c14n#");
            // Children are appended in the order the XML signature schema requires:
            // CanonicalizationMethod, SignatureMethod, then the Reference elements.
            m_objSignedInfo = m_objDocSignature.CreateElement("ds", "SignedInfo", SignedXml.XmlDsigNamespaceUrl);
            m_objSignedInfo.SetAttribute("Id", "SignedInfo_" + m_strRandomId);
            m_objSignedInfo.AppendChild(objCanonicalizationMethod);
            m_objSignedInfo.AppendChild(objSignatureMethod);
            m_objSignedInfo.AppendChild(objReference);
            if (objXadesReference != null)
            {
                m_objSignedInfo.AppendChild(objXadesReference);
            }
            // These canonical bytes are exactly what the external signer must sign, either
            // directly or through the DigestInfo below.
            byte[] byteSignedInfo = CanonicalizeXml(m_objSignedInfo);
            if (m_bReturnHash)
            {
                // The DigestInfo is the ASN.1 SEQUENCE of the digest AlgorithmIdentifier and the
                // hash as an OCTET STRING, the structure an RSA PKCS#1 v1.5 signer signs. With
                // SHA-256 it carries a 32-byte hash.
                byte[] hashtobesigned = ComputeHash(byteSignedInfo);
                DigestInfo digestInfo = new DigestInfo(AlgorithmIdentifier.GetInstance(GetDigestAlgorithmOID()), hashtobesigned);
                byteToBeSignedData = digestInfo.GetDerEncoded();
            }
            else
            {
                byteToBeSignedData = byteSignedInfo;
            }
            return byteToBeSignedData;
        }
        /// <summary>
        /// Expects the raw signature over the bytes from GetToBeSignedData and stores it
        /// base64-encoded. Calling this first leaves m_objDocSignature null, so CreateElement
        /// fails.
        /// </summary>
        public byte[] GetSignature(byte[] a_bytePkcs1Signature)
        {
            byte[] byteSignedData = null;
            String strSignatureValue = Convert.ToBase64String(a_bytePkcs1Signature);
            XmlElement objSignatureValue = m_objDocSignature.CreateElement("ds", "SignatureValue", SignedXml.XmlDsigNamespaceUrl);
            objSignatureValue.SetAttribute("Id", "SignatureValue");
            objSignatureValue.InnerText = strSignatureValue;
            XmlElement objX509Data = m_objDocSignature.CreateElement("ds", "X509Data", SignedXml.XmlDsigNamespaceUrl);
            // Each chain certificate is added in collection order as base64 DER. With no chain
            // set, KeyInfo holds an empty X509Data.
            if (m_objSignerCertificateChain != null)
            {
                X509Certificate2Enumerator objCertChain = m_objSignerCertificateChain.GetEnumerator();
                while (objCertChain.MoveNext())
                {
                    X509Certificate2 x509SignerCert = objCertChain.Current;
                    XmlElement objX509Certificate = m_objDocSignature.CreateElement("ds", "X509Certificate", SignedXml.XmlDsigNamespaceUrl);
                    objX509Certificate.InnerText = Convert.ToBase64String(x509SignerCert.GetRawCertData());
                    objX509Data.AppendChild(objX509Certificate);
                }
            }
            XmlElement objKeyInfo = m_objDocSignature.CreateElement("ds", "KeyInfo", SignedXml.XmlDsigNamespaceUrl);
            objKeyInfo.AppendChild(objX509Data);
            // The Signature children follow schema order: SignedInfo, SignatureValue, KeyInfo,
            // then the optional Object elements.
            XmlElement objSignature = m_objDocSignature.CreateElement("ds", "Signature", SignedXml.XmlDsigNamespaceUrl);
            objSignature.SetAttribute("Id", "signature");
            objSignature.AppendChild(m_objSignedInfo);
            objSignature.AppendChild(objSignatureValue);
            objSignature.AppendChild(objKeyInfo);
            if (m_strSignatureType != null && m_strSignatureType.Contains(Asc_SignatureConstants.SIGNATURE_TYPE_XADES))
            {
                objSignature.AppendChild(m_objXadesObject);
            }
            // Enveloping output is the Signature element alone, carrying the original content in
            // its last ds:Object. Enveloped output is the whole document with Signature as the
            // root's last child.
            if (m_strSignatureMode != null && m_strSignatureMode.Equals(Asc_SignatureConstants.SIGNATURE_MODE_ENVELOPING, StringComparison.InvariantCultureIgnoreCase))
            {
                objSignature.AppendChild(m_objDocElement);
                byteSignedData = Encoding.UTF8.GetBytes(objSignature.OuterXml);
            }
            else
            {
                m_objDocSignature.DocumentElement.AppendChild(objSignature);
                byteSignedData = Encoding.UTF8.GetBytes(m_objDocSignature.OuterXml);
            }
            return byteSignedData;
        }
        /// <summary>
        /// Builds QualifyingProperties/SignedProperties, canonicalizes and digests
        /// SignedProperties, and returns a Reference of type SignedProperties pointing at it. It
        /// reads m_strRandomId, so it must run after GetToBeSignedData has set it.
        /// </summary>
        private XmlElement AddXadesElements()
        {
            XmlElement objXadesReference = null;
            /*Initialize SignedProperties element
             * ------------------------------------*/
            XmlElement objSignedProperties = m_objDocSignature.CreateElement("xades", "SignedProperties", "http://uri.etsi.org/01903/v1.3.2#");

            /*Adding SignedSignatureProperties element*/
            XmlElement objSignedSignatureProperties = m_objDocSignature.CreateElement("xades", "SignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");

            /*Adding SigningTime element*/
            XmlElement objSigningTime = AddSigningTime(m_objDocSignature);

            /*Adding SigningCertificate element*/
            XmlElement objSigningCertificate = AddSigningCertificate(m_objDocSignature);

            /*add mandatory elements to SignedSignatureProperties */
            objSignedSignatureProperties.AppendChild(objSigningTime);
            // SigningTime and SigningCertificateV2 are always present. The optional production
            // place, signer role and policy follow in that fixed order.
            objSignedSignatureProperties.AppendChild(objSigningCertificate);

            // Any non-null field triggers the element, but empty strings are dropped inside it. A
            // city of "" alone therefore produces an empty SignatureProductionPlaceV2.
            if (m_strCity != null || m_strStreetAddress != null || m_strCountryName != null || m_strPostalCode != null || m_strStateOrProvince != null)
            {
                objSignedSignatureProperties.AppendChild(AddSignatureProductionPlace(m_objDocSignature));
            }

            if (m_strSignerRole != null || m_strSamlAssertion != null)
            {
                objSignedSignatureProperties.AppendChild(AddSignerRole(m_objDocSignature));
            }

            // Any of the three triggers AddSignaturePolicy, which throws unless policy document
            // bytes are set, even when only a URI or notice is given.
            if (m_strSignaturePolicyOID != null || m_strSignaturePolicyURI != null || m_strSignaturePolicyUserNotice != null)
            {
                objSignedSignatureProperties.AppendChild(AddSignaturePolicy(m_objDocSignature));
            }

            /* Adding SignedDataObjectProperties element */
            XmlElement objSignedDataObjectProperties = m_objDocSignature.CreateElement("xades", "SignedDataObjectProperties", "http://uri.etsi.org/01903/v1.3.2#");

            // DataObjectFormat is built when a format or MIME type is set. Its parent is attached
            // below only when a document format or commitment type is set.
            if (m_strDocumentFormat != null || m_strMimeTypeAttribute != null)
            {
                objSignedDataObjectProperties.AppendChild(AddDocumentFormat(m_objDocSignature));
            }
            if (m_strCommitmentType != null)
            {
                objSignedDataObjectProperties.AppendChild(AddCommitmentType(m_objDocSignature));
            }
            objSignedDataObjectProperties.Prefix = "xades";

            //Adding SignedProperties element 
            objSignedProperties.SetAttribute("Id", "SignedProperties_" + m_strRandomId);
            objSignedProperties.AppendChild(objSignedSignatureProperties);
            // A MIME type on its own therefore does not put SignedDataObjectProperties into the
            // output.
            if (m_strDocumentFormat != null || m_strCommitmentType != null)
            {
                objSignedProperties.AppendChild(objSignedDataObjectProperties);
            }

            /*Adding QualifyingProperties element*/
            XmlElement objQualifyingProperties = m_objDocSignature.CreateElement("xades", "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
            objQualifyingProperties.SetAttribute("Target", "#Signature");
            objQualifyingProperties.AppendChild(objSignedProperties);

            m_objXadesObject = m_objDocSignature.CreateElement("ds", "Object", SignedXml.XmlDsigNamespaceUrl);
            m_objXadesObject.AppendChild(objQualifyingProperties);

            // The digest covers SignedProperties with all children already attached. Anything
            // added to it later would change its canonical bytes and break this reference.
            byte[] byteSignedPropertyRef = CanonicalizeXml(objSignedProperties);

            XmlElement objTransform = m_objDocSignature.CreateElement("ds", "Transform", SignedXml.XmlDsigNamespaceUrl);
            objTransform.SetAttribute("Algorithm", "http://www.w3.org/2001/10/xml-exc-c14n#");
            XmlElement objTransforms = m_objDocSignature.CreateElement("ds", "Transforms", SignedXml.XmlDsigNamespaceUrl);
            objTransforms.AppendChild(objTransform);
          
            XmlElement objDigestMethod = m_objDocSignature.CreateElement("ds", "DigestMethod", SignedXml.XmlDsigNamespaceUrl);
            objDigestMethod.SetAttribute("Algorithm", GetDigestAlgorithmUri());
            
            XmlElement objDigestValue = m_objDocSignature.CreateElement("ds", "DigestValue", SignedXml.XmlDsigNamespaceUrl);
            objDigestValue.InnerText = GetEncodedHash(byteSignedPropertyRef);

            /*Adding Reference element*/
            objXadesReference = m_objDocSignature.CreateElement("ds", "Reference", SignedXml.XmlDsigNamespaceUrl);
            // The URI and SignedProperties' Id are both built from the random Id, so the reference
            // resolves inside the same signature.
            objXadesReference.SetAttribute("Id", "SignedProperties-Reference_" + m_strRandomId);
            objXadesReference.SetAttribute("Type", "http://uri.etsi.org/01903#SignedProperties");
            objXadesReference.SetAttribute("URI", "#SignedProperties_" + m_strRandomId);
            objXadesReference.AppendChild(objTransforms);
            objXadesReference.AppendChild(objDigestMethod);
            objXadesReference.AppendChild(objDigestValue);
            return objXadesReference;
        }

        /// <summary>
        /// Returns the decimal text of a non-negative Random.Next value. The generator is seeded
        /// with the current clock millisecond, so the result depends only on that 0–999 value; the
        /// byte buffer does not feed the result.
        /// </summary>
        private static string CreateRandomNumber(int a_iLength)
        {
            Random objRandom = new Random(DateTime.Now.Millisecond);
            byte[] bytearray = new byte[a_iLength];
            objRandom.NextBytes(bytearray);
            return objRandom.Next().ToString();
        }
        private XmlElement AddSigningTime(XmlDocument a_objDocument)
        {
            // UTC with whole seconds in the form YYYY-MM-DDThh:mm:ssZ. For example, hour 7, minute
            // 5 and second 0 render as "07:05:00".
            System.DateTime signingDate = DateTime.UtcNow;
            String strSigningTime = signingDate.Year + "-" + PatchZeros(signingDate.Month) + "-" + PatchZeros(signingDate.Day)
                        + "T" + PatchZeros(signingDate.Hour) + ":" + PatchZeros(signingDate.Minute) + ":" + PatchZeros(signingDate.Second) + "Z";
            XmlElement objSigningTime = a_objDocument.CreateElement("xades", "SigningTime", "http://uri.etsi.org/01903/v1.3.2#");
            objSigningTime.InnerText = strSigningTime;
            return objSigningTime;
        }
        /// <summary>
        /// CertDigest is the configured hash of the signer certificate's DER bytes. IssuerSerialV2
        /// is base64 DER of a SEQUENCE holding a GeneralNames SEQUENCE with the issuer directory
        /// name and the serial INTEGER. SetSignerCertificate must be called before this runs.
        /// </summary>
        private XmlElement AddSigningCertificate(XmlDocument a_objDocument)
        {
            XmlElement objDigestMethod = a_objDocument.CreateElement("ds", "DigestMethod", SignedXml.XmlDsigNamespaceUrl);
            objDigestMethod.SetAttribute("Algorithm", GetDigestAlgorithmUri());
            XmlElement objDigestValue = a_objDocument.CreateElement("ds", "DigestValue", SignedXml.XmlDsigNamespaceUrl);
            objDigestValue.InnerText = GetEncodedHash(m_signerCert.GetRawCertData());
            XmlElement objCertDigest = a_objDocument.CreateElement("xades", "CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
            objCertDigest.AppendChild(objDigestMethod);
            objCertDigest.AppendChild(objDigestValue);

            // X509Certificate2.SerialNumber is hex text, hence the HexNumber parse before encoding
            // it as an INTEGER.
            System.Numerics.BigInteger serialNumber = BigInteger.Parse(m_signerCert.SerialNumber, NumberStyles.HexNumber);
            string issuerName = m_signerCert.IssuerName.Name;
            GeneralName generalName = new GeneralName(GeneralName.DirectoryName, issuerName);
            Asn1EncodableVector objAsn1EncodableVector = new Asn1EncodableVector();
            objAsn1EncodableVector.Add(new DerSequence(generalName));
            objAsn1EncodableVector.Add(new DerInteger(serialNumber.ToByteArray()));
            Asn1Sequence objIssuerSerialV2 = new DerSequence(objAsn1EncodableVector);

            XmlElement objIssuerSerialElement = a_objDocument.CreateElement("xades", "IssuerSerialV2", "http://uri.etsi.org/01903/v1.3.2#");
            objIssuerSerialElement.InnerText = Convert.ToBase64String(objIssuerSerialV2.GetDerEncoded());

            XmlElement objCert = a_objDocument.CreateElement("xades", "Cert", "http://uri.etsi.org/01903/v1.3.2#");
            objCert.AppendChild(objCertDigest);
            objCert.AppendChild(objIssuerSerialElement);

            XmlElement objSigningCertificate = a_objDocument.CreateElement("xades", "SigningCertificateV2", "http://uri.etsi.org/01903/v1.3.2#");
            objSigningCertificate.AppendChild(objCert);

            return objSigningCertificate;
        }

        /// <summary>
        /// All five elements are created, but only non-empty values are appended, in the fixed
        /// order City, StreetAddress, StateOrProvince, PostalCode, CountryName.
        /// </summary>
        private XmlElement AddSignatureProductionPlace(XmlDocument a_objDocument)
        {
            XmlElement objCityElement = a_objDocument.CreateElement("xades", "City", "http://uri.etsi.org/01903/v1.3.2#");
            objCityElement.InnerText = m_strCity;

            XmlElement objStreetAddress = a_objDocument.CreateElement("xades", "StreetAddress", "http://uri.etsi.org/01903/v1.3.2#");
            objStreetAddress.InnerText = m_strStreetAddress;

            XmlElement objStateOrProvinceElement = a_objDocument.CreateElement("xades", "StateOrProvince", "http://uri.etsi.org/01903/v1.3.2#");
            objStateOrProvinceElement.InnerText = m_strStateOrProvince;

            XmlElement objPostalCodeElement = a_objDocument.CreateElement("xades", "PostalCode", "http://uri.etsi.org/01903/v1.3.2#");
            objPostalCodeElement.InnerText = m_strPostalCode;

            XmlElement objCountryNameElement = a_objDocument.CreateElement("xades", "CountryName", "http://uri.etsi.org/01903/v1.3.2#");
            objCountryNameElement.InnerText = m_strCountryName;

            XmlElement objSignatureProductionPlaceElement = a_objDocument.CreateElement("xades", "SignatureProductionPlaceV2", "http://uri.etsi.org/01903/v1.3.2#");
            if (!String.IsNullOrEmpty(m_strCity))
            {
                objSignatureProductionPlaceElement.AppendChild(objCityElement);
            }
            if (!string.IsNullOrEmpty(m_strStreetAddress))
            {
                objSignatureProductionPlaceElement.AppendChild(objStreetAddress);
            }
            if (!String.IsNullOrEmpty(m_strStateOrProvince))
            {
                objSignatureProductionPlaceElement.AppendChild(objStateOrProvinceElement);
            }
            if (!String.IsNullOrEmpty(m_strPostalCode))
            {
                objSignatureProductionPlaceElement.AppendChild(objPostalCodeElement);
            }
            if (!string.IsNullOrEmpty(m_strCountryName))
            {
                objSignatureProductionPlaceElement.AppendChild(objCountryNameElement);
            }

            return objSignatureProductionPlaceElement;
        }
        private XmlElement AddDocumentFormat(XmlDocument a_objDocument)
        {

            XmlElement objMimeType = a_objDocument.CreateElement("xades", "MimeType", "http://uri.etsi.org/01903/v1.3.2#");
            objMimeType.InnerText = m_strMimeTypeAttribute;
            XmlElement objDescription = a_objDocument.CreateElement("xades", "Description", "http://uri.etsi.org/01903/v1.3.2#");
            objDescription.InnerText = m_strDocumentFormat;
            XmlElement objDataObjectFormat = a_objDocument.CreateElement("xades", "DataObjectFormat", "http://uri.etsi.org/01903/v1.3.2#");
            objDataObjectFormat.SetAttribute("ObjectReference", "#SignedDataObject_" + m_strRandomId);
            // Description precedes MimeType, and each is added only when its value is non-null.
            if (m_strDocumentFormat != null)
            {
                objDataObjectFormat.AppendChild(objDescription);
            }
            if (m_strMimeTypeAttribute != null)
            {
                objDataObjectFormat.AppendChild(objMimeType);
            }

            return objDataObjectFormat;
        }
        private XmlElement AddCommitmentType(XmlDocument a_objDocument)
        {
            XmlElement objCommitmentTypeId = a_objDocument.CreateElement("xades", "Identifier", "http://uri.etsi.org/01903/v1.3.2#");
            // The caller's text becomes the commitment Identifier. ObjectReference carries the
            // fixed text "data".
            objCommitmentTypeId.InnerText = m_strCommitmentType;
            XmlElement objCommitmentTypeIDElement = a_objDocument.CreateElement("xades", "CommitmentTypeId", "http://uri.etsi.org/01903/v1.3.2#");
            objCommitmentTypeIDElement.AppendChild(objCommitmentTypeId);

            XmlElement objObjectReference = a_objDocument.CreateElement("xades", "ObjectReference", "http://uri.etsi.org/01903/v1.3.2#");
            objObjectReference.InnerText = "data";
            XmlElement objCommitmentTypeIndicationElement = a_objDocument.CreateElement("xades", "CommitmentTypeIndication", "http://uri.etsi.org/01903/v1.3.2#");
            objCommitmentTypeIndicationElement.AppendChild(objCommitmentTypeIDElement);
            objCommitmentTypeIndicationElement.AppendChild(objObjectReference);

            return objCommitmentTypeIndicationElement;
        }
        /// <summary>
        /// Builds SignerRoleV2 with ClaimedRoles when a role is set and SignedAssertions when an
        /// assertion is set. InnerText escapes markup, so the assertion is stored as text rather
        /// than as child XML elements.
        /// </summary>
        private XmlElement AddSignerRole(XmlDocument a_objDocument)
        {
            XmlElement objClaimedRole = a_objDocument.CreateElement("xades", "ClaimedRole", "http://uri.etsi.org/01903/v1.3.2#");
            objClaimedRole.InnerText = m_strSignerRole;
            XmlElement objClaimedRolesElement = a_objDocument.CreateElement("xades", "ClaimedRoles", "http://uri.etsi.org/01903/v1.3.2#");
            objClaimedRolesElement.AppendChild(objClaimedRole);
            XmlElement objSignedAssertionsElement = null;
            XmlElement objSignerRoleV2Element = a_objDocument.CreateElement("xades", "SignerRoleV2", "http://uri.etsi.org/01903/v1.3.2#");
            if (m_strSignerRole != null)
            {
                objSignerRoleV2Element.AppendChild(objClaimedRolesElement);
            }
            if (m_strSamlAssertion != null)
            {
                XmlElement objSamlAssertion = a_objDocument.CreateElement("xades", "SignedAssertion", "http://uri.etsi.org/01903/v1.3.2#");
                objSamlAssertion.InnerText = m_strSamlAssertion;
                objSignedAssertionsElement = a_objDocument.CreateElement("xades", "SignedAssertions", "http://uri.etsi.org/01903/v1.3.2#");
                objSignedAssertionsElement.AppendChild(objSamlAssertion);
                objSignerRoleV2Element.AppendChild(objSignedAssertionsElement);
            }

            return objSignerRoleV2Element;
        }
        private XmlElement AddSignaturePolicy(XmlDocument a_objDocument)
        {
            // These elements are created from "xades:" qualified names without a namespace URI
            // argument, so they carry the prefix with an empty namespace URI, unlike the ds:
            // children created with an explicit namespace.
            XmlElement objSignaturePolicyIdentifier = a_objDocument.CreateElement("xades:SignaturePolicyIdentifier");
            XmlElement objSignaturePolicyIdElement = a_objDocument.CreateElement("xades:SignaturePolicyId");
            XmlElement objSigPolicyIdElement = a_objDocument.CreateElement("xades:SigPolicyId");
            XmlElement objIdentifier = a_objDocument.CreateElement("xades:Identifier");
            objIdentifier.InnerText = m_strSignaturePolicyOID;
            objSigPolicyIdElement.AppendChild(objIdentifier);
            objSignaturePolicyIdElement.AppendChild(objSigPolicyIdElement);
            // The policy document's hash goes into SigPolicyHash. Without policy bytes the
            // exception stops GetToBeSignedData, and no SignedInfo is produced.
            if (m_byteArrPolicyDocument != null && m_byteArrPolicyDocument.Length > 0)
            {
                XmlElement objSigHashIdentifier = a_objDocument.CreateElement("xades:SigPolicyHash");
                XmlElement objDigestMethod = a_objDocument.CreateElement("ds", "DigestMethod", SignedXml.XmlDsigNamespaceUrl);
                objDigestMethod.SetAttribute("Algorithm", GetDigestAlgorithmUri());
                objSigHashIdentifier.AppendChild(objDigestMethod);
                XmlElement objDigestValue = a_objDocument.CreateElement("ds", "DigestValue", SignedXml.XmlDsigNamespaceUrl);
                objDigestValue.InnerText = GetEncodedHash(m_byteArrPolicyDocument);
                objSigHashIdentifier.AppendChild(objDigestValue);
                objSignaturePolicyIdElement.AppendChild(objSigHashIdentifier);
            }
            else
            {
                throw new Exception("Failed to find signature policy file");
            }
            // The container is added when either value is non-null, but each qualifier only when
            // non-empty, so empty strings leave an empty SigPolicyQualifiers.
            if (m_strSignaturePolicyURI != null || m_strSignaturePolicyUserNotice != null)
            {
                XmlElement objSigPolicyQualifiers = a_objDocument.CreateElement("xades:SigPolicyQualifiers");
                if (!string.IsNullOrEmpty(m_strSignaturePolicyURI))
                {
                    XmlElement objSigPolicyQualifier = a_objDocument.CreateElement("xades:SigPolicyQualifier");
                    XmlElement objSpUri = a_objDocument.CreateElement("xades:SPURI");
                    objSpUri.InnerText = m_strSignaturePolicyURI;
                    objSigPolicyQualifier.AppendChild(objSpUri);
                    objSigPolicyQualifiers.AppendChild(objSigPolicyQualifier);
                }
                if (!string.IsNullOrEmpty(m_strSignaturePolicyUserNotice))
                {
                    XmlElement objSigPolicyQualifier = a_objDocument.CreateElement("xades:SigPolicyQualifier");
                    XmlElement objSpUserNotice = a_objDocument.CreateElement("xades:SPUserNotice");
                    XmlElement objExplicitText = a_objDocument.CreateElement("xades:ExplicitText");
                    objExplicitText.InnerText = m_strSignaturePolicyUserNotice;
                    objSpUserNotice.AppendChild(objExplicitText);
                    objSigPolicyQualifier.AppendChild(objSpUserNotice);
                    objSigPolicyQualifiers.AppendChild(objSigPolicyQualifier);
                }
                objSignaturePolicyIdElement.AppendChild(objSigPolicyQualifiers);
            }
            objSignaturePolicyIdentifier.AppendChild(objSignaturePolicyIdElement);
            return objSignaturePolicyIdentifier;
        }
        /// <summary>
        /// XmlDsigC14NTransform produces inclusive canonical XML without comments from a document
        /// built around the element. For a Stream request GetOutput returns a MemoryStream, which
        /// the cast relies on.
        /// </summary>
        private byte[] CanonicalizeXml(XmlElement xmlElement)
        {
            XmlDsigC14NTransform transform = new XmlDsigC14NTransform();
            transform.LoadInput(Util.Util.CreateDocument(xmlElement));
            MemoryStream stream = (MemoryStream)transform.GetOutput(typeof(Stream));
            return stream.ToArray();
        }
        /// <summary>
        /// AppendChild on an existing node removes it from its parent, so the document is left
        /// without a root element. The wrapper stays outside the tree until GetSignature appends it
        /// to Signature.
        /// </summary>
        private XmlElement EnvelopeDocument()
        {
            XmlElement objRoot = m_objDocSignature.CreateElement("ds", "Object", SignedXml.XmlDsigNamespaceUrl);
            if (m_strXmlObjectID != null && !m_strXmlObjectID.Trim().Equals(""))
            {
                objRoot.SetAttribute("Id", m_strXmlObjectID.Trim());
            }
            else
            {
                objRoot.SetAttribute("Id", "object");
            }
            objRoot.AppendChild(m_objDocSignature.DocumentElement);
            return objRoot;
        }
        /// <summary>
        /// The hash is 20 bytes for SHA-1, 32 for SHA-256, 48 for SHA-384 and 64 for SHA-512.
        /// Unknown names use SHA-256, matching the URI and OID fallbacks.
        /// </summary>
        private byte[] ComputeHash(byte[] a_byteDataToBeHashed)
        {
            byte[] hashValue = null;
            if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA1, StringComparison.InvariantCultureIgnoreCase))
            {
                SHA1 sha = new SHA1Managed();
                hashValue = sha.ComputeHash(a_byteDataToBeHashed);
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA256, StringComparison.InvariantCultureIgnoreCase))
            {
                SHA256 sha = new SHA256Managed();
                hashValue = sha.ComputeHash(a_byteDataToBeHashed);
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA384, StringComparison.InvariantCultureIgnoreCase))
            {
                SHA384 sha = new SHA384Managed();
                hashValue = sha.ComputeHash(a_byteDataToBeHashed);
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA512, StringComparison.InvariantCultureIgnoreCase))
            {
                SHA512 sha = new SHA512Managed();
                hashValue = sha.ComputeHash(a_byteDataToBeHashed);
            }
            else
            {
                SHA256 sha = new SHA256Managed();
                hashValue = sha.ComputeHash(a_byteDataToBeHashed);
            }
            return hashValue;
        }
        /// <summary>
        /// Returns the base64 text of ComputeHash's result. A 32-byte SHA-256 hash, for example,
        /// becomes 44 characters.
        /// </summary>
        private string GetEncodedHash(byte[] a_byteDataToBeHashed)
        {
            String encodedHash = null;
            byte[] hashValue = ComputeHash(a_byteDataToBeHashed);
            if (hashValue != null)
            {
                encodedHash = Convert.ToBase64String(hashValue);
            }
            return encodedHash;
        }
        /// <summary>
        /// Follows the same branches and fallback as ComputeHash, so the DigestInfo algorithm
        /// identifier names the hash it wraps.
        /// </summary>
        private string GetDigestAlgorithmOID()
        {
            if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA1, StringComparison.InvariantCultureIgnoreCase))
            {
                return Asc_SignatureConstants.DIGEST_ALGORITHM_OID_SHA1;
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA256, StringComparison.InvariantCultureIgnoreCase))
            {
                return Asc_SignatureConstants.DIGEST_ALGORITHM_OID_SHA256;
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA384, StringComparison.InvariantCultureIgnoreCase))
            {
                return Asc_SignatureConstants.DIGEST_ALGORITHM_OID_SHA384;
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA512, StringComparison.InvariantCultureIgnoreCase))
            {
                return Asc_SignatureConstants.DIGEST_ALGORITHM_OID_SHA512;
            }
            else
            {
                return Asc_SignatureConstants.DIGEST_ALGORITHM_OID_SHA256;
            }
        }
        /// <summary>
        /// The parameter shadows the field of the same name. The mapping and the SHA-256 fallback
        /// mirror GetDigestAlgorithmOID.
        /// </summary>
        private string GetSignatureAlgorithmOID(string m_strDigestAlgorithm)
        {
            if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA1, StringComparison.InvariantCultureIgnoreCase))
            {
                return Asc_SignatureConstants.SIGNATURE_ALGORITHM_OID_SHA1;
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA256, StringComparison.InvariantCultureIgnoreCase))
            {
                return Asc_SignatureConstants.SIGNATURE_ALGORITHM_OID_SHA256;
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA384, StringComparison.InvariantCultureIgnoreCase))
            {
                return Asc_SignatureConstants.SIGNATURE_ALGORITHM_OID_SHA384;
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA512, StringComparison.InvariantCultureIgnoreCase))
            {
                return Asc_SignatureConstants.SIGNATURE_ALGORITHM_OID_SHA512;
            }
            else
            {
                return Asc_SignatureConstants.SIGNATURE_ALGORITHM_OID_SHA256;
            }
        }
        /// <summary>
        /// Maps the digest name to the DigestMethod URI written in each Reference,
        /// SigningCertificate and policy hash; unknown names give the SHA-256 URI.
        /// </summary>
        private string GetDigestAlgorithmUri()
        {
            if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA1, StringComparison.InvariantCultureIgnoreCase))
            {
                return "http://www.w3.org/2000/09/xmldsig#sha1";
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA256, StringComparison.InvariantCultureIgnoreCase))
            {
                return "http://www.w3.org/2001/04/xmlenc#sha256";
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA384, StringComparison.InvariantCultureIgnoreCase))
            {
                return "http://www.w3.org/2001/04/xmldsig-more#sha384";
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA512, StringComparison.InvariantCultureIgnoreCase))
            {
                return "http://www.w3.org/2001/04/xmlenc#sha512";
            }
            else
            {
                return "http://www.w3.org/2001/04/xmlenc#sha256";
            }
        }
        /// <summary>
        /// Combines digest and padding. For example, "sha384" with "pss" yields the sha384-rsa-MGF1
        /// URI. An unknown digest gives rsa-sha256 whatever the padding.
        /// </summary>
        private string GetSignatureAlgorithmUri()
        {
            if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA1, StringComparison.InvariantCultureIgnoreCase))
            {

                if (m_strSignaturePaddingScheme.Equals("PSS", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1";
                }
                else
                {
                    return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                }
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA256, StringComparison.InvariantCultureIgnoreCase))
            {
                if (m_strSignaturePaddingScheme.Equals("PSS", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1";
                }
                else
                {
                    return "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                }
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA384, StringComparison.InvariantCultureIgnoreCase))
            {
                if (m_strSignaturePaddingScheme.Equals("PSS", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1";
                }
                else
                {
                    return "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
                }
            }
            else if (m_strDigestAlgorithm.Equals(Asc_SignatureConstants.DIGEST_ALGORITHM_SHA512, StringComparison.InvariantCultureIgnoreCase))
            {
                if (m_strSignaturePaddingScheme.Equals("PSS", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1";
                }
                else
                {
                    return "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
                }
            }
            else
            {
                return "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            }
        }
        /// <summary>
        /// Pads to two digits: 0 becomes "00", 7 becomes "07" and 12 stays "12". A negative value
        /// returns an empty string; the date and time parts passed here are never negative.
        /// </summary>
        private string PatchZeros(int value)
        {
            String strValue = "";
            if (value == 0)
            {
                strValue = "00";
            }
            else if (value <= 9 && value >= 1)
            {
                strValue = "0" + value;
            }
            else if (value > 9)
            {
                strValue = value.ToString();
            }
            return strValue;
        }
        /// <summary>
        /// Splits on commas, trims, skips blank items and joins the rest with "|". An item that
        /// does not start with "/" gets "//" prepended. Any item starting with "/" contains a
        /// non-alphanumeric character, so the second test never adds a prefix. "Invoice, /a/b ,,"
        /// gives "//Invoice|/a/b"; all-blank input gives null.
        /// </summary>
        private string GetFinalXPath(string a_strSigningExpression)
        {
            string finalXPath = null;
            if (a_strSigningExpression != null && !a_strSigningExpression.Equals(""))
            {
                string[] arrXPath = a_strSigningExpression.Split(',');
                foreach (string xpath in arrXPath)
                {
                    string _xpath = xpath.Trim();
                    if (!_xpath.Equals(""))
                    {
                        if (!_xpath.StartsWith("/") || (!_xpath.StartsWith("//") && !IsStringContainsSpecialChar(_xpath)))
                        {
                            _xpath = "//" + _xpath;
                        }
                        if (finalXPath != null)
                        {
                            finalXPath = finalXPath + "|" + _xpath;
                        }
                        else
                        {
                            finalXPath = _xpath;
                        }
                    }
                }
            }
            return finalXPath;
        }
        private static XmlNamespaceManager GetAllNamespaces(XmlDocument xDoc)
        {
            // Walks every element and registers the namespaces each declares locally. XPath 1.0
            // unprefixed names match only elements in no namespace, so the default namespace needs
            // the substitute prefix.
            XmlNamespaceManager nsManager = new XmlNamespaceManager(xDoc.NameTable);
            IDictionary<string, string> namespaces = null;
            System.Xml.XPath.XPathNavigator nav = xDoc.CreateNavigator();
            while (nav.MoveToFollowing(System.Xml.XPath.XPathNodeType.Element))
            {
                namespaces = nav.GetNamespacesInScope(XmlNamespaceScope.Local);
                foreach (KeyValuePair<string, string> kvp in namespaces)
                {
                    string name = kvp.Key;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = "DEFAULT";
                    }
                    nsManager.AddNamespace(name, kvp.Value);
                }
            }
            return nsManager;
        }
        /// <summary>
        /// True when any character falls outside ASCII letters and digits, for example "/", ":",
        /// "_" or a space.
        /// </summary>
        private bool IsStringContainsSpecialChar(string a_strSigningExpression)
        {
            var regexItem = new System.Text.RegularExpressions.Regex("[^A-Za-z0-9]");
            return regexItem.IsMatch(a_strSigningExpression);
        }
        /// <summary>
        /// Serializes each node with OuterXml and concatenates the results without
        /// canonicalization. For example, nodes &lt;a/&gt; and &lt;b&gt;x&lt;/b&gt; give "&lt;a
        /// /&gt;&lt;b&gt;x&lt;/b&gt;", whose UTF-8 bytes are what the data digest covers.
        /// </summary>
        private byte[] ConvertToByteArray(XmlNodeList a_xmlNodeList)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter stringWriter = new StringWriter(sb);
            for (int i = 0; i < a_xmlNodeList.Count; i++)
            {
                XmlNode node = a_xmlNodeList.Item(i);
                stringWriter.Write(node.OuterXml);
            }
            byte[] data = System.Text.Encoding.UTF8.GetBytes(stringWriter.ToString());
            return data;
        }
    }
}
