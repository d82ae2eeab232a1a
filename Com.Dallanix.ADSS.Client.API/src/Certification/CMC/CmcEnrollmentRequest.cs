using System;
using System.Text;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1;


namespace Com.Dallanix.ADSS.Client.API.Certification.CMC
{
    /// <summary>
    /// Class to create and parse CMC enrollment request.  
    /// </summary>
    public class CmcEnrollmentRequest
    {
        private byte[] m_byteCmcRequestStructure = null;
        private byte[] m_bytePkcs10 = null;
        private string m_strRequestMode;

        /// <summary>
        /// Constructs new CmcEnrollmentRequest object with the supplied parameters.
        /// </summary>
        /// <param name="a_bytePkcs10">PKCS#10 of the user as bytes</param>
        /// <param name="a_strRequestMode">Request type of the CMC request. Supported types are
        /// Full and Simple.</param>
        public CmcEnrollmentRequest(byte[] a_bytePkcs10,string a_strRequestMode)
        {
            m_bytePkcs10 = a_bytePkcs10;
            m_strRequestMode = a_strRequestMode;
        }

        /// <summary>
        /// Constructs new CmcEnrollmentRequest object with the supplied parameter.
        /// </summary>
        /// <param name="a_byteCmcRequestStructure">CmcRequestStructureFromFile as bytes.</param>
        public CmcEnrollmentRequest(byte[] a_byteCmcRequestStructure)
        {
            m_byteCmcRequestStructure = a_byteCmcRequestStructure;
            // Accepts either a full CMC structure or a bare PKCS#10; when no encapsulated PKI data
            // is found, the input is kept as the PKCS#10. No request mode is set on this path, so
            // GetEncoded returns the stored structure unchanged.
            DerSequence seqPkiData = null;
            try
            {
                seqPkiData = CmcUtil.GetEncapsulatedContentFromCms(m_byteCmcRequestStructure);
            }
            catch (InvalidCastException)
            {
                // A bare PKCS#10 is no CMS container, so it has no encapsulated PKI data.
            }

            if (seqPkiData != null)
            {
                ParsePkiDataForP10(seqPkiData);
            }
            else
            {
                m_bytePkcs10 = a_byteCmcRequestStructure;
            }
        }

        /// <summary>
        /// Method to create new CMC enrollment request.
        /// </summary>
        /// <returns>The CMC enrollment request as bytes</returns>
        public byte[] GetEncoded()
        {
            // Without a mode (the parsing constructor), the stored structure is returned unchanged.
            // A mode that is neither full nor simple leaves any earlier structure, or null, as the
            // result.
            if (m_bytePkcs10 != null && m_strRequestMode != null)
            {
                if (m_strRequestMode.ToUpper().Equals(Constant.FULL_MODE))
                {
                    m_byteCmcRequestStructure = CreateFullEnrollmentCmcRequest();
                }
                else if (m_strRequestMode.ToUpper().Equals(Constant.SIMPLE_MODE))
                {
                    m_byteCmcRequestStructure = CreateSimpleEnrollmentCmcRequest();
                }
            }
            return m_byteCmcRequestStructure;
        }
        
        /// <summary>
        /// Method to get the PKCS#10 contained in the CMC enrollment request.
        /// </summary>
        /// <returns> The PKCS#10 contained in the CMC enrollment request as bytes. </returns>
        public byte[] getPkcs10()
        {
            return m_bytePkcs10;
        }

        private void ParsePkiDataForP10(DerSequence a_seqPkiData)
        {
            // Walks a fixed layout: the second element of PKIData, then its first tagged request,
            // then element 1 of that request. Any other layout throws InvalidCastException or an
            // index error.
            DerSequence reqSeq = (DerSequence)a_seqPkiData.GetObjectAt(1);
            DerTaggedObject taggedObject = (DerTaggedObject)reqSeq.GetObjectAt(0);
            DerSequence reqSeqVal = (DerSequence)taggedObject.GetObject();
            DerInteger idInt = (DerInteger)reqSeqVal.GetObjectAt(0);
            DerSequence certReqMsgSeq = (DerSequence)reqSeqVal.GetObjectAt(1);
            m_bytePkcs10 = certReqMsgSeq.GetEncoded();
        }

        private DerSequence ConstructPkiData()
        {
            Asn1InputStream tempStream = null;
            DerSequence requestSequence = null;
            try
            {
                tempStream = new Asn1InputStream(m_bytePkcs10);
                requestSequence = (DerSequence)tempStream.ReadObject();
            }
            catch (InvalidCastException)
            {
                String p10String = Encoding.Default.GetString(m_bytePkcs10);
                p10String = p10String.Replace("-----BEGIN PKCS10-----", "").Replace("-----END PKCS10-----", "");
                byte[] pkcs10Decoded = Convert.FromBase64String(p10String);
                tempStream = new Asn1InputStream(pkcs10Decoded);
                requestSequence = (DerSequence)tempStream.ReadObject();
            }

            Asn1EncodableVector tempVector = new Asn1EncodableVector();
            // The body part ID is fixed at 1, with the PKCS#10 wrapped under tag [0].
            tempVector.Add(new Asn1Encodable[] { new DerInteger(1) });
            tempVector.Add(new Asn1Encodable[] { requestSequence });
            DerSequence dereTemp = new DerSequence(tempVector);
            DerTaggedObject derTagged = new DerTaggedObject(0, dereTemp);
            DerSequence dereSeq = new DerSequence(derTagged);
            Asn1EncodableVector pkiData = new Asn1EncodableVector();
            DerSequence derSeqPkiPayload = new DerSequence();
            // PKIData is built as four sequences in a fixed order: empty controls, the request,
            // empty content info and empty other messages. Reordering them changes the meaning of
            // the structure.
            pkiData.Add(new Asn1Encodable[] { derSeqPkiPayload });
            pkiData.Add(new Asn1Encodable[] { dereSeq });
            DerSequence withoutAttributes = new DerSequence();
            pkiData.Add(new Asn1Encodable[] { withoutAttributes });
            DerSequence noTaggedRequest = new DerSequence();
            pkiData.Add(new Asn1Encodable[] { noTaggedRequest });
            DerSequence result = new DerSequence(pkiData);
            return result;
        }

        /// <summary>
        /// Method to create Simple CMC enrollment request. 
        /// </summary>
        /// <returns>The simple CMC enrollment request as bytes</returns>
        private byte[] CreateSimpleEnrollmentCmcRequest()
        {
            // Simple mode sends the PKCS#10 exactly as supplied, PEM or DER, with no CMC wrapping.
            return m_bytePkcs10;
        }

        /// <summary>
        /// Method to create Full CMC enrollment request. 
        /// </summary>
        /// <returns>The full CMC enrollment request as bytes</returns>
        private byte[] CreateFullEnrollmentCmcRequest()
        {
            DerSequence innerSeqPkiData = ConstructPkiData();
            // This is the PKIData content type OID, so the server reads the encapsulated content
            // as a full CMC request.
            byte[] cmcRequestStructure = CmcUtil.AddPkiDataInCmc(innerSeqPkiData, "1.3.6.1.5.5.7.12.2");
            return cmcRequestStructure;
        }
     }

}
