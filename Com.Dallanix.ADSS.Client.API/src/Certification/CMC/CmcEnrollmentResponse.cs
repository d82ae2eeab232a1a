/*
 * Builds and parses the CMC response returned for a certificate enrollment. The byte constructor
 * asks CmcUtil for encapsulated content and, when it finds some, walks it to pull out the status,
 * any error text and the certificate sequence; otherwise the whole input is kept as the P7B. The
 * other two constructors store either a P7B with a request mode or a status with an error message.
 * GetEncoded later turns those fields into bytes: either the P7B as it is, or a body built by
 * ConstructPkiResponseBody and wrapped by CmcUtil.AddPkiDataInCmc. ParseResponseBodyStructure
 * reads exactly the nesting that ConstructPkiResponseBody writes, so the two must change together.
 */
using System;
using System.Security.Cryptography;
using System.Text;


using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Asn1.Pkcs;

using Org.BouncyCastle.X509;

using Org.BouncyCastle.Security;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1.Cmp;

using Com.Dallanix.ADSS.Client.API.Certification.CMC;

namespace Com.Dallanix.ADSS.Client.API.Certification.CMC
{
    public class CmcEnrollmentResponse
    {
        /// <summary>
        /// Encoded CMC response: the bytes given to the parsing constructor, or the result of the
        /// last GetEncoded call.
        /// </summary>
        private byte[] m_byteCmcResponseStructure;

        /// <summary>
        /// Certificate bytes; when a full response is built they must start with an ASN.1 sequence,
        /// because ConstructPkiResponseBody reads one object from them and casts it to DerSequence.
        /// </summary>
        private byte[] m_objP7b;

        /// <summary>
        /// Response status; ParseResponseBodyStructure reads error text only when this is non-zero.
        /// </summary>
        private int m_iStatus;
        private string m_strErrorMessage;
        /// <summary>
        /// Set only by the first constructor, and GetEncoded builds from the P7B only when it is
        /// non-null.
        /// </summary>
        private string m_strRequestMode;

        public CmcEnrollmentResponse(byte[] a_objP7b, string a_strRequestMode)
        {
            this.m_objP7b = a_objP7b;
            this.m_strRequestMode = a_strRequestMode;
        }

        /// <summary>
        /// Parses an existing response. A null from GetEncapsulatedContentFromCms is taken as a
        /// simple enrollment whose bytes are the P7B itself, so the status stays 0 and no message
        /// is set.
        /// </summary>
        public CmcEnrollmentResponse(byte[] a_byteCmcResponseStructure)
        {
            this.m_byteCmcResponseStructure = a_byteCmcResponseStructure;

            //Get The PKIResponseBody  
            DerSequence objSeqResponseBody = CmcUtil.GetEncapsulatedContentFromCms(
                this.m_byteCmcResponseStructure);


            //PKI Data Found
            if (objSeqResponseBody != null)
            {
                //Parse Response Body to get enrolled certificate
                ParseResponseBodyStructure(objSeqResponseBody);
            }
            else //SimpleEnrollment request
            {
                this.m_objP7b = a_byteCmcResponseStructure;
            }
        }

        /// <summary>
        /// Builds an error response; GetEncoded turns a non-empty message into a full response that
        /// carries this status and no certificate.
        /// </summary>
        public CmcEnrollmentResponse(int a_status, string a_strErrorMessage)
        {
            this.m_iStatus = a_status;
            this.m_strErrorMessage = a_strErrorMessage;
        }

        /// <summary>
        /// Returns the encoded response. The mode-based build runs first, and a non-empty error
        /// message then replaces that result with a full response, which still holds the
        /// certificate when a P7B is set. With neither a mode nor a message, the stored bytes come
        /// back unchanged: the parsed input, or null for the status/message constructor given an
        /// empty message.
        /// </summary>
        public byte[] GetEncoded()
        {
            if (this.m_objP7b != null && this.m_strRequestMode != null)
            {
                // Mode match ignores case; no mode (a parsed response) or any other mode leaves
                // the stored bytes unchanged.
                if (this.m_strRequestMode.ToUpper().Equals(Constant.FULL_MODE))
                {
                    this.m_byteCmcResponseStructure = CreateFullEnrollmentCmcResponse();
                }
                else if (this.m_strRequestMode.ToUpper().Equals(Constant.SIMPLE_MODE))
                {
                    this.m_byteCmcResponseStructure = CreateSimpleEnrollmentCmcResponse();
                }
            }
            //For Error Message
            if (this.m_strErrorMessage != null && !this.m_strErrorMessage.Equals(""))
            {
                this.m_byteCmcResponseStructure = CreateFullEnrollmentCmcResponse();
            }
            return this.m_byteCmcResponseStructure;
        }

        public byte[] GetP7b()
        {
            return m_objP7b;
        }

        public int GetStatus()
        {
            return this.m_iStatus;
        }

        public string GetErrorMessage()
        {
            return this.m_strErrorMessage;
        }

        /// <summary>
        /// Wraps the body built from the current status, message and P7B; the content type OID
        /// passed here differs from the one the revocation request uses.
        /// </summary>
        public byte[] CreateFullEnrollmentCmcResponse()
        {
            //Construct PkiResponse Body structure
            DerSequence objPkiResponseBodySequence = ConstructPkiResponseBody();

            //Add Pki Data structure to CMC and get the encoded bytes
            byte[] cmcResponse = CmcUtil.AddPkiDataInCmc(objPkiResponseBodySequence, "1.3.6.1.5.5.7.12.3");

            return cmcResponse;
        }


        /// <summary>
        /// Simple mode sends the certificate bytes with no CMC wrapping.
        /// </summary>
        public byte[] CreateSimpleEnrollmentCmcResponse()
        {
            return m_objP7b;
        }


        /// <summary>
        /// Walks body[0][0], the control attribute, down to its first value, the status info: index
        /// 0 is the status, index 1 a sequence led by an integer, index 2 the UTF8 error text.
        /// Body[1] holds the certificate entries, and only the first is read, a body part id
        /// followed by the certificate sequence. Input of any other shape makes a cast or an index
        /// throw.
        /// </summary>
        private void ParseResponseBodyStructure(DerSequence a_objSeqResponseBody)
        {
            //Seq1
            DerSequence objSeqControlSequence = (DerSequence)a_objSeqResponseBody[0];
            //Seq2
            DerSequence objSeqCert = (DerSequence)a_objSeqResponseBody[1];

            //Seq1Seq1
            DerSequence objSeqControlStatuInfoSeq = (DerSequence)objSeqControlSequence[0];
            //Seq11
            DerInteger objControlBodyPartId = (DerInteger)objSeqControlStatuInfoSeq[0];
            //Seq12
            DerObjectIdentifier objControlType = (DerObjectIdentifier)objSeqControlStatuInfoSeq[1];
            //Seq13
            DerSet objSetControlValArr = (DerSet)objSeqControlStatuInfoSeq[2];
            //Seq1131
            DerSequence objSeqControlStatus = (DerSequence)objSetControlValArr[0];

            DerInteger objControlStatus = (DerInteger)objSeqControlStatus[0];
            this.m_iStatus = objControlStatus.PositiveValue.IntValue;
            //Seq1131011
            DerSequence objSeqOtherInfo = (DerSequence)objSeqControlStatus[1];
            DerInteger objOtherType = (DerInteger)objSeqOtherInfo[0];
            // For a non-zero status the element at index 2 must be present and must be a UTF8
            // string.
            if (objControlStatus.PositiveValue.IntValue != 0)
            {
                DerUtf8String objErrorMessage = (DerUtf8String)objSeqControlStatus[2];//0 = Accepted
                m_strErrorMessage = objErrorMessage.GetString();
            }
            // An empty certificate sequence, which is what gets written for a response with no
            // P7B, leaves m_objP7b null.
            if (objSeqCert.Count > 0)
            {
                DerSequence objSeqEncapsualtedContent = (DerSequence)objSeqCert[0];
                DerInteger objFinalCertBodyPartId = (DerInteger)objSeqEncapsualtedContent[0];
                DerSequence objSeqCertificateSequence = (DerSequence)objSeqEncapsualtedContent[1];
                // Re-encoding gives the DER form of the sequence that ConstructPkiResponseBody
                // read from m_objP7b.
                this.m_objP7b = objSeqCertificateSequence.GetEncoded();
            }
        }

        //PkiResponse  
        private DerSequence ConstructPkiResponseBody()
        {
            // For status 0 with no message and a P7B this builds SEQ{ SEQ{ SEQ{1, control OID,
            // SET{ SEQ{0, SEQ{1}} }} }, SEQ{ SEQ{1, certificate} }, SEQ{} }. A message adds a UTF8
            // string after SEQ{1}, and a missing P7B leaves the middle sequence empty.
            Asn1EncodableVector objVector_A = new Asn1EncodableVector();

            //Step#1: BodyID =1Control Sequence=> control sequence with the statusinfoSequences sequence 

            //Seq1 Start
            //Seq11
            DerInteger objDerInteger = new DerInteger(this.m_iStatus);
            objVector_A.Add(objDerInteger);
            //Seq12
            DerInteger objDerInteger2 = new DerInteger(1);
            // The inner sequence holds body part id 1, the same id given to the control attribute
            // and to the certificate entry.
            DerSequence objDerSequence = new DerSequence(objDerInteger2);
            objVector_A.Add(objDerSequence);
            //12.01 Only when there is an error message
            if (this.m_strErrorMessage != null && !this.m_strErrorMessage.Equals(""))
            {
                // A null or empty message is left out, so the status info then has only two
                // elements.
                DerUtf8String objDerUtf8String = new DerUtf8String(m_strErrorMessage);
                objVector_A.Add(objDerUtf8String);
            }
            //Seq13
            DerSequence objSeqStatusInfoSeq = new DerSequence(objVector_A);
            //Seq1 End

            //Initiate TAGGED Sequence with the control sequence with the statusinfo sequence 
            Asn1EncodableVector objVector_Control = new Asn1EncodableVector();


            //Step#1 END


            //Step#2
            //Seq21
            DerInteger i = new DerInteger(1);
            objVector_Control.Add(i);
            //Seq22
            DerObjectIdentifier objDerObjectIdentifierControl = new DerObjectIdentifier("1.3.6.1.5.5.7.7.1");
            objVector_Control.Add(objDerObjectIdentifierControl);
            //Seq23
            DerSet objSetStatusInfoSeq = new DerSet(objSeqStatusInfoSeq);

            objVector_Control.Add(objSetStatusInfoSeq);
            //Seq24
            DerSequence objDerSequence2 = new DerSequence(objVector_Control);

            DerSequence objFinalCertBodyPartIDSequence = null;//Declared here to access in certificate response if condition
            if (this.m_objP7b != null)
            {
                //Seq31               
                Asn1InputStream objP7bAsn1Stream = new Asn1InputStream(this.m_objP7b);
                // Only the first ASN.1 object in m_objP7b is read; any bytes after it are not
                // used.
                DerSequence objCertificateSequence = (DerSequence)objP7bAsn1Stream.ReadObject();
                //Seq32
                Asn1EncodableVector objVector_CertificateSequence = new Asn1EncodableVector();
                DerInteger objCertBodyPartId = new DerInteger(1);
                objVector_CertificateSequence.Add(objCertBodyPartId);
                objVector_CertificateSequence.Add(objCertificateSequence);

                objFinalCertBodyPartIDSequence = new DerSequence(objVector_CertificateSequence);
            }
            //Seq33
            Asn1EncodableVector objVector_A2 = new Asn1EncodableVector();
            //Seq35
            DerSequence objControlSeqTagged = new DerSequence(objDerSequence2);
            // The control attribute is wrapped in its own sequence because the parser reads it as
            // body[0][0].
            objVector_A2.Add(objControlSeqTagged);

            //Seq36 and 37
            DerSequence objCertBodyPartIdSequence = null;
            if (objFinalCertBodyPartIDSequence != null)
            {
                objCertBodyPartIdSequence = new DerSequence(objFinalCertBodyPartIDSequence);
            }
            else
            {
                // Keeps three elements when there is no certificate, so body[1] still exists for
                // the parser.
                objCertBodyPartIdSequence = new DerSequence();
            }
            objVector_A2.Add(objCertBodyPartIdSequence);
            // The trailing empty sequence is written but never read back by
            // ParseResponseBodyStructure.
            DerSequence objSeqOtherMessage = new DerSequence();
            objVector_A2.Add(objSeqOtherMessage);
            //Step#2 END

            DerSequence objSeqResponseBody = new DerSequence(objVector_A2);
            return objSeqResponseBody;
        }
    }

}
