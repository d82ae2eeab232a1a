/*
 * Stamps either a text or an image watermark onto pages of a PDF held in memory and returns the
 * resulting bytes. A caller builds a PdfWatermark from the document bytes and sets the content,
 * placement, font, color, opacity, layer and pages through the setters. It then calls GetDocument
 * once all settings are in place. GetDocument reads the stored bytes with iTextSharp and writes
 * through a PdfStamper into a memory stream. It uses the PDFParser built in the constructor only
 * to check conformance before applying opacity. Text takes precedence when both text and image are
 * set, and the font directory is static, so it is shared by every instance.
 */
using System;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    internal class PdfWatermark
    {
        byte[] m_bytePdfDocument;
        string m_strWatermarkText;
        byte[] m_byteWatermarkImage;
        /// <summary>
        /// One-based page numbers to mark. A first entry of 0 or -1 selects only the first or the
        /// last page, and null or empty means every page.
        /// </summary>
        int[] m_iPageNumbers;
        int m_iX;
        int m_iY;
        int m_iWidth;
        int m_iHeight;
        string m_strFontName;
        int m_iFontSize;
        float m_fRed;
        float m_fGreen;
        float m_fBlue;
        /// <summary>
        /// Fill opacity; 0 means no graphics state is applied at all, rather than an invisible
        /// mark.
        /// </summary>
        float m_fOpacity;
        /// <summary>
        /// Compared against UNDER and OVER; its default of 0 equals UNDER.
        /// </summary>
        int m_iOverOrUnderContent;
        /// <summary>
        /// Passed to ShowTextAligned as the text rotation in degrees.
        /// </summary>
        int m_itextRotation;
        /// <summary>
        /// Static, so the directory set by one caller is used by every instance; GetDocument
        /// registers it with FontFactory before looking up the font name.
        /// </summary>
        static String m_strFontDirectory;
        /// <summary>
        /// Built from the same bytes in the constructor and used only to read the document's
        /// conformance level.
        /// </summary>
        PDFParser m_objPdfParser;

        public static int UNDER = 0;
        public static int OVER = 1;

        public static void setFontDirectory(String a_strFontDirectory)
        {
            m_strFontDirectory = a_strFontDirectory;
        }

        public PdfWatermark(byte[] a_bytePdfDocument)
        {
            m_bytePdfDocument = a_bytePdfDocument;
            // The parser is created once here, so the conformance check in GetDocument reflects
            // the document as it was passed in.
            m_objPdfParser = new PDFParser(m_bytePdfDocument);
        }

        public void SetWatermarkText(String a_strWatermarkText)
        {
            // A non-null text selects the text branch in GetDocument even if an image has also
            // been set.
            m_strWatermarkText = a_strWatermarkText;
        }

        public void SetWatermarkImage(byte[] a_byteWatermarkImage)
        {
            m_byteWatermarkImage = a_byteWatermarkImage;
        }
        public void SetPageNumbers(int[] a_iPageNumbers)
        {
            m_iPageNumbers = a_iPageNumbers;
        }
        public void SetX(int a_iX)
        {
            m_iX = a_iX;
        }
        public void SetY(int a_iY)
        {
            m_iY = a_iY;
        }
        public void SetWidth(int a_iWidth)
        {
            m_iWidth = a_iWidth;
        }
        public void SetHeight(int a_iHeight)
        {
            m_iHeight = a_iHeight;
        }
        public void SetFontName(string a_strFontName)
        {
            m_strFontName = a_strFontName;
        }
        public void SetFontSize(int a_iFontSize)
        {
            m_iFontSize = a_iFontSize;
        }
        /// <summary>
        /// The components go to BaseColor's float constructor, which uses a 0 to 1 scale, so 1, 0,
        /// 0 gives red.
        /// </summary>
        public void SetColor(float a_fRed, float a_fGreen, float a_fBlue)
        {
            m_fRed = a_fRed;
            m_fGreen = a_fGreen;
            m_fBlue = a_fBlue;
        }
        public void SetOpacity(float a_fOpacity)
        {
            m_fOpacity = a_fOpacity;
        }
        public void SetUnderOrOverContent(int a_iOverOrUnderContent)
        {
            m_iOverOrUnderContent = a_iOverOrUnderContent;
        }

        public void SetTextRotation(int a_itextRotation)
        {
            m_itextRotation = a_itextRotation;
        }

        public byte[] GetDocument()
        {
            float PageWidth = 0;
            float PageHeight = 0;
            Rectangle watermarkRect = null;
            PdfContentByte cb = null;
            MemoryStream ms = new MemoryStream();
            // The stored bytes are read afresh on each call, so every call stamps the unmarked
            // document.
            PdfReader pdfReader= new PdfReader(m_bytePdfDocument);
            int numberOfPages = pdfReader.NumberOfPages;

            // The stamper writes the modified PDF into ms as it works.
            iTextSharp.text.pdf.PdfStamper stamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, ms);            
            

            if (m_strWatermarkText != null)
            {
                // The font is looked up by name among those registered from the static directory,
                // using IDENTITY_H encoding with embedding switched on.
                iTextSharp.text.FontFactory.RegisterDirectory(m_strFontDirectory);
                Font font = FontFactory.GetFont(m_strFontName, BaseFont.IDENTITY_H, true);
                BaseFont bf = font.GetCalculatedBaseFont(false);

                if (m_iPageNumbers != null && m_iPageNumbers.Length > 0)
                {
                    // Resolves the special first entries: {0, 7} becomes {1}, and {-1} on a
                    // 10-page document becomes {10}, with the rest of the list dropped. The field
                    // itself is replaced, so later calls reuse the resolved list.
                    if (m_iPageNumbers[0] == 0)
                    {
                        m_iPageNumbers = new int[] { 1 };
                    }
                    else if (m_iPageNumbers[0] == -1)
                    {
                        m_iPageNumbers = new int[] { numberOfPages };
                    }
                    // From here numberOfPages counts listed pages, not document pages. For {3, 5}
                    // the loop runs PageNo 1 and 2 and marks pages 3 and 5.
                    numberOfPages = m_iPageNumbers.Length;
                }

                for (int PageNo = 1; PageNo <= numberOfPages; PageNo++)
                {
                    if (m_iPageNumbers != null && m_iPageNumbers.Length > 0)
                    {
                        // Over content draws above the page's existing content, and under content
                        // draws beneath it.
                        if (m_iOverOrUnderContent == OVER)
                        {
                            cb = stamper.GetOverContent(m_iPageNumbers[PageNo - 1]);
                        }
                        else if (m_iOverOrUnderContent == UNDER)
                        {
                            cb = stamper.GetUnderContent((int)m_iPageNumbers[PageNo - 1]);
                        }
                    }
                    else
                    {
                        if (m_iOverOrUnderContent == OVER)
                        {
                            cb = stamper.GetOverContent(PageNo);
                        }
                        else if (m_iOverOrUnderContent == UNDER)
                        {
                            cb = stamper.GetUnderContent(PageNo);
                        }
                    }

                    if (m_fOpacity != 0)
                    {
                        PdfGState gs = new PdfGState();
                        gs.FillOpacity = m_fOpacity;
                        // Opacity is refused when the parser reports conformance 1a or 1b in any
                        // letter case. The exception ends the whole call, so no bytes are
                        // returned.
                        if ((!m_objPdfParser.GetPdfXConformance().ToLower().Equals("1a")) && (!m_objPdfParser.GetPdfXConformance().ToLower().Equals("1b")))
                        {
                            cb.SetGState(gs);
                        }
                        else
                        {
                            throw new Exception("Opacity cannot be set for PDF/A compliant documents");
                        }
                    }
                    // Adding watermark scripts with the text.

                    cb.BeginText();
                    cb.SetFontAndSize(bf, m_iFontSize);
                    cb.SetColorFill(new iTextSharp.text.BaseColor(m_fRed, m_fGreen, m_fBlue));

                    if (m_iPageNumbers != null && m_iPageNumbers.Length > 0)
                    {
                        // For text, the rectangle has a fixed 100 by 100 size, and only its Left
                        // and Top reach ShowTextAligned.
                        watermarkRect = Util.Util.ScreenRectToPDFRect(new System.Drawing.Rectangle(this.m_iX, this.m_iY, 100, 100), new iTextSharp.text.Rectangle(pdfReader.GetPageSize((int)m_iPageNumbers[PageNo - 1])));
                        PageWidth = pdfReader.GetPageSize((int)m_iPageNumbers[PageNo - 1]).Width;
                        PageHeight = pdfReader.GetPageSize((int)m_iPageNumbers[PageNo - 1]).Height;
                    }
                    else
                    {
                        watermarkRect = Util.Util.ScreenRectToPDFRect(new System.Drawing.Rectangle(this.m_iX, this.m_iY, 100, 100), new iTextSharp.text.Rectangle(pdfReader.GetPageSize(PageNo)));
                        PageWidth = pdfReader.GetPageSize(PageNo).Width;
                        PageHeight = pdfReader.GetPageSize(PageNo).Height;
                    }

                    // Checks the raw X and Y against the page size, before any conversion. On a
                    // page 612 wide, an X of 612 passes and 613 throws; negative values are not
                    // rejected here.
                    if ((m_iX > PageWidth) || m_iY > PageHeight)
                    {
                        throw new Exception("Either X or Y co-ordinates are off page");
                    }

                    // The text is anchored at the converted rectangle's left and top and turned by
                    // the set rotation.
                    cb.ShowTextAligned(iTextSharp.text.Element.ALIGN_UNDEFINED, m_strWatermarkText, watermarkRect.Left, watermarkRect.Top, m_itextRotation);
                    cb.EndText();
                    cb.Stroke();
                }
                // Closing the stamper finishes writing the document into ms, which ms.ToArray
                // below reads.
                stamper.Close();
            }     
            
            else if (m_byteWatermarkImage != null)
            {
                // One Image instance is created here, then positioned and added on every selected
                // page.
                iTextSharp.text.Image WatermarkImage=  iTextSharp.text.Image.GetInstance(m_byteWatermarkImage);
                
                // The pages are resolved the same way as in the text branch, including the rewrite
                // of the field for 0 and -1.
                if (m_iPageNumbers != null && m_iPageNumbers.Length > 0)
                {
                    if (m_iPageNumbers[0] == 0)
                    {
                        m_iPageNumbers = new int[] { 1 };
                    }
                    else if (m_iPageNumbers[0] == -1)
                    {
                        m_iPageNumbers = new int[] { numberOfPages };
                    }
                    numberOfPages = m_iPageNumbers.Length;
                }

                for (int PageNo = 1; PageNo <= numberOfPages; PageNo++)
                {
                    if (m_iPageNumbers != null && m_iPageNumbers.Length > 0)
                    {
                        if (m_iOverOrUnderContent == OVER)
                        {
                            cb = stamper.GetOverContent((int)m_iPageNumbers[PageNo - 1]);
                        }
                        else if (m_iOverOrUnderContent == UNDER)
                        {
                            cb = stamper.GetUnderContent((int)m_iPageNumbers[PageNo - 1]);
                        }
                    }
                    else
                    {
                        if (m_iOverOrUnderContent == OVER)
                        {
                            cb = stamper.GetOverContent(PageNo);
                        }
                        else if (m_iOverOrUnderContent == UNDER)
                        {
                            cb = stamper.GetUnderContent(PageNo);
                        }
                    }

                    if (m_fOpacity != 0)
                    {
                        PdfGState gs = new PdfGState();
                        gs.FillOpacity = m_fOpacity;
                        if ((!m_objPdfParser.GetPdfXConformance().ToLower().Equals("1a")) && (!m_objPdfParser.GetPdfXConformance().ToLower().Equals("1b")))
                        {
                            cb.SetGState(gs);
                        }
                        else
                        {
                            throw new Exception("Opacity cannot be set for PDF/A compliant documents");
                        }
                    }

                    if (m_iPageNumbers != null && m_iPageNumbers.Length > 0)
                    {
                        // Unlike text, the image rectangle uses the width and height set by the
                        // caller.
                        watermarkRect = Util.Util.ScreenRectToPDFRect(new System.Drawing.Rectangle(this.m_iX, this.m_iY, m_iWidth, m_iHeight), new iTextSharp.text.Rectangle(pdfReader.GetPageSize((int)m_iPageNumbers[PageNo - 1])));
                        PageWidth = pdfReader.GetPageSize((int)m_iPageNumbers[PageNo - 1]).Width;
                        PageHeight = pdfReader.GetPageSize((int)m_iPageNumbers[PageNo - 1]).Height;
                    }
                    else
                    {
                        watermarkRect = Util.Util.ScreenRectToPDFRect(new System.Drawing.Rectangle(this.m_iX, this.m_iY, m_iWidth, m_iHeight), new iTextSharp.text.Rectangle(pdfReader.GetPageSize(PageNo)));
                        PageWidth = pdfReader.GetPageSize(PageNo).Width;
                        PageHeight = pdfReader.GetPageSize(PageNo).Height;
                    }

                    if ((m_iX > PageWidth) || m_iY > PageHeight)
                    {
                        throw new Exception("Either X or Y co-ordinates are off page");
                    }

                    // Images are placed by their lower-left corner, so this uses the rectangle's
                    // Bottom where the text used Top.
                    WatermarkImage.SetAbsolutePosition(watermarkRect.Left, watermarkRect.Bottom);
                    // Scales within the rectangle's width and height.
                    WatermarkImage.ScaleToFit(watermarkRect.Width, watermarkRect.Height);
                    cb.AddImage(WatermarkImage);

                }

                stamper.Close();            
            }

            // Returns what Close wrote into ms in whichever branch ran.
            return ms.ToArray();
        }
    } //class PdfWatermark
} //namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
