/*
 * Builds a request that asks the server to hash a document for a given user certificate, and turns
 * the reply into a DocumentHashingResponse. The document and certificate are held as bytes, and
 * profile attribute overrides collect in one Hashtable. In XML request mode, ToXML writes them
 * into a HashRequest XML document and caches it, while ToHTTP rebuilds a header-and-body message
 * on every call. Set the profile id and any overrides before the first ToXML call, because later
 * changes do not reach the cached document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using Com.Dallanix.ADSS.Client.API;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Signing;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing
{
    public class DocumentHashingRequest : Request
    {
        /// <summary>
        /// Public copies of the profile attribute ids. OverrideProfileAttribute and the XML writers
        /// compare keys against these, while ToHTTP compares against HTTPMessageConstants directly.
        /// </summary>
        public static string COMPANY_LOGO=HTTPMessageConstants.COMPANY_LOGO; 
        public static string CONTACT_INFO=HTTPMessageConstants.CONTACT_INFO; 
        public static string HAND_SIGNATURE=HTTPMessageConstants.HAND_SIGNATURE;
        public static string SIGNING_AREA=HTTPMessageConstants.SIGNING_AREA;
        public static string SIGNING_FIELD=HTTPMessageConstants.SIGNING_FIELD;
        public static string SIGNING_LOCATION=HTTPMessageConstants.SIGNING_LOCATION;
        public static string SIGNING_PAGE=HTTPMessageConstants.SIGNING_PAGE;
        public static string SIGNING_REASON=HTTPMessageConstants.SIGNING_REASON;                

        /// <summary>
        /// Written into the ProfileID attribute and the profile header; it stays null unless
        /// SetProfileId is called.
        /// </summary>
        private string m_strProfileId;

        /// <summary>
        /// Raw document bytes, Base64-encoded in the XML Document element and sent unencoded as the
        /// HTTP body.
        /// </summary>
        private byte[] m_byteDocToBeHashed;
        /// <summary>
        /// Encoded bytes of one user certificate, sent as the only X509Certificate in
        /// UserCertificateChain or as the chain header.
        /// </summary>
        private byte[] m_byteUserCertificate;

        /// <summary>
        /// Maps attribute id to override value: byte arrays under the company logo and hand
        /// signature ids, and strings under other ids when they are set through the string
        /// overload.
        /// </summary>
        private Hashtable m_htAttributesTBOverridden;

        /// <summary>
        /// Reads the whole document and certificate from the two paths through Util.ReadFile before
        /// any request is built.
        /// </summary>
        public DocumentHashingRequest(string a_strOriginatorId, string a_strFilePath, string a_strCertificatePath): base(a_strOriginatorId)
        {
            m_byteDocToBeHashed = Util.Util.ReadFile(a_strFilePath);
            m_byteUserCertificate = Util.Util.ReadFile(a_strCertificatePath);
            m_htAttributesTBOverridden = new Hashtable();
        }

        /// <summary>
        /// Keeps references to the caller's arrays, so changing them before serialization changes
        /// what is sent.
        /// </summary>
        public DocumentHashingRequest(string a_strOriginatorId, byte[] a_byteDocToBeHashed, byte[] a_byteUserCertificate): base (a_strOriginatorId)
        {
            m_byteDocToBeHashed = a_byteDocToBeHashed;
            m_byteUserCertificate = a_byteUserCertificate;
            m_htAttributesTBOverridden = new Hashtable();
        }

        public DocumentHashingRequest(string a_strOriginatorId, string a_strFilePath, byte[] a_byteUserCertificate) : base(a_strOriginatorId)
        {
            m_byteDocToBeHashed = Util.Util.ReadFile(a_strFilePath);
            m_byteUserCertificate = a_byteUserCertificate;
            m_htAttributesTBOverridden = new Hashtable();
        }

        /// <summary>
        /// GetRawCertData gives the certificate's encoded bytes, so a certificate object and a byte
        /// array end up stored the same way.
        /// </summary>
        public DocumentHashingRequest(string a_strOriginatorId, byte[] a_byteDocToBeHashed, X509Certificate a_objUserCertificate) : base(a_strOriginatorId)
        {
            m_byteDocToBeHashed = a_byteDocToBeHashed;
            m_byteUserCertificate = a_objUserCertificate.GetRawCertData();
            m_htAttributesTBOverridden = new Hashtable();
        }
        
        public void SetProfileId(string a_strProfileId)
        {
            m_strProfileId = a_strProfileId;
        }

        /// <summary>
        /// Hands the response-signing certificates held by the base request to the new response,
        /// which then parses the reply document itself.
        /// </summary>
        protected override API.Response ParseResponse(object a_objDocument)
        {
            DocumentHashingResponse response = new DocumentHashingResponse(m_objResponseSigningCertificates);
            response.Parse(a_objDocument);
            return response;
        }

        /// <summary>
        /// Error path: the response carries only the message and the exception, with no parsed
        /// content.
        /// </summary>
        protected override API.Response ParseResponse(String a_strErrorMessage, Exception ex)
        {
            return new DocumentHashingResponse(a_strErrorMessage, ex);
        }

        public override XmlDocument ToXML()
        {
            // A document built once is returned as is, so a profile id or overrides set after the
            // first call are ignored here.
            if (m_objRequestDoc != null)
            {
                return m_objRequestDoc;
            }

            // Only XML mode is supported; any other mode falls through to the exception at the
            // end.
            if (m_iRequestMode == Request.XML)
            {
                StringBuilder buff = new StringBuilder();

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                XmlWriter hashingRequest = XmlWriter.Create(buff, settings);

                // The declaration is written by hand and names UTF-8. The text goes into a
                // StringBuilder and is parsed back with LoadXml below.
                hashingRequest.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                // Root element in the signing protocol namespace under prefix ns3. Child elements
                // pass a null namespace with the ns3 prefix, so the prefix is looked up and they
                // land in this same namespace.
                hashingRequest.WriteStartElement("ns3", "HashRequest", "http://www.dallanix.com/products/adss/protocol/signing/xml");
                hashingRequest.WriteAttributeString("xmlns", null, null, "http://www.w3.org/2000/09/xmldsig#");                
                hashingRequest.WriteAttributeString("xmlns", "ns2", null, "http://www.docs.oasis-open.org/dss/oasis-dss-1.0-core-schema-cd-02.xsd");
                hashingRequest.WriteAttributeString("ProfileID", m_strProfileId);

                // Children follow a fixed order: Document, ProfileAttributes,
                // UserCertificateChain, OriginatorInfo.
                hashingRequest.WriteStartElement("ns3", "Document", null);
                // The whole document is Base64-encoded inline, so the XML text grows to about four
                // thirds of the document size; a null document array throws here.
                hashingRequest.WriteString(Convert.ToBase64String(m_byteDocToBeHashed, 0, m_byteDocToBeHashed.Length));
                hashingRequest.WriteFullEndElement();

                // Always writes a ProfileAttributes element, which is empty when nothing was
                // overridden.
                SetOverriddenProfileAttributes(hashingRequest);

                hashingRequest.WriteStartElement("ns3", "UserCertificateChain", null);
                hashingRequest.WriteStartElement("ns3", "X509Certificate", null);
                // A null certificate array throws here, whereas ToHTTP simply omits the chain
                // header.
                hashingRequest.WriteString(Convert.ToBase64String(m_byteUserCertificate, 0, m_byteUserCertificate.Length));
                hashingRequest.WriteEndElement();
                hashingRequest.WriteFullEndElement();


                hashingRequest.WriteStartElement("ns3", "OriginatorInfo", null);
                hashingRequest.WriteStartElement("ns3", "OriginatorID", null);
                hashingRequest.WriteString(m_strOriginatorId);
                hashingRequest.WriteEndElement();
                hashingRequest.WriteFullEndElement();

                // Closes the HashRequest root. Flush and Close must run before buff is read, or
                // LoadXml could see incomplete text.
                hashingRequest.WriteEndElement(); 
                hashingRequest.WriteEndDocument();
                hashingRequest.Flush();
                hashingRequest.Close();

                m_objRequestDoc = new XmlDocument();
                // Caches the parsed document in the base field checked at the top of this method.
                m_objRequestDoc.LoadXml(buff.ToString());
                return m_objRequestDoc;

            }
            throw new Exception("Document Hashing is not supported over DSS");
        }

        /// <summary>
        /// Builds a fresh message on each call from headers plus the raw document as body. Nothing
        /// is cached, unlike ToXML, so the current overrides are always included.
        /// </summary>
        protected internal override HTTPMessage ToHTTP()
        {
            HTTPMessage message = new HTTPMessage();
            message.SetHeader(HTTPMessageConstants.RESPOND_ADDRESS, m_strRespondAddress);
            message.SetHeader(HTTPMessageConstants.ORIGINATOR_ID, m_strOriginatorId);
            message.SetHeader(HTTPMessageConstants.PROFILE_ID, m_strProfileId);

            message.SetHeader(HTTPMessageConstants.REQUEST_ID, m_strRequestId);

            // Each override becomes its own header, keyed by the attribute id.
            if (m_htAttributesTBOverridden != null && m_htAttributesTBOverridden.Count > 0)
            {
                ICollection keys = m_htAttributesTBOverridden.Keys;
                foreach (string key in keys)
                {
                    // Logo and hand signature values hold bytes and are sent Base64-encoded; other
                    // values are sent as their ToString text.
                    if (key.Equals(HTTPMessageConstants.COMPANY_LOGO) || key.Equals(HTTPMessageConstants.HAND_SIGNATURE))
                    {
                        byte[] byteValue = (byte[])m_htAttributesTBOverridden[key];
                        message.SetHeader(key, Convert.ToBase64String(byteValue));
                    }
                    else
                    {
                        message.SetHeader(key, m_htAttributesTBOverridden[key].ToString());                    
                    }
                }
            }

            // No chain header is sent for a null certificate.
            if (m_byteUserCertificate != null)
            {
                String encodedCertificate = Convert.ToBase64String(m_byteUserCertificate);
                message.SetHeader(HTTPMessageConstants.USER_CERTIFICATE_CHAIN, encodedCertificate);
            }

            message.SetBody(m_byteDocToBeHashed);
            return message;
        }

        /// <summary>
        /// For the hand signature and company logo ids the value is a file path, and the file's
        /// bytes are stored instead; other ids store the string as given. Hashtable.Add throws on
        /// an id that is already present, so each id can be overridden only once per request.
        /// </summary>
        public void OverrideProfileAttribute(String a_strAttributeId, String a_strAttributeValue)
        {
            if (a_strAttributeId.Equals(HAND_SIGNATURE) || a_strAttributeId.Equals(COMPANY_LOGO))
            {                
                m_htAttributesTBOverridden.Add(a_strAttributeId, Util.Util.ReadFile(a_strAttributeValue));
                return;
            }

            m_htAttributesTBOverridden.Add(a_strAttributeId, a_strAttributeValue);            
        }

        /// <summary>
        /// Stores the bytes as given under any id, and throws on a repeated id like the string
        /// overload. SetOverriddenProfileAttributes Base64-encodes values only under the logo and
        /// hand signature ids and casts all others to string.
        /// </summary>
        public void OverrideProfileAttribute(string a_strAttributeId, byte[] a_byteAttributeValue)
        {            
            m_htAttributesTBOverridden.Add(a_strAttributeId, a_byteAttributeValue);
        }

        /// <summary>
        /// Writes one ProfileAttribute for each stored override inside ProfileAttributes. For
        /// example, overriding SIGNING_REASON with "Approved" yields an AttributeID holding the
        /// SIGNING_REASON id and an AttributeValue/StringValue holding Approved. Hashtable
        /// enumeration does not follow insertion order, so the attributes can appear in a different
        /// order from the override calls.
        /// </summary>
        private void SetOverriddenProfileAttributes(XmlWriter hashingRequest)
        {            
            string key;
            object value;
            ICollection keys=m_htAttributesTBOverridden.Keys;  
            hashingRequest.WriteStartElement("ns3", "ProfileAttributes", null);

            foreach (string attributeId in keys)
            {
                key = attributeId;
                value = m_htAttributesTBOverridden[attributeId];

                // Null and empty-string values are left out entirely; an empty byte array is not
                // equal to "" and is still written.
                if (value == null || value.Equals(""))
                {
                    continue;
                }

                // Image ids go out as Base64Value, and every other id as StringValue.
                if (key.Equals(HAND_SIGNATURE) || key.Equals(COMPANY_LOGO))
                {
                    hashingRequest.WriteStartElement("ns3", "ProfileAttribute", null);

                    hashingRequest.WriteStartElement("ns3", "AttributeID", null);
                    hashingRequest.WriteString(key);
                    hashingRequest.WriteEndElement();

                    hashingRequest.WriteStartElement("ns3", "AttributeValue", null);

                    hashingRequest.WriteStartElement("ns3", "Base64Value", null);
                    hashingRequest.WriteString(Convert.ToBase64String((byte[])value));
                    hashingRequest.WriteEndElement();

                    hashingRequest.WriteEndElement();

                    hashingRequest.WriteEndElement();

                }
                else
                {
                    hashingRequest.WriteStartElement("ns3", "ProfileAttribute", null);

                    hashingRequest.WriteStartElement("ns3", "AttributeID", null);
                    hashingRequest.WriteString(key);
                    hashingRequest.WriteEndElement();

                    hashingRequest.WriteStartElement("ns3", "AttributeValue", null);

                    hashingRequest.WriteStartElement("ns3", "StringValue", null);
                    hashingRequest.WriteString((string)value);
                    hashingRequest.WriteEndElement();

                    hashingRequest.WriteEndElement();

                    hashingRequest.WriteEndElement();

                }
            }
            // The full end tag keeps an explicit close even when no attribute was written.
            hashingRequest.WriteFullEndElement();
        }

        /// <summary>
        /// Writes a VisibleSignatureConfiguration block only when a signing field is overridden and
        /// at least one of reason, location, contact info, company logo or hand signature is too; a
        /// signing field alone writes nothing. Items follow a fixed order (contact info, location,
        /// reason, logo, hand signature), whatever order they were set in. For example, a field
        /// plus a reason gives policy GeneralPolicy, the FieldName and one SignatureReason item.
        /// </summary>
        private void SetVisibleSignatureConfiguration(XmlWriter SignDssRequest)
        {
            if (m_htAttributesTBOverridden.ContainsKey(SIGNING_FIELD))
            {
                if (m_htAttributesTBOverridden.ContainsKey(SIGNING_REASON) ||
                m_htAttributesTBOverridden.ContainsKey(SIGNING_LOCATION) ||
                m_htAttributesTBOverridden.ContainsKey(CONTACT_INFO) ||
                m_htAttributesTBOverridden.ContainsKey(COMPANY_LOGO) ||
                m_htAttributesTBOverridden.ContainsKey(HAND_SIGNATURE))
                {
                    SignDssRequest.WriteStartElement("ns3", "VisibleSignatureConfiguration", null);
                    SignDssRequest.WriteStartElement("ns3", "VisibleSignaturePolicy", null);
                    SignDssRequest.WriteString("GeneralPolicy");
                    SignDssRequest.WriteEndElement();

                    object attributeValue;

                    if (m_htAttributesTBOverridden.ContainsKey(SIGNING_FIELD))
                    {
                        attributeValue = m_htAttributesTBOverridden[SIGNING_FIELD];
                        SignDssRequest.WriteStartElement("ns3", "FieldName", null);
                        SignDssRequest.WriteString((string)attributeValue);
                        SignDssRequest.WriteEndElement();
                    }

                    // Each item below pairs an ItemName with an ItemValue whose xsi:type marks it
                    // as a string item or an image item.
                    SignDssRequest.WriteStartElement("ns3", "VisibleSignatureItemsConfiguration", null);

                    if (m_htAttributesTBOverridden.ContainsKey(CONTACT_INFO))
                    {
                        attributeValue = m_htAttributesTBOverridden[CONTACT_INFO];

                        SignDssRequest.WriteStartElement("ns3", "VisibleSignatureItem", null);

                        SignDssRequest.WriteStartElement("ns3", "ItemName", null);
                        SignDssRequest.WriteString("SignerContactInfo");
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteStartElement("ns3", "ItemValue", null);
                        SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                        SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");

                        // The text sits in an inner ItemValue element nested inside the typed
                        // outer one.
                        SignDssRequest.WriteStartElement("ns3", "ItemValue", null);
                        SignDssRequest.WriteString((string)attributeValue);
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();
                    }

                    if (m_htAttributesTBOverridden.ContainsKey(SIGNING_LOCATION))
                    {
                        attributeValue = m_htAttributesTBOverridden[SIGNING_LOCATION];

                        SignDssRequest.WriteStartElement("ns3", "VisibleSignatureItem", null);

                        SignDssRequest.WriteStartElement("ns3", "ItemName", null);
                        SignDssRequest.WriteString("SignatureProductionPlace");
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteStartElement("ns3", "ItemValue", null);
                        SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                        SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");

                        SignDssRequest.WriteStartElement("ns3", "ItemValue", null);
                        SignDssRequest.WriteString((string)attributeValue);
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();
                    }

                    if (m_htAttributesTBOverridden.ContainsKey(SIGNING_REASON))
                    {
                        attributeValue = m_htAttributesTBOverridden[SIGNING_REASON];

                        SignDssRequest.WriteStartElement("ns3", "VisibleSignatureItem", null);

                        SignDssRequest.WriteStartElement("ns3", "ItemName", null);
                        SignDssRequest.WriteString("SignatureReason");
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteStartElement("ns3", "ItemValue", null);
                        SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                        SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueStringType");

                        SignDssRequest.WriteStartElement("ns3", "ItemValue", null);
                        SignDssRequest.WriteString((string)attributeValue);
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();
                    }

                    // The company logo goes out under the item name CustomText as a Base64 image.
                    if (m_htAttributesTBOverridden.ContainsKey(COMPANY_LOGO))
                    {
                        attributeValue = m_htAttributesTBOverridden[COMPANY_LOGO];
                        SignDssRequest.WriteStartElement("ns3", "VisibleSignatureItem", null);

                        SignDssRequest.WriteStartElement("ns3", "ItemName", null);
                        SignDssRequest.WriteString("CustomText");
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteStartElement("ns3", "ItemValue", null);
                        SignDssRequest.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                        SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueImageType");

                        // Image data is Base64 of the stored bytes, so these ids must hold byte
                        // arrays, as OverrideProfileAttribute stores them.
                        SignDssRequest.WriteStartElement("Base64Data", null);
                        SignDssRequest.WriteString(Convert.ToBase64String((byte[])attributeValue));
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();
                    }

                    if (m_htAttributesTBOverridden.ContainsKey(HAND_SIGNATURE))
                    {
                        attributeValue = m_htAttributesTBOverridden[HAND_SIGNATURE];

                        SignDssRequest.WriteStartElement("ns3", "VisibleSignatureItem", null);

                        SignDssRequest.WriteStartElement("ns3", "ItemName", null);
                        SignDssRequest.WriteString("SignerImage");
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteStartElement("ns3", "ItemValue", null);
                        SignDssRequest.WriteAttributeString("xmlns", "xsi",null, "http://www.w3.org/2001/XMLSchema-instance");
                        
                        SignDssRequest.WriteAttributeString("xsi", "type", null, "ns3:ItemValueImageType");

                        SignDssRequest.WriteStartElement("Base64Data", null);
                        SignDssRequest.WriteString(Convert.ToBase64String((byte[])attributeValue));
                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();

                        SignDssRequest.WriteEndElement();
                    }                    
                    
                    // Closes VisibleSignatureItemsConfiguration, then
                    // VisibleSignatureConfiguration.
                    SignDssRequest.WriteEndElement();
                    SignDssRequest.WriteEndElement();
                }
            }
        }        
    }
}
