using System;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.BO
{
    /// <summary>
    /// Thin wrapper over an iTextSharp PdfReader that answers page, rotation, encryption, revision
    /// and certification questions for one PDF document.
    /// </summary>
    public class PdfParser
    {
        private PdfReader m_objPdfReader;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_byteArrDoc">An array of byte contains PDF file</param>
        public PdfParser(byte[] a_byteArrDoc)
        {
            // The whole document is parsed here, so a malformed or unreadable PDF fails in the
            // constructor rather than in a later query.
            m_objPdfReader = new PdfReader(a_byteArrDoc);
        }

        /// <summary>
        /// Constructor of PdfParser.
        /// </summary>
        /// <param name="a_is">A system.io.stream contains PDF file</param>
        public PdfParser(System.IO.Stream a_is)
        {
            m_objPdfReader = new PdfReader(a_is);
        }

        /// <summary>
        /// Returns the certification level identifier for this document based on what the trailer entry <c>/DocMDP</c> points to. Returns 0 if the document is not certified.
        /// </summary>
        /// <returns>Return certification level of the PDF document.</returns>
        public int GetCertifyPermission()
        {
            return m_objPdfReader.GetCertificationLevel();
        }

        /// <summary>
        /// Returns the page number of the pdf document.
        /// </summary>
        /// <returns>Returns total page number of the PDF document.</returns>
        public int GetNumberOfPages()
        {
            return m_objPdfReader.NumberOfPages;
        }
        /// <summary>
        /// Counts the revisions iText records through AcroFields; each incremental signed update
        /// usually adds one.
        /// </summary>
        public int GetTotalRevisions()
        {
            return m_objPdfReader.AcroFields.TotalRevisions;
        }

        /// <summary>
        /// Returns rotation of the page (normal:0, to right 90, upsidedown: 180, to left: 270).
        /// </summary>
        /// <param name="a_iPageNum">Page number of the document.</param>
        /// <returns>Returns rotation of the PDF page.0: normal, 90: to right, 180: upside down, 270: to left.</returns>
        public int GetPageRotation(int a_iPageNum)
        {
            return m_objPdfReader.GetPageRotation(a_iPageNum);
        }

        /// <summary>
        /// Returns the page size described by a page dictionary.
        /// </summary>
        /// <param name="a_objPDFDic">Page dictionary of the document.</param>
        /// <returns>Returns the dimensions of the PDF page.</returns>
        public iTextSharp.text.Rectangle GetPageSize(PdfDictionary a_objPDFDic)
        {
            return m_objPdfReader.GetPageSize(a_objPDFDic);
        }

        /// <summary>
        /// Returns The dimensions of the page.
        /// </summary>
        /// <param name="a_iPageNum">Page number of the document.</param>
        /// <returns>Returns a normalised page size according to the page rotation.</returns>
        public iTextSharp.text.Rectangle GetPageSize(int a_iPageNum)
        {
            iTextSharp.text.Rectangle psize = m_objPdfReader.GetPageSize(a_iPageNum);
            // Each 90 degrees of page rotation swaps width and height once. For example, a 595x842
            // page rotated by 90 comes back as 842x595, and at 180 it comes back as 595x842 again.
            for (
               int rotation = m_objPdfReader.GetPageRotation(a_iPageNum);
               rotation > 0;
               rotation -= 90)
            {
                psize = psize.Rotate();
            }
            // Normalize puts the lower-left corner before the upper-right corner, so Width and
            // Height come out non-negative.
            psize.Normalize();
            return psize;
        }
        public iTextSharp.text.Rectangle GetPageSizeWithRotation(int a_iPageNum)
        {
            return m_objPdfReader.GetPageSizeWithRotation(a_iPageNum);
        }
        public bool IsPDFDocumentEncrypted()
        {
            return m_objPdfReader.IsEncrypted();
        }

        /// <summary>
        /// Only the upper bound is checked, so 0 or a negative page number returns true.
        /// </summary>
        public bool IsPageExist(int a_iPageNumber)
        {
            bool bIsPageExist = true;

            int iNumberOfPages = GetNumberOfPages();
            if (a_iPageNumber > iNumberOfPages)
            {
                bIsPageExist = false;
            }
            return bIsPageExist;
        }
    }
}
