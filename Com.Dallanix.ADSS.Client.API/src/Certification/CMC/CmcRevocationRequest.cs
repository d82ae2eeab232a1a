/*
 * Builds and parses a CMC revocation request that names a certificate by issuer DN and serial
 * number and gives a revocation reason. When built from those three values, GetEncoded assembles a
 * PKIData sequence in CreateRevRequestPkiData and wraps it through CmcUtil.AddPkiDataInCmc under
 * the request content type. When given bytes, the constructor unwraps them with
 * CmcUtil.GetEncapsulatedContentFromCms, and ParseCMCRevRequest fills the fields again. The reason
 * travels as a CRL reason code: CmcUtil.GetCrlReasonCode converts it on the way out and
 * GetCrlReasonValue on the way in, so both must agree on the mapping.
 */
using System;
using System.Security.Cryptography;

using Org.BouncyCastle.Math;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;

using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1.Cmp;

using Com.Dallanix.ADSS.Client.API.Certification.CMC;

namespace Com.Dallanix.ADSS.Client.API.Certification.CMC
{
    /// <summary>
    /// Construct PKIData structure
    /// </summary>
    public class CmcRevocationRequest
    {
        /// <summary>
        /// Issuer name as a DN string; the X509Name constructor must be able to parse it when the
        /// request is encoded.
        /// </summary>
        private String m_strIssuerDN;
        private BigInteger m_biCertificateSerialNumber;
        private String m_strRevocationReason;

        /// <summary>
        /// The last encoded request, or the bytes the parsing constructor received.
        /// </summary>
        private byte[] m_cmcRevocationRequestStructure;
        private DateTime m_dtInvalidityDate;
        private String m_strComment;
        public CmcRevocationRequest(String a_strIssuerDN, BigInteger a_biCertificateSerialNumber,
            String a_strRevocationReason)
        {
            this.m_strIssuerDN = a_strIssuerDN;
            this.m_biCertificateSerialNumber = a_biCertificateSerialNumber;
            this.m_strRevocationReason = a_strRevocationReason;
        }




        /// <summary>
        /// Construct revoke request from cms
        /// </summary>
        /// <param name="a_cmcRevocationRequestStructure"></param>
        public CmcRevocationRequest(byte[] a_cmcRevocationRequestStructure)
        {
            this.m_cmcRevocationRequestStructure = a_cmcRevocationRequestStructure;
            DerSequence objSeqPkiDataRevReq = CmcUtil.GetEncapsulatedContentFromCms(this.m_cmcRevocationRequestStructure);

            // When no encapsulated content is found, the issuer, serial number and reason all stay
            // null.
            if (objSeqPkiDataRevReq != null)
            {
                ParseCMCRevRequest(objSeqPkiDataRevReq);
            }
        }


        /// <summary>
        /// This method construct revocation request in encoded byte format
        /// According to CMC standards.
        /// Content type OID - 1.3.6.1.5.5.7.12.2
        /// </summary>
        /// <returns></returns>
        public byte[] GetEncoded()
        {
            // Each call rebuilds from the current fields and overwrites the stored bytes, so a
            // parsed request is re-encoded rather than returned as it was received.
            DerSequence objReqPkiDataSeq = CreateRevRequestPkiData();
            this.m_cmcRevocationRequestStructure = CmcUtil.AddPkiDataInCmc(objReqPkiDataSeq, "1.3.6.1.5.5.7.12.2");
            return this.m_cmcRevocationRequestStructure;
        }

        /// <summary>
        /// get issuer DN 
        /// </summary>
        /// <returns></returns>
        public String GetIssuerDN()
        {
            return this.m_strIssuerDN;
        }

        /// <summary>
        /// Get certificate serial number 
        /// </summary>
        /// <returns></returns>
        public BigInteger GetCertificateSerialNumber()
        {
            return this.m_biCertificateSerialNumber;
        }
        /// <summary>
        /// Get revocation reason
        /// </summary>
        /// <returns></returns>
        public String GetRevocationReason()
        {
            return this.m_strRevocationReason;
        }

        public void SetInvalidityDate(DateTime a_dtInvalidityDate)
        {
            this.m_dtInvalidityDate = a_dtInvalidityDate;
        }

        public DateTime GetInvalidityDate()
        {
            return this.m_dtInvalidityDate;
        }


        public void SetComment(String a_strComment)
        {
            this.m_strComment = a_strComment;
        }

        public String GetComment()
        { 
            return this.m_strComment ;
        }

        #region private methods
        /// <summary>
        /// this method create PKIData structure 
        /// for revocation request
        /// </summary>
        /// <returns></returns>
        private DerSequence CreateRevRequestPkiData()
        {
            //step#1  Start Control class 
            Asn1EncodableVector objVector_A = new Asn1EncodableVector();

            // set body id to identify the controlSequence  
            DerInteger objBodyPartID_REVREQ = new DerInteger(1);
            objVector_A.Add(objBodyPartID_REVREQ);

            //set control statement revoke request
            DerObjectIdentifier m_objControl = new DerObjectIdentifier("1.3.6.1.5.5.7.7.17");
            objVector_A.Add(m_objControl);

            // VALUES ADD === ISSUERDN, CERSERIAL, REASON 
            Asn1EncodableVector controlVals = new Asn1EncodableVector();

            //set Issuer
            X509Name issuerDN = new X509Name(this.m_strIssuerDN);
            // The issuer goes in as the X509Name's sequence, which ParseCMCRevRequest reads back
            // with X509Name.GetInstance.
            controlVals.Add(issuerDN);

            //set InitiCertificateSerial Number
            DerInteger certSerial = new DerInteger(this.m_biCertificateSerialNumber);
            controlVals.Add(certSerial);

            //set reason 
            int crlReason = CmcUtil.GetCrlReasonCode(m_strRevocationReason);
            // The reason string becomes an integer code through CmcUtil and is written as an
            // ENUMERATED, the type the parser casts to.
            DerEnumerated crlReasonEnum = new DerEnumerated(crlReason);
            controlVals.Add(crlReasonEnum);

            //set Control value 
            DerSequence objValuesSeq = new DerSequence(controlVals);
            // The three values form one sequence inside a one-element set, which the parser reads
            // back as controlValueSet[0].
            DerSet objValuesSet = new DerSet(objValuesSeq);
            objVector_A.Add(objValuesSet);

            // Control attribute: SEQ{1, control OID, SET{ SEQ{issuer, serial, reason} }}.
            DerSequence objRevReqSeq = new DerSequence(objVector_A);
            //Step#1 End


            //Step#2: start CMC attributes 
            Asn1EncodableVector objVectorRevReqA2 = new Asn1EncodableVector();

            //Seq41
            DerSequence objSeqCertDescSeq2 = new DerSequence(objRevReqSeq);
            // PKIData is four sequences: the one holding the control attribute, then three empty
            // ones, and only the first is read back.
            objVectorRevReqA2.Add(objSeqCertDescSeq2);
            //Srq43
            DerSequence objDerSeq = new DerSequence();
            objVectorRevReqA2.Add(objDerSeq);



            //Seq44
            DerSequence objDerSeq23 = new DerSequence();
            objVectorRevReqA2.Add(objDerSeq23);
            //Seq45
            DerSequence objDerSeq2 = new DerSequence();
            objVectorRevReqA2.Add(objDerSeq2);
            //Step#2 End

            DerSequence objRevReqPkiData = new DerSequence(objVectorRevReqA2);
            return objRevReqPkiData;
        }

        /// <summary>
        /// Parse revocation CMC
        /// </summary>
        /// <param name="a_objSeqPkiDataRevReq"></param>
        private void ParseCMCRevRequest(DerSequence a_objSeqPkiDataRevReq)
        {
            // Walks pkiData[0][0], the control attribute, down to its value sequence; input of any
            // other shape makes a cast or an index throw. The body part id and control OID are
            // read without being compared to expected values.
            DerSequence objSeqRevReqControl = (DerSequence)a_objSeqPkiDataRevReq[0];
            DerSequence controlSeq = (DerSequence)objSeqRevReqControl[0];
            DerInteger controlBodyPartId = (DerInteger)controlSeq[0];
            DerObjectIdentifier controlType = (DerObjectIdentifier)controlSeq[1];
            DerSet controlValueSet = (DerSet)controlSeq[2];
            DerSequence controlValueSeq = (DerSequence)controlValueSet[0];
            X509Name issuerName = X509Name.GetInstance((Asn1Sequence)controlValueSeq[0]);
            // The DN is stored as X509Name.ToString() renders it, not as the text first given.
            this.m_strIssuerDN = issuerName.ToString();
            DerInteger serialNumber = (DerInteger)controlValueSeq[1];
            // PositiveValue reads the encoded integer bytes as an unsigned value.
            this.m_biCertificateSerialNumber = serialNumber.PositiveValue;
            DerEnumerated crlReason = (DerEnumerated)controlValueSeq[2];
            int reasonCode = crlReason.Value.IntValue;
            this.m_strRevocationReason = CmcUtil.GetCrlReasonValue(reasonCode);

        }
        #endregion
    }
}
