/*
 * Adds empty, printable signature fields to a PDF, one field per incremental update. For each
 * field description, createEmptyFields stamps the current reader in append mode, works out the
 * widget rectangle from a preset spot or from the caller's coordinates, and adds the field. It
 * then re-reads its own output, so the next field is added on top of the previous one. GetOutput
 * returns the bytes of the last pass: null before createEmptyFields runs or when it gets an empty
 * array. SetUsePdfCoordinates must be called before createEmptyFields to take effect.
 */
using System;
using System.IO;
using System.Drawing;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Util;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    public class PDFEmptySignature
    {
        /// <summary>
        /// Preset locations read by createEmptyFields; 0 means no preset, and any other value
        /// outside 1 to 5 keeps the caller's coordinates but still treats them as a screen
        /// rectangle.
        /// </summary>
        public static int TOP_LEFT = 1;
        public static int TOP_RIGHT = 2;
        public static int CENTER = 3;
        public static int BOTTOM_LEFT = 4;
        public static int BOTTOM_RIGHT = 5;

        /// <summary>
        /// Always reads the latest output: createEmptyFields swaps it for a reader over the bytes
        /// each pass produces.
        /// </summary>
        private PdfReader m_objPdfReader = null;
        private byte[] m_byteArrOutput = null;

        /// <summary>
        /// Affects only fields with location 0; false means X, Y, width and height are screen
        /// values that must be converted.
        /// </summary>
        private Boolean m_bUsePdfCoordinates = false;

        public PDFEmptySignature(Byte[] byteArrDoc)
        {
            m_objPdfReader = new PdfReader(byteArrDoc);
        }

        public PDFEmptySignature(Stream a_is)
        {
            m_objPdfReader = new PdfReader(a_is);
        }

        public void SetUsePdfCoordinates(Boolean a_bUsePdfCoordinates)
        {
            m_bUsePdfCoordinates = a_bUsePdfCoordinates;
        }

        public void createEmptyFields(EmptySignatureFieldVO[] a_objEmptySigFields)
        {
            foreach (EmptySignatureFieldVO objEmptySigFieldVO in a_objEmptySigFields)
            {
                MemoryStream os = new MemoryStream();
                // Append mode (the last argument) writes an incremental update, keeping earlier
                // revisions and any signatures over them intact; '\0' leaves the PDF version
                // unchanged.
                PdfStamper stamper = new PdfStamper(m_objPdfReader, os, '\0', true);

                // Create an empty signature field
                PdfFormField signature = PdfFormField.CreateSignature(stamper.Writer);

                // Gets Page Dimentions
                iTextSharp.text.Rectangle pageSize = m_objPdfReader.GetBoxSize(objEmptySigFieldVO.GetPageNo(), "crop");

                // Falls back to the media page size when GetBoxSize finds no crop box.
                if (pageSize == null)
                {
                    pageSize = m_objPdfReader.GetPageSize(objEmptySigFieldVO.GetPageNo());
                }

                // Each 90 degrees of page rotation rotates the size once, so 90 or 270 swaps width
                // and height: an A4 page rotated 90 becomes 842 wide and 595 high.
                for (int rotation = m_objPdfReader.GetPageRotation(objEmptySigFieldVO.GetPageNo()); rotation > 0; rotation -= 90)
                {
                    pageSize = pageSize.Rotate();
                }

                // Normalize orders the corners so lower-left lies below and left of upper-right,
                // giving a positive Width and Height.
                pageSize.Normalize();

                //Top Left, Top Right, Center, Bottom Left Bottom Right
                if (objEmptySigFieldVO.GetLocation() != 0)
                {

                    // Every preset uses this fixed 180 by 90 size.
                    Single width = 180;
                    Single height = 90;

                    // These checks use the caller's own width and height, before a preset replaces
                    // them with 180 by 90.
                    if (objEmptySigFieldVO.GetWidth() > pageSize.Width)
                    {
                        throw new Exception("Signature Area width cannot be greater than the page width");
                    }

                    if (objEmptySigFieldVO.GetHeight() > pageSize.Height)
                    {
                        throw new Exception("Signature Area height cannot be greater than the page height");
                    }

                    if (objEmptySigFieldVO.GetLocation() == TOP_LEFT)
                    {
                        objEmptySigFieldVO.SetX(0);
                        objEmptySigFieldVO.SetY(0);
                        objEmptySigFieldVO.SetWidth(width);
                        objEmptySigFieldVO.SetHeight(height);
                    }
                    else if (objEmptySigFieldVO.GetLocation() == TOP_RIGHT)
                    {
                        // For an A4 width of 595, X becomes 415.
                        objEmptySigFieldVO.SetX(pageSize.Width - width);
                        objEmptySigFieldVO.SetY(0);
                        objEmptySigFieldVO.SetWidth(width);
                        objEmptySigFieldVO.SetHeight(height);
                    }
                    else if (objEmptySigFieldVO.GetLocation() == CENTER)
                    {
                        // Centres the box: on a 595 by 842 page, Y = 421 - 45 = 376.
                        objEmptySigFieldVO.SetX((pageSize.Width / 2) - (width / 2));
                        objEmptySigFieldVO.SetY((pageSize.Height / 2) - (height / 2));
                        objEmptySigFieldVO.SetWidth(width);
                        objEmptySigFieldVO.SetHeight(height);
                    }
                    else if (objEmptySigFieldVO.GetLocation() == BOTTOM_LEFT)
                    {
                        // Y counts down from the top, so the bottom edge is page height minus box
                        // height; on an 842-high page Y becomes 752.
                        objEmptySigFieldVO.SetX(0);
                        objEmptySigFieldVO.SetY(pageSize.Height - height);
                        objEmptySigFieldVO.SetWidth(width);
                        objEmptySigFieldVO.SetHeight(height);
                    }
                    else if (objEmptySigFieldVO.GetLocation() == BOTTOM_RIGHT)
                    {
                        objEmptySigFieldVO.SetX(pageSize.Width - width);
                        objEmptySigFieldVO.SetY(pageSize.Height - height);
                        objEmptySigFieldVO.SetWidth(width);
                        objEmptySigFieldVO.SetHeight(height);
                    }
                }

                iTextSharp.text.Rectangle resultedRect = null;

                // A preset location is a screen rectangle with a size, so it is converted below
                // even when PDF coordinates are used.
                if (m_bUsePdfCoordinates == true && objEmptySigFieldVO.GetLocation() == 0)
                {
                    // Passed as the Rectangle's four coordinates, so GetWidth and GetHeight act as
                    // the upper-right x and y (the VO's X2 and Y2) here, not as a size. Casting to
                    // int truncates fractions, so 207.5 becomes 207.
                    resultedRect = new iTextSharp.text.Rectangle((int)objEmptySigFieldVO.GetX(), (int)objEmptySigFieldVO.GetY(),
                        (int)objEmptySigFieldVO.GetWidth(),
                        (int)objEmptySigFieldVO.GetHeight());
                }
                else
                {
                    // System.Drawing.Rectangle takes x, y, width and height, unlike the corner
                    // form of the iTextSharp rectangle above; ScreenRectToPDFRect converts it
                    // against the rotated, normalised page size.
                    Rectangle objRect = new Rectangle((int)objEmptySigFieldVO.GetX(), (int)objEmptySigFieldVO.GetY(),
                        (int)objEmptySigFieldVO.GetWidth(),
                        (int)objEmptySigFieldVO.GetHeight());

                    resultedRect = Util.Util.ScreenRectToPDFRect(objRect, pageSize);
                }

                // No highlight mode is given; the print flag makes the widget print with the page.
                signature.SetWidget(resultedRect, null);
                signature.Flags = PdfAnnotation.FLAGS_PRINT;
                // Default appearance string for the field's text: Helvetica at font size 0, which
                // PDF treats as auto size, and black fill.
                signature.Put(PdfName.Da, new PdfString("/Helv 0 Tf 0 g"));
                signature.FieldName = objEmptySigFieldVO.GetName();
                // The page number is also passed to AddAnnotation, which places the widget on that
                // page.
                signature.Page = objEmptySigFieldVO.GetPageNo();
                stamper.AddAnnotation(signature, objEmptySigFieldVO.GetPageNo());

                // Closing writes the update to os; only after that is the output complete enough
                // to be read back for the next field.
                stamper.Close();
                m_byteArrOutput = os.ToArray();
                m_objPdfReader = new PdfReader(m_byteArrOutput);
            }
        }

        public byte[] GetOutput()
        {
            return m_byteArrOutput;
        }
    }
}
