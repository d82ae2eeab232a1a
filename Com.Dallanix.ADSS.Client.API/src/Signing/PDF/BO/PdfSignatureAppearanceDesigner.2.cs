/*
 * Draws the visible appearance of a PDF signature into layer 2 of an iText PdfSignatureAppearance,
 * using a settings object. SetAppearance first renders every configured field into an off-page
 * template of the configured width and height. Text fields become one line of text, and logo and
 * hand-signature fields become images decoded from Base64. That template is then wrapped as an
 * image, scaled to fit the layer's bounding box with its aspect ratio kept, and centred. The box
 * gets a one-point border in the configured colour. Field positions are measured from the top left
 * and flipped into PDF coordinates by ScreenRectToPdfRect. SetFontRepository must be called before
 * SetAppearance for embedded Unicode fonts to be used.
 */
using System;
using iTextSharp.text.pdf;
using System.Collections;
using iTextSharp.text;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Constants;
using System.IO;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.BO
{
    public class PdfSignatureAppearanceDesigner
    {
        private PdfSignatureAppearance m_objPdfSigApp;
        /// <summary>
        /// Directory of font files. Null or empty selects non-embedded CP1252 fonts; otherwise the
        /// directory is registered with FontFactory and fonts are embedded with Identity-H
        /// encoding.
        /// </summary>
        private String m_strFontRepository;
        private SignatureAppearanceSettingVO m_objSigAppSettingVO;

        public PdfSignatureAppearanceDesigner(PdfSignatureAppearance a_objPdfSigApp, SignatureAppearanceSettingVO a_objSigAppSettingVO)
        {
            this.m_objPdfSigApp = a_objPdfSigApp;
            this.m_objSigAppSettingVO = a_objSigAppSettingVO;
        }

        public void SetAppearance()
        {
         m_objPdfSigApp.Acro6Layers = true;

         iTextSharp.text.pdf.PdfTemplate objN2PdfTemplate = m_objPdfSigApp.GetLayer(2);
         // Fields are drawn at their own scale in this template, and the whole template is scaled
         // into the layer afterwards.
         PdfTemplate objPdfGraphicsTemplate = objN2PdfTemplate.CreateTemplate(this.m_objSigAppSettingVO.Width,
                                                                              this.m_objSigAppSettingVO.Height);

         if (m_strFontRepository != null && !m_strFontRepository.Equals(""))
         {
             FontFactory.RegisterDirectory(m_strFontRepository);
         }

         Hashtable htFieldsVOs = this.m_objSigAppSettingVO.SigAppearanceFields;
         string strSignedBy = "";

         // The signer's value is taken out before the loop so that the SIGNED_BY field gets it
         // whatever order the Hashtable yields keys in.
         if (this.m_objSigAppSettingVO.SigAppearanceFields.ContainsKey(Constants.Constants.SIGNED_BY))
         {
             SigAppearanceFieldVO objFieldVO = (SigAppearanceFieldVO)this.m_objSigAppSettingVO.SigAppearanceFields[Constants.Constants.SIGNED_BY];
             strSignedBy = objFieldVO.Value;
         }

         // Hashtable order is unspecified, so where fields overlap, which one ends up on top is
         // not fixed.
         foreach (String strKey  in htFieldsVOs.Keys)
         {
             SigAppearanceFieldVO objFieldVO = (SigAppearanceFieldVO)htFieldsVOs[strKey];
             AddSigAppearanceObject(objPdfGraphicsTemplate, objFieldVO, strSignedBy);
         }

         iTextSharp.text.Image objPdfImg = iTextSharp.text.Image.GetInstance(objPdfGraphicsTemplate);
         // Compares the template's aspect ratio with the layer's to decide which side limits the
         // scaling. A 200 × 100 template (ratio 2) in a 150 × 150 box (ratio 1) takes the first
         // branch: x offset 0, y offset (150 − 75) / 2 = 37, size 150 × 75. A 100 × 200 template
         // (ratio 0.5) in the same box takes the second branch: x offset 37, y offset 0, size 75 ×
         // 150.
         float fImgRatio = objPdfImg.Width / objPdfImg.Height;
         float fTempRatio = objN2PdfTemplate.BoundingBox.Width / objN2PdfTemplate.BoundingBox.Height;
         // width and height hold the x and y offsets of the image inside the box, and
         // adjustedWidth and adjustedHeight hold its scaled size. All four are truncated to whole
         // points.
         int width,height,adjustedWidth,adjustedHeight = 0;           
             
         if(fImgRatio > fTempRatio)
         {
             width = 0;
             height = (int)((objN2PdfTemplate.BoundingBox.Height - (objN2PdfTemplate.BoundingBox.Width/fImgRatio))/2);
             adjustedWidth = (int)objN2PdfTemplate.BoundingBox.Width;
             adjustedHeight = (int)(objN2PdfTemplate.BoundingBox.Width/fImgRatio);                
         }
         else
         {
             width = (int)((objN2PdfTemplate.BoundingBox.Width - (objN2PdfTemplate.BoundingBox.Height*fImgRatio))/2);
             height = 0;
             adjustedWidth = (int) (objN2PdfTemplate.BoundingBox.Height * fImgRatio);
             adjustedHeight = (int)objN2PdfTemplate.Height;
         }
         objPdfImg.SetAbsolutePosition(width, height);
         objPdfImg.ScaleAbsolute(adjustedWidth, adjustedHeight);
         objN2PdfTemplate.AddImage(objPdfImg);

         Rectangle objrect = objN2PdfTemplate.BoundingBox;
         // The border goes around the layer's bounding box on all four sides, 1 point wide, in the
         // RGB colour from the settings.
         objrect.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER | Rectangle.BOTTOM_BORDER | Rectangle.TOP_BORDER;
         Color bColor = new Color(this.m_objSigAppSettingVO.R, this.m_objSigAppSettingVO.G, this.m_objSigAppSettingVO.B);
         objrect.BorderColor = bColor;
         objrect.BorderWidth = 1;
         objN2PdfTemplate.Rectangle(objN2PdfTemplate.BoundingBox);
        }

        /// <summary>
        /// Text fields show an optional "Label: " prefix followed by one of three things: the
        /// signer alias, the current date and time, or the field's own value. COMPANY_LOGO and
        /// HAND_SIGNATURE fields are instead Base64 images, scaled and centred inside their
        /// rectangle, with an optional 0.2-point border and a 2-point inset.
        /// </summary>
        private void AddSigAppearanceObject(PdfTemplate a_pdfTemplate, SigAppearanceFieldVO a_sigAppearanceFieldVO, string a_signerAlias)
        {           
            if (!a_sigAppearanceFieldVO.Name.Equals(Constants.Constants.COMPANY_LOGO)
                && !a_sigAppearanceFieldVO.Name.Equals(Constants.Constants.HAND_SIGNATURE))
            {
                string strText = "";
                if (a_sigAppearanceFieldVO.ShowLabel)
                {
                    strText = a_sigAppearanceFieldVO.LabelName + ": ";
                }

                if (a_sigAppearanceFieldVO.Name.Equals(Constants.Constants.SIGNED_BY))
                {
                    strText += a_signerAlias;
                }
                else if (a_sigAppearanceFieldVO.Name.Equals(Constants.Constants.SIGNING_DATE))
                {
                    // DateTime.Now.ToString() gives the server's local time formatted by its
                    // current culture.
                    strText += System.DateTime.Now.ToString();
                }
                else
                {
                    strText += a_sigAppearanceFieldVO.Value;
                }
               
                SigAppearanceFontVO objFontVO = a_sigAppearanceFieldVO.Font;
                Color color = new Color(objFontVO.R, objFontVO.G, objFontVO.B);
                a_pdfTemplate.SetColorFill(color);

                Font objUtf8Font = null;
                if (m_strFontRepository != null && !m_strFontRepository.Equals(""))
                {
                    // With a font repository the font is embedded with Identity-H encoding, so
                    // text outside a single code page can render. Without one, text is limited to
                    // the CP1252 code page and the font is not embedded.
                    objUtf8Font = FontFactory.GetFont(objFontVO.FontName, BaseFont.IDENTITY_H, true);
                }
                else
                {
                    objUtf8Font = FontFactory.GetFont(objFontVO.FontName, BaseFont.CP1252, false);
                }

                BaseFont objUtf8BaseFont = objUtf8Font.GetCalculatedBaseFont(false);
                Rectangle objPdfRect = ScreenRectToPdfRect(a_sigAppearanceFieldVO, a_pdfTemplate.BoundingBox);
               
                a_pdfTemplate.BeginText();
                a_pdfTemplate.SetFontAndSize(objUtf8BaseFont, objFontVO.FontSize);  
                // The text starts at the bottom-left of the field's rectangle and is drawn as one
                // line; nothing here wraps or clips it to the rectangle.
                a_pdfTemplate.SetTextMatrix(objPdfRect.Left, objPdfRect.Bottom);
                a_pdfTemplate.ShowText(strText);
                a_pdfTemplate.EndText();            
            }
            else
            {
                byte[] arrImage = null;
                // Invalid Base64 throws FormatException, and bytes that are not an image make
                // Image.FromStream throw. Both propagate out of SetAppearance.
                arrImage = System.Convert.FromBase64String(a_sigAppearanceFieldVO.Value);
                MemoryStream objMemoryStream = new MemoryStream(arrImage);
                System.Drawing.Image objImg = System.Drawing.Image.FromStream(objMemoryStream);

                System.Drawing.Size imageSize = new System.Drawing.Size(objImg.Width, objImg.Height);
                System.Drawing.Size calculatedSize = new System.Drawing.Size((int)a_sigAppearanceFieldVO.Width,(int)a_sigAppearanceFieldVO.Height);
                // scaledSize is used only to centre the image; the actual scaling is done below by
                // iText's ScaleToFit on the field rectangle.
                System.Drawing.Size scaledSize = ScaleToFit(imageSize, calculatedSize);

                iTextSharp.text.Image objPdfImg = iTextSharp.text.Image.GetInstance(objImg, null);
                Rectangle objPdfRectangle1 = ScreenRectToPdfRect(a_sigAppearanceFieldVO, a_pdfTemplate.BoundingBox);
                // Both rectangles are computed identically: the first receives the border
                // settings, and the second supplies the fit size.
                Rectangle objPdfRectangle2 = ScreenRectToPdfRect(a_sigAppearanceFieldVO, a_pdfTemplate.BoundingBox);

                if (a_sigAppearanceFieldVO.ShowBorder)
                {
                    // With a border, the image is offset 2 points and fitted 4 points smaller in
                    // each dimension, which leaves a margin inside the 0.2-point frame.
                    objPdfImg.SetAbsolutePosition((objPdfRectangle1.Left + 2) + ((objPdfRectangle1.Width / 2) - (float)scaledSize.Width / 2),
                                                  (objPdfRectangle1.Bottom + 2) + ((objPdfRectangle1.Height / 2) - (float)scaledSize.Height / 2));

                    objPdfImg.ScaleToFit(objPdfRectangle2.Width - 4, objPdfRectangle2.Height - 4);

                    objPdfRectangle1.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER | Rectangle.BOTTOM_BORDER | Rectangle.TOP_BORDER;
                    Color bColor = new Color(a_sigAppearanceFieldVO.Border.R, a_sigAppearanceFieldVO.Border.G, a_sigAppearanceFieldVO.Border.B);
                    objPdfRectangle1.BorderColor = bColor;
                    objPdfRectangle1.BorderWidth = 0.2f;
                    a_pdfTemplate.Rectangle(objPdfRectangle1);
                }
                else
                {
                    objPdfImg.SetAbsolutePosition(objPdfRectangle1.Left + ((objPdfRectangle1.Width / 2) - (float)scaledSize.Width / 2),
                                                  objPdfRectangle1.Bottom + ((objPdfRectangle1.Height / 2) - (float)scaledSize.Height / 2));
                    objPdfImg.ScaleToFit(objPdfRectangle2.Width, objPdfRectangle2.Height);
                }
                a_pdfTemplate.AddImage(objPdfImg);
            }
        }

        /// <summary>
        /// Fits the image inside the target box while keeping its aspect ratio, using integer
        /// arithmetic. For a 400 × 200 image in a 100 × 100 box, 100·400 &gt; 100·200, so width
        /// limits and the result is 100 × 50. A 200 × 400 image in the same box gives 50 × 100. A
        /// zero image width or height makes the integer division throw.
        /// </summary>
        private System.Drawing.Size ScaleToFit(System.Drawing.Size a_imageDimension, System.Drawing.Size a_calDimension)
        {
            if ((a_calDimension.Height * a_imageDimension.Width) > (a_calDimension.Width * a_imageDimension.Height))
            {
                return new System.Drawing.Size((int)a_calDimension.Width, (int)(a_calDimension.Width * a_imageDimension.Height / a_imageDimension.Width));
            }
            return new System.Drawing.Size((int)(a_calDimension.Height * a_imageDimension.Width / a_imageDimension.Height), (int)a_calDimension.Height);
        }

        /// <summary>
        /// Converts a field rectangle given from the top-left, with y growing downward, into PDF
        /// coordinates, where y grows upward. In a box with left 0 and top 100, a field at X 10, Y
        /// 20 with size 50 × 30 becomes lower-left (10, 50) and upper-right (60, 80).
        /// </summary>
        private Rectangle ScreenRectToPdfRect(SigAppearanceFieldVO a_sigAppearanceFieldVO, Rectangle a_rect2Pdf)
        {
            float nX1 = a_sigAppearanceFieldVO.X;
            float nY1 = a_sigAppearanceFieldVO.Y;
            float nX2 = (a_sigAppearanceFieldVO.X + a_sigAppearanceFieldVO.Width);
            float nY2 = (a_sigAppearanceFieldVO.Y + a_sigAppearanceFieldVO.Height);

            Rectangle objRect = new Rectangle(
                                               nX1 + a_rect2Pdf.Left,
                                               a_rect2Pdf.Top - (nY2),
                                               nX2 + a_rect2Pdf.Left,
                                               a_rect2Pdf.Top - (nY1));
            return objRect;
        }

        public void SetFontRepository(String a_strFontRepository)
        {
            this.m_strFontRepository = a_strFontRepository;
        }
    }   
}
