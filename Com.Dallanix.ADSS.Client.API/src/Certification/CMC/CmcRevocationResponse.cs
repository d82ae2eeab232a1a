/*
 * Builds and parses the CMC response to a revocation request, which carries only a status and an
 * optional error message. The integer constructors hold values for GetEncoded, which always
 * rebuilds the body in ConstructPkiResponseBody and wraps it through CmcUtil.AddPkiDataInCmc. The
 * byte constructor unwraps the content with CmcUtil.GetEncapsulatedContentFromCms and reads the
 * status info back in ParseRevResponseBodyStructure. The body has the same layout as an enrollment
 * response with no certificate.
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

namespace Com.Dallanix.ADSS.Client.API.Certification.CMC
{
    public class CmcRevocationResponse
    {
        private int m_iStatus;
        private string m_strErrorMessage;

        /// <summary>
        /// The input bytes, or the result of the last GetEncoded call.
        /// </summary>
        private byte[] m_byteCmcRevocationResponseStructure;

        public CmcRevocationResponse(int a_iStatus)
        {
            this.m_iStatus = a_iStatus;
        }

        public CmcRevocationResponse(int a_iStatus, string a_strErrorMessage)
        {
            this.m_iStatus = a_iStatus;
            this.m_strErrorMessage = a_strErrorMessage;
        }

        /// <summary>
        /// The bytes must carry encapsulated content, because the result goes straight to the
        /// parser, which indexes into it.
        /// </summary>
        public CmcRevocationResponse(byte[] a_byteCmcRevocationResponseStructure)
        {
            this.m_byteCmcRevocationResponseStructure = a_byteCmcRevocationResponseStructure;
            //Get The PKIResponseBody  
            DerSequence objSeqResponseBody = CmcUtil.GetEncapsulatedContentFromCms(
                this.m_byteCmcRevocationResponseStructure);

            //Parse Response Body to get revocation status
            ParseRevResponseBodyStructure(objSeqResponseBody);
        }


        /// <summary>
        /// Rebuilds from status and message on every call, so a parsed response comes back
        /// re-encoded rather than as it was received.
        /// </summary>
        public byte[] GetEncoded()
        {
            this.m_byteCmcRevocationResponseStructure = CreateRevocationCmcResponse();

            return this.m_byteCmcRevocationResponseStructure;
        }

        public int GetStatus()
        {
            return this.m_iStatus;
        }

        public string GetErrorMessage()
        {
            return this.m_strErrorMessage;
        }

        private byte[] CreateRevocationCmcResponse()
        {
            //Construct PkiResponse Body structure
            DerSequence objPkiResponseBodySequence = ConstructPkiResponseBody();

            //Add Pki Data structure to CMC and get the encoded bytes
            byte[] cmcResponse = CmcUtil.AddPkiDataInCmc(objPkiResponseBodySequence, "1.3.6.1.5.5.7.12.3");

            return cmcResponse;
        }

        /// <summary>
        /// Reads body[0][0], the control attribute, down to the status info: index 0 is the status,
        /// index 1 a sequence led by an integer, and the optional index 2 is UTF8 text. Only the
        /// status info is read; the certificate and other sequences are left alone.
        /// </summary>
        private void ParseRevResponseBodyStructure(DerSequence a_objSeqResponseBody)
        {
            //Seq1
            DerSequence objSeqControlSequence = (DerSequence)a_objSeqResponseBody[0];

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
            // PositiveValue reads the integer bytes as an unsigned value.
            this.m_iStatus = objControlStatus.PositiveValue.IntValue;
            //Seq1131011
            DerSequence objSeqOtherInfo = (DerSequence)objSeqControlStatus[1];
            DerInteger objOtherType = (DerInteger)objSeqOtherInfo[0];
            // The count check lets a non-zero status with no text still parse, leaving the message
            // null; a status of 0 never sets the message.
            if (objControlStatus.PositiveValue.IntValue != 0 &&
                objSeqControlStatus.Count >= 3)
            {
                DerUtf8String objErrorMessage = (DerUtf8String)objSeqControlStatus[2];//0 = Accepted
                m_strErrorMessage = objErrorMessage.GetString();
            }
        }

        //PkiResponse  
        private DerSequence ConstructPkiResponseBody()
        {
            // Produces SEQ{ SEQ{ SEQ{1, control OID, SET{ SEQ{status, SEQ{1}[, message]} }} },
            // SEQ{}, SEQ{} }. For example, status 2 with message "x" gives the status info SEQ{2,
            // SEQ{1}, "x"}.
            Asn1EncodableVector objVector_A = new Asn1EncodableVector();

            //Step#1: BodyID =1Control Sequence=> control sequence with the statusinfoSequences sequence 

            //Seq1 Start
            //Seq11
            DerInteger objDerInteger = new DerInteger(this.m_iStatus);
            objVector_A.Add(objDerInteger);
            //Seq12
            DerInteger objDerInteger2 = new DerInteger(1);
            DerSequence objDerSequence = new DerSequence(objDerInteger2);
            objVector_A.Add(objDerSequence);
            //1201 Only when there is an error message
            if (this.m_strErrorMessage != null && !this.m_strErrorMessage.Equals(""))
            {
                // A null or empty message is left out, and the parser's count check then handles
                // the two-element status info.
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
            //Step#2 END

            //Seq33
            Asn1EncodableVector objVector_A2 = new Asn1EncodableVector();
            //Seq35
            DerSequence objControlSeqTagged = new DerSequence(objDerSequence2);
            objVector_A2.Add(objControlSeqTagged);

            //Seq36 and 37

            DerSequence objCertBodyPartIdSequence = new DerSequence() ;

            // The certificate slot is always empty but stays in place, so body[1] exists as it
            // does in an enrollment response.
            objVector_A2.Add(objCertBodyPartIdSequence);
            DerSequence objSeqOtherMessage = new DerSequence();
            objVector_A2.Add(objSeqOtherMessage);

            DerSequence objSeqResponseBody = new DerSequence(objVector_A2);
            return objSeqResponseBody;
        }
    }

}
