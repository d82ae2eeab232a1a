/*
 * Collects verification data for every filled signature field in a PDF. The constructor hands the
 * bytes to PDFParser. process then asks it for the filled fields and builds one SignatureInfo per
 * field, in the same order, copying the parser's values and adding three hashes of the content
 * that field signed. The results stay in m_objSignatureInfo, which process rebuilds on each call.
 */
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Util;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using iTextSharp.text.pdf;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Constants;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    class PDFHandler
    {
        PDFParser m_objPdfParser = null;
        FilledSignatureFieldVO[] m_objFillSigFields = null;
        /// <summary>
        /// Index-aligned with m_objFillSigFields; once process has run, an empty field array yields
        /// an empty array here, not null.
        /// </summary>
        SignatureInfo[] m_objSignatureInfo = null;

        public PDFHandler(byte[] a_byteArrPDF)
        {
            m_objPdfParser = new PDFParser(a_byteArrPDF);
        }

        public void process()
        {
            try
            {
                m_objFillSigFields = m_objPdfParser.GetFilledSignatureFields();

                m_objSignatureInfo = new SignatureInfo[m_objFillSigFields.Length];

                for (int counter = 0; counter < m_objFillSigFields.Length; counter++)
                {
                    m_objSignatureInfo[counter] = new SignatureInfo();

                    m_objSignatureInfo[counter].SetPKCS7(m_objFillSigFields[counter].GetEncodedPKCS7());
                    m_objSignatureInfo[counter].SetOriginalPDFContent(m_objFillSigFields[counter].GetSignedPdfContent());
                    m_objSignatureInfo[counter].SetRevisionBytes(m_objFillSigFields[counter].GetRevision());

                    // Each hash uses its own HashAlgorithm instance from Util.GetHashAlgorithm,
                    // chosen by the algorithm name the field reports.
                    System.Security.Cryptography.HashAlgorithm objDigestAlgorithm = Util.Util.GetHashAlgorithm(m_objFillSigFields[counter].GetHashAlgorithm());

                    byte[] byteArrHash = objDigestAlgorithm.ComputeHash(m_objSignatureInfo[counter].GetOriginalPDFContent());

                    System.Security.Cryptography.HashAlgorithm objDigestAlgorithm2 = Util.Util.GetHashAlgorithm(m_objFillSigFields[counter].GetHashAlgorithm());

                    // This second pass hashes the first hash, not the content: with SHA-256 it is
                    // SHA-256 of a 32-byte value.
                    byte[] byteArrReHash = objDigestAlgorithm2.ComputeHash(byteArrHash);

                    System.Security.Cryptography.HashAlgorithm objDigestAlgorithm3 = Util.Util.GetHashAlgorithm("SHA1");

                    // Whatever the field's algorithm, a SHA1 hash of the same content is also
                    // computed, giving a 20-byte value.
                    byte[] byteArrDefaultHash = objDigestAlgorithm3.ComputeHash(m_objSignatureInfo[counter].GetOriginalPDFContent());

                    m_objSignatureInfo[counter].SetContentHash(byteArrHash);
                    m_objSignatureInfo[counter].SetContentReHash(byteArrReHash);
                    m_objSignatureInfo[counter].SetDefaultContentHash(byteArrDefaultHash);
                    m_objSignatureInfo[counter].SetFilter(m_objFillSigFields[counter].GetFilter());
                    m_objSignatureInfo[counter].SetRevision(m_objFillSigFields[counter].GetRevisionNo());
                    // Coverage, certificates, name, location, signing time and timestamp flag are
                    // copied from the parser as they are.
                    m_objSignatureInfo[counter].SetSignatureCoverageWholeDocument(m_objFillSigFields[counter].IsSignatureCoversWholeDocument());
                    m_objSignatureInfo[counter].SetHashAlgorithm(m_objFillSigFields[counter].GetHashAlgorithm());
                    m_objSignatureInfo[counter].SetSignerCertificate(m_objFillSigFields[counter].GetSigningCertificate());
                    m_objSignatureInfo[counter].SetSignerCertificateChain(m_objFillSigFields[counter].GetCertificateChain());
                    m_objSignatureInfo[counter].SetFieldName(m_objFillSigFields[counter].GetName());
                    m_objSignatureInfo[counter].SetLocation(m_objFillSigFields[counter].GetSigningLocation());
                    m_objSignatureInfo[counter].SetSigningTime(m_objFillSigFields[counter].GetSigningTime());
                    m_objSignatureInfo[counter].SetDocumentTimeStamp(m_objFillSigFields[counter].IsDocumentTimeStamp());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
