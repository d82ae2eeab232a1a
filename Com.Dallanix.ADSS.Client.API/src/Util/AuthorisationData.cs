using System;
using System.Xml;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using RalleNia;
using System.IO.Packaging;

namespace Com.Dallanix.ADSS.Client.API.Util
{
	/* Provides method(s) to generate IM to be submitted to ADSS Server for Authorisation */
    public class AuthorisationData
    {
        public static readonly int CONTENT_TYPE_HASH = 1;
        public static readonly int CONTENT_TYPE_DOCUMENT = 2;

        public static readonly string HASH_ALGO_SHA1 = "SHA1";
        public static readonly string HASH_ALGO_SHA224 = "SHA224";
        public static readonly string HASH_ALGO_SHA256 = "SHA256";
        public static readonly string HASH_ALGO_SHA384 = "SHA384";
        public static readonly string HASH_ALGO_SHA512 = "SHA512";

        private int m_iContentType;

        private ArrayList m_metaData;
        private string m_strOriginatorId;
        private string m_strHashAlgorithm = HASH_ALGO_SHA1;
        private string m_strValidFrom;
        private string m_strValidTo;
        private ArrayList m_listOfData = new ArrayList();

		/* Class Constructor : 
        * @param a_strOrigniatorId, originator id of the user for which authorisation data is generated
	    * @param a_strValidFrom, Date from which the Authorisation Request is valid
        * @param a_strValidTo, Date to which the authorisation request is valid
        * */        
        public AuthorisationData(string a_strOrigniatorId, string a_strValidFrom, string a_strValidTo)
        {
            m_strOriginatorId = a_strOrigniatorId;
            m_strValidFrom = a_strValidFrom;
            m_strValidTo = a_strValidTo;
        }
        
        /* Class Constructor : 
        * @param a_strOriginatorId, originator id of the user for which authorisation data is generated
        * @param a_arrData, Document/Hash for which the user is going to grant authorisation
        * @param a_iContentType, Whether its a hash or document 
        * */
        public AuthorisationData(string a_strOrigniatorId, byte[] a_arrData, int a_iContentType)
        {
            m_strOriginatorId = a_strOrigniatorId;
            m_listOfData.Add(a_arrData);
            m_iContentType = a_iContentType;
        }
        
        /* Class Constructor : 
        * @param a_strOriginatorId, originator id of the user for which authorisation data is generated
        * @param a_strFilePath, Document/Hash  file path for which the user is going to grant authorisation 
        * @param a_iContentType, Whether its a hash or document 
        * */
        public AuthorisationData(string a_strOrigniatorId, String a_strFilePath, int a_iContentType)
        {
            m_strOriginatorId = a_strOrigniatorId;
            m_listOfData.Add(Com.Dallanix.ADSS.Client.API.Util.Util.ReadFile(a_strFilePath));
            m_iContentType = a_iContentType;
        }
        
        /* Class Constructor : 
        * @param a_strOriginatorId, originator id of the user for which authorisation data is generated
        * @param a_objStream, Document/Hash stream for which the user is going to grant authorisation
        * @param a_iContentType, Whether its a hash or document 
        * */
        public AuthorisationData(string a_strOrigniatorId, Stream a_objStream, int a_iContentType)
        {
            m_strOriginatorId = a_strOrigniatorId;
            m_listOfData.Add(Com.Dallanix.ADSS.Client.API.Util.Util.ReadStream(a_objStream));
            m_iContentType = a_iContentType;
        }

		/* To include a Document/hash to be included in Authorisation Data 
	    * @param a_arrData, document/hash */
        public void AddDocument(byte[] a_arrData)
        {
            m_listOfData.Add(a_arrData);
        }

		/* To include a Document/hash to be included in Authorisation Data 
        * @param a_strFilePath, file which contains document/hash */
        public void AddDocument(String a_strFilePath)
        {
            AddDocument(Com.Dallanix.ADSS.Client.API.Util.Util.ReadFile(a_strFilePath));
        }

		/* To include a Document/hash to be included in Authorisation Data
        * @param a_objStream, stream which contains document/hash */
        public void AddDocument(Stream a_objStream)
        {
            AddDocument(Com.Dallanix.ADSS.Client.API.Util.Util.ReadStream(a_objStream));
        }

		/* To include some MetaData to be included in Authorisation Data */
        public void AddMetaDataElement(String a_strKey, String a_strValue)
        {
            if (m_metaData == null)
            {
                m_metaData = new ArrayList();
            }
            m_metaData.Add(new MetaDataElement(a_strKey, a_strValue));
        }

		/* To set the hash algorithm to be used to compute the hash of document */
	    public void SetHashAlgorithm (String a_strHashAlgorithm)
        {
            m_strHashAlgorithm = a_strHashAlgorithm;
        }
        
        /* To generate Authorisation Data */
        public byte[] GetAuthorisationData()
        {
            XmlDocument authorisationData = Com.Dallanix.ADSS.Client.API.Util.Util.CreateXmlDocument();
            XmlText textNode = null;

            XmlElement root = authorisationData.CreateElement("AuthorisationData");
            authorisationData.AppendChild(root);

            XmlElement originatorId = authorisationData.CreateElement("OriginatorID");
            textNode = authorisationData.CreateTextNode(m_strOriginatorId);
            originatorId.AppendChild(textNode);
            root.AppendChild(originatorId);

            XmlElement metaData = authorisationData.CreateElement("MetaData");
            if (m_metaData != null)
            {
                for (int i = 0; i < m_metaData.Count; i++)
                {
                    XmlElement element = authorisationData.CreateElement(((MetaDataElement)m_metaData[i]).GetElementName());
                    MetaDataElement element2 = (MetaDataElement)m_metaData[i];
                    textNode = authorisationData.CreateTextNode(element2.GetElementValue());
                    element.AppendChild(textNode);
                    metaData.AppendChild(element);
                }
            }
            root.AppendChild(metaData);

            if (m_listOfData != null && m_listOfData.Count > 0)
            {
                XmlElement m_documentDigest = authorisationData.CreateElement("DocumentDigest");
                XmlElement m_DigestMethod = authorisationData.CreateElement("DigestMethod");
                textNode = authorisationData.CreateTextNode(m_strHashAlgorithm);
                m_DigestMethod.AppendChild(textNode);
                m_documentDigest.AppendChild(m_DigestMethod);

                XmlElement m_DigestValue = authorisationData.CreateElement("DigestValue");
                
                string m_documentDigestValue = "";
                if (m_listOfData != null)
                {
                    for (int i = 0; i < m_listOfData.Count; i++)
                    {
                        m_documentDigestValue += GetDigestValue((byte[]) m_listOfData[i]);
                    }
                }
                textNode = authorisationData.CreateTextNode(m_documentDigestValue);
                m_DigestValue.AppendChild(textNode);
                m_documentDigest.AppendChild(m_DigestValue);
                root.AppendChild(m_documentDigest);
            }
            if (m_strValidFrom != null || m_strValidTo != null)
            {
                XmlElement m_ValidityPeriod = authorisationData.CreateElement("ValidityPeriod");

                if (m_strValidFrom != null && !m_strValidFrom.Equals(""))
                {
                    XmlElement m_ValidFrom = authorisationData.CreateElement("ValidFrom");
                    textNode = authorisationData.CreateTextNode(m_strValidFrom);
                    m_ValidFrom.AppendChild(textNode);
                    m_ValidityPeriod.AppendChild(m_ValidFrom);
                }

                if (m_strValidTo != null && !m_strValidTo.Equals(""))
                {
                    XmlElement m_ValidTo = authorisationData.CreateElement("ValidTo");
                    textNode = authorisationData.CreateTextNode(m_strValidTo);
                    m_ValidTo.AppendChild(textNode);
                    m_ValidityPeriod.AppendChild(m_ValidTo);
                }
                root.AppendChild(m_ValidityPeriod);
            }
            return Com.Dallanix.ADSS.Client.API.Util.Util.XmlToByte(authorisationData);
        }

        public void PublishAuthorisationData(String a_strFilePath)
        {
            Com.Dallanix.ADSS.Client.API.Util.Util.WriteToFile(GetAuthorisationData(), a_strFilePath);
        }

        public void PublishAuthorisationData(Stream a_objStream)
        {
            Com.Dallanix.ADSS.Client.API.Util.Util.WriteToStream(GetAuthorisationData(), a_objStream);
        }

        private String GetDigestValue(byte[] a_arrData)
        {
            String strDigest = "";
            if (m_iContentType == CONTENT_TYPE_HASH)
            {
                strDigest = Com.Dallanix.ADSS.Client.API.Util.Util.Encode(a_arrData);
            }
            else
            {
                MemoryStream objInputStream = new MemoryStream(a_arrData);
                Byte[] arrDigest = ComputeHash(m_strHashAlgorithm, objInputStream);
                objInputStream.Close();

                strDigest = Com.Dallanix.ADSS.Client.API.Util.Util.Encode(arrDigest);
            }
            return strDigest;
        }

        public Byte[] ComputeHash(String a_strHashAlgo, Stream a_objStream)
        {
            Byte[] arrDigest = null;

            if (a_strHashAlgo.ToUpper().Equals(HASH_ALGO_SHA1.ToUpper()))
            {
                SHA1 objMessageDigest = System.Security.Cryptography.SHA1.Create();
                arrDigest = objMessageDigest.ComputeHash(a_objStream);
            }
            else if (a_strHashAlgo.ToUpper().Equals(HASH_ALGO_SHA224.ToUpper()))
            {
                // The framework has no SHA-224, so BouncyCastle computes it.
                arrDigest = Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA-224", Com.Dallanix.ADSS.Client.API.Util.Util.ReadStreamBytes(a_objStream));
            }
            else if (a_strHashAlgo.ToUpper().Equals(HASH_ALGO_SHA256.ToUpper()))
            {
                SHA256 objMessageDigest = System.Security.Cryptography.SHA256.Create();
                arrDigest = objMessageDigest.ComputeHash(a_objStream);
            }
            else if (a_strHashAlgo.ToUpper().Equals(HASH_ALGO_SHA384.ToUpper()))
            {
                SHA384 objMessageDigest = System.Security.Cryptography.SHA384.Create();
                arrDigest = objMessageDigest.ComputeHash(a_objStream);
            }
            else if (a_strHashAlgo.ToUpper().Equals(HASH_ALGO_SHA512.ToUpper()))
            {
                SHA512 objMessageDigest = System.Security.Cryptography.SHA512.Create();
                arrDigest = objMessageDigest.ComputeHash(a_objStream);
            }
            else
            {
                SHA1 objMessageDigest = System.Security.Cryptography.SHA1.Create();
                arrDigest = objMessageDigest.ComputeHash(a_objStream);
            }
            return arrDigest;
        }

		/* returns originator Id */
	    public String GetOriginatorId ()
        {
            return m_strOriginatorId;
        }
        
        /* To reset the originator id */
        public void SetOriginatorId(String a_strOriginatorId)
        {
            m_strOriginatorId = a_strOriginatorId;
        }
        
        /* returns the date from which the Authorisation Request is valid */
        public String GetValidFrom()
        {
            return m_strValidFrom;
        }
        /* To reset the Valid From date */
        public void SetValidFrom(String a_strValidFrom)
        {
            m_strValidFrom = a_strValidFrom;
        }
        
        /* returns the date to which the Authorisation Request is valid */
        public String GetValidTo()
        {
            return m_strValidTo;
        }
        
        /* To reset the Valid To date */
        public void SetValidTo(String a_strValidTo)
        {
            m_strValidTo = a_strValidTo;
        }
    }
}
