/*
 * Draws the visible appearance of a PDF signature from a set of configured fields, each of which
 * is a text line or an image placed by screen-style coordinates. SetAppearance reorders the
 * fields, optionally moves fields that have values into the slots of fields that are empty, and
 * draws each field into an inner template through AddSigAppearanceObject. The inner template is
 * then scaled to fit layer 2 of the signature appearance, with an optional border. The setters
 * must be called before SetAppearance, because the font repository, adjustment and signing time
 * are read only there.
 */
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Image = iTextSharp.text.Image;
using Rectangle = iTextSharp.text.Rectangle;
using Color = iTextSharp.text.BaseColor;
using Font = iTextSharp.text.Font;
using DrawingRectangle = System.Drawing.Rectangle;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Util;
using Com.Dallanix.ADSS.Client.API.Util;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.BO
{
    public class PDFSignatureAppearanceDesigner
    {
        /// <summary>
        /// Receives the finished drawing on its layer 2.
        /// </summary>
        private PdfSignatureAppearance m_objPdfSigApp;
        private String m_strFontRepository;
        private SignatureAppearanceSettingVO m_objSigAppSettingVO;
        /// <summary>
        /// Fields that are not images and have an empty Value, keyed by Name. These are the free
        /// slots whose positions fields with values may take over when the adjustment is nonzero.
        /// </summary>
        private Hashtable m_htAvailableObjects = new Hashtable();
        /// <summary>
        /// Fields that are not images and have a value, filled by GetAvailableSigAppearanceObjects.
        /// SetAppearance empties the list as it places each field.
        /// </summary>
        private List<SigAppearanceFieldVO> m_listValuedObjects = new List<SigAppearanceFieldVO>();

        private PDFParser m_objPdfParser;
        private DateTime m_calSigningTime;
        /// <summary>
        /// When set, this string is printed as the signing date instead of formatting
        /// m_calSigningTime.
        /// </summary>
        private String m_strSigningTime;
        /// <summary>
        /// Zero turns off field repositioning. Otherwise it is the X tolerance used to snap fields
        /// with values to the shared left column.
        /// </summary>
        private float m_fVisibleAttributeAdjustment;
        /// <summary>
        /// The X coordinate that snapped fields are moved to. Zero means not yet found.
        /// </summary>
        private float m_fBasePosition;
        /// <summary>
        /// The smallest Y among the free slots, kept as a side effect of
        /// GetAvailableMinimumFieldPosition. Zero means no slot is free.
        /// </summary>
        private float m_fAvailableMinimumY;

        public PDFSignatureAppearanceDesigner(PdfSignatureAppearance a_objPdfSigApp,
                                              SignatureAppearanceSettingVO a_objSigAppSettingVO,
                                              PDFParser a_objPdfParser)
        {
            this.m_objPdfSigApp = a_objPdfSigApp;
            this.m_objSigAppSettingVO = a_objSigAppSettingVO;
            this.m_objPdfParser = a_objPdfParser;
        }

        /// <summary>
        /// Draws every field into a template of the configured size, then adds that template as one
        /// image to layer 2, keeping its aspect ratio and centring it.
        /// </summary>
        public void SetAppearance()
        {
            m_objPdfSigApp.Acro6Layers = true;
            PdfTemplate l_n2 = m_objPdfSigApp.GetLayer(2);
            // Fields are drawn here in their own coordinate space, so a field's X and Y are
            // relative to the configured width and height, not to the layer's box.
            PdfTemplate l_tempN2 = l_n2.CreateTemplate(m_objSigAppSettingVO.Width, m_objSigAppSettingVO.Height);

            if (m_strFontRepository != null && !m_strFontRepository.Equals(""))
            {
                // Registers the directory so that the FontFactory.GetFont calls in GetBaseFont can
                // find fonts from it by name.
                FontFactory.RegisterDirectory(m_strFontRepository);
            }

            // Images come first so that text drawn later paints over them.
            ArrayList l_fieldsVOList = ReOrderFields(m_objSigAppSettingVO.SigAppearanceFields);

            string l_strSignerAlias = "";
            // The SIGNED_BY field's own Value becomes the text printed for that field in
            // AddSigAppearanceObject.
            if (m_objSigAppSettingVO.SigAppearanceFields.ContainsKey(Constants.Constants.SIGNED_BY))
            {
                SigAppearanceFieldVO l_objSigAppFieldVO = (SigAppearanceFieldVO)m_objSigAppSettingVO.SigAppearanceFields[Constants.Constants.SIGNED_BY];
                l_strSignerAlias = l_objSigAppFieldVO.Value;
            }

            // Sorts the fields into free slots and a list of fields with values, and takes the
            // left column as the smallest X among the free slots.
            if (m_fVisibleAttributeAdjustment != 0)
            {
                m_htAvailableObjects = GetAvailableSigAppearanceObjects(m_objSigAppSettingVO.SigAppearanceFields);
                m_fBasePosition = GetAvailableMinimumFieldPosition(m_htAvailableObjects);
            }

            for (int i = 0; i < l_fieldsVOList.Count; i++)
            {
                SigAppearanceFieldVO l_objSigAppFieldVO = (SigAppearanceFieldVO)l_fieldsVOList[i];

                // When adjustment is on, the first field reached that has a value triggers the
                // placing and drawing of every field in the list at once. After the list is empty,
                // later fields go through the else branch.
                if (m_fVisibleAttributeAdjustment != 0 && m_listValuedObjects.Count > 0)
                {
                    if (m_listValuedObjects.Contains(l_objSigAppFieldVO))
                    {
                        // find minimum position of valued fields.
                        m_listValuedObjects.Sort();
                        // The column becomes the smallest X over both the free slots and the
                        // fields with values. For example, free slots at X 30 and fields with
                        // values at X 20 give a base of 20.
                        float l_minPosition = GetValuedMinimumFieldPosition(m_listValuedObjects);
                        if (m_fBasePosition == 0 || m_fBasePosition > l_minPosition)
                        {
                            m_fBasePosition = l_minPosition;
                        }

                        // Each pass takes the head of the list and removes it at the end, so the
                        // loop runs once per field with a value.
                        while (m_listValuedObjects.Count > 0)
                        {
                            l_objSigAppFieldVO = m_listValuedObjects[0];
                            // Called only to refresh m_fAvailableMinimumY after earlier passes
                            // changed the table. The X it returns is discarded.
                            GetAvailableMinimumFieldPosition(m_htAvailableObjects);

                            // One of the two bounds is always the larger, so this is true when X
                            // is at most the base plus the absolute adjustment. For example, with
                            // a base of 20 and an adjustment of 5, X 25 snaps but X 26 does not.
                            if (l_objSigAppFieldVO.X <= (m_fBasePosition - m_fVisibleAttributeAdjustment) ||
                                l_objSigAppFieldVO.X <= (m_fBasePosition + m_fVisibleAttributeAdjustment))
                            {
                                l_objSigAppFieldVO.X = m_fBasePosition;

                                // Moves the field up into the highest free slot. The field's old
                                // position, cloned before Y changes, is added back as a new free
                                // slot for the fields that follow.
                                if (m_fAvailableMinimumY != 0 && m_fAvailableMinimumY < l_objSigAppFieldVO.Y)
                                {
                                    SigAppearanceFieldVO l_objClonedFieldVO = GetSigAppearanceClone(l_objSigAppFieldVO);
                                    m_htAvailableObjects.Add(l_objClonedFieldVO.Name, l_objClonedFieldVO);
                                    // set current field Y-position at minimum Y of hash table.
                                    l_objSigAppFieldVO.Y = m_fAvailableMinimumY;
                                    // remove object from hash table for which Y-position is set.
                                    RemoveSigAppearanceObject(m_htAvailableObjects, m_fAvailableMinimumY);
                                }
                            }

                            // The field's X and Y are already final here, because
                            // AddSigAppearanceObject reads them to place the text.
                            AddSigAppearanceObject(l_tempN2, l_objSigAppFieldVO, l_strSignerAlias);
                            m_listValuedObjects.Remove(l_objSigAppFieldVO);
                        }
                    }
                }
                else
                {
                    // Fields with an empty Value draw nothing in AddSigAppearanceObject.
                    AddSigAppearanceObject(l_tempN2, l_objSigAppFieldVO, l_strSignerAlias);
                }
            }

            // Fits the inner template into layer 2's box. For example, a 200 by 100 image in a 100
            // by 100 box takes the first branch: X 0, Y (100 - 50) / 2 = 25, width 100, height 50.
            Image image = Image.GetInstance(l_tempN2);
            DrawingRectangle r;
            r = new DrawingRectangle();
            float l_fRatio = image.Width / image.Height;
            float l_fRatio1 = l_n2.BoundingBox.Width / l_n2.BoundingBox.Height;
            if (l_fRatio > l_fRatio1)
            {
                r.X = 0;
                // The cast applies before the division by 2, so the offset is an integer division.
                r.Y = (int)(l_n2.BoundingBox.Height - l_n2.BoundingBox.Width / l_fRatio) / 2;
                r.Width = (int)l_n2.BoundingBox.Width;
                r.Height = (int)(l_n2.BoundingBox.Width / l_fRatio);
            }
            else
            {
                r.X = (int)(l_n2.BoundingBox.Width - l_n2.BoundingBox.Height * l_fRatio) / 2;
                r.Y = 0;
                r.Width = (int)(l_n2.BoundingBox.Height * l_fRatio);
                r.Height = (int)l_n2.Height;
            }
            image.SetAbsolutePosition(r.X, r.Y);
            image.ScaleAbsolute(r.Width, r.Height);

            l_n2.AddImage(image);

            // Strokes the layer's bounding box as a 1-unit box in the configured RGB colour.
            if (m_objSigAppSettingVO.SigAppearanceBorder)
            {
                Rectangle borderRect = l_n2.BoundingBox;
                borderRect.Border = Rectangle.BOX;
                Color borderColor = new Color(m_objSigAppSettingVO.R, m_objSigAppSettingVO.G, m_objSigAppSettingVO.B);
                borderRect.BorderColor = borderColor;
                borderRect.BorderWidth = 1;
                l_n2.Rectangle(l_n2.BoundingBox);
            }
        }

        /// <summary>
        /// Draws one field into the template. Logo and hand signature fields are decoded as images
        /// and fitted to their rectangle. Other fields are written as a single text column, and
        /// only when they have a value.
        /// </summary>
        private void AddSigAppearanceObject(PdfTemplate a_pdfTemplate,
                                            SigAppearanceFieldVO a_sigAppearanceFieldVO,
                                            String a_signerAlias)
        {
            if (a_sigAppearanceFieldVO.Name.Equals(Constants.Constants.COMPANY_LOGO) ||
               a_sigAppearanceFieldVO.Name.Equals(Constants.Constants.HAND_SIGNATURE))
            {
                byte[] imgData = null;
                imgData = Com.Dallanix.ADSS.Client.API.Util.Util.Decode(a_sigAppearanceFieldVO.Value);
                System.IO.MemoryStream ms = new System.IO.MemoryStream(imgData);
                System.Drawing.Image drawingImage = System.Drawing.Image.FromStream(ms);

                // The image is redrawn onto a new bitmap cleared to transparent, then saved in the
                // source image's own format to get the bytes iTextSharp loads.
                System.Drawing.Image drawingImageWithBorder = new System.Drawing.Bitmap(drawingImage.Width, drawingImage.Height);

                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(drawingImageWithBorder);
                g.Clear(System.Drawing.Color.Transparent);
                g.DrawImage(drawingImage, 0, 0, drawingImage.Width, drawingImage.Height);

                System.IO.MemoryStream msw = new System.IO.MemoryStream();
                drawingImageWithBorder.Save(msw, Util.Util.getImageFormat(drawingImage));

                Dimension imagesDimensions = new Dimension(drawingImage.Width, drawingImage.Height);
                // The field's width and height are truncated to whole units before fitting.
                Dimension calculatedDimensions = new Dimension((int)a_sigAppearanceFieldVO.Width, (int)a_sigAppearanceFieldVO.Height);

                // get needed dimension of image to display
                Dimension neededByDimension = ScaleToFit(imagesDimensions, calculatedDimensions);
           
                // Create iTextSharp image instance and set rectangle using two points.
                Image image = Image.GetInstance(msw.ToArray());
          
                // set the converted rectangle as image's rectangle and then add image to document page.
                Rectangle imageRect = ScreenRectToPdfRect(a_sigAppearanceFieldVO, a_pdfTemplate.BoundingBox);
                // Holds the same coordinates as imageRect. Its width and height cap the iTextSharp
                // scaling.
                Rectangle borderRect = ScreenRectToPdfRect(a_sigAppearanceFieldVO, a_pdfTemplate.BoundingBox);

                if (a_sigAppearanceFieldVO.ShowBorder)
                {
                    // Centres the fitted size inside the field's PDF rectangle. iTextSharp's
                    // ScaleToFit then scales the image within the rectangle and keeps its aspect
                    // ratio.
                    image.SetAbsolutePosition((float)(imageRect.Left + (imageRect.Width / 2 - neededByDimension.Width / 2)), (float)(imageRect.Bottom + (imageRect.Height / 2 - neededByDimension.Height/2)));
                    image.ScaleToFit(borderRect.Width, borderRect.Height);
                    // set border
                    image.Border = Rectangle.BOX;

                    Color borderColor = new Color(a_sigAppearanceFieldVO.Border.R, a_sigAppearanceFieldVO.Border.G, a_sigAppearanceFieldVO.Border.B);
                    image.BorderColor = borderColor;
                    image.BorderWidth = 0.2f;
                    a_pdfTemplate.AddImage(image);

                }
                else
                {
                    image.SetAbsolutePosition((float)(imageRect.Left + (imageRect.Width / 2 - neededByDimension.Width / 2)), (float)(imageRect.Bottom + (imageRect.Height / 2 - neededByDimension.Height / 2)));
                    image.ScaleToFit(borderRect.Width, borderRect.Height);
                }
                    a_pdfTemplate.AddImage(image);
            }
            else
            {
                // A null or empty Value skips the field completely, so no label is written either.
                if (a_sigAppearanceFieldVO.Value != null && !a_sigAppearanceFieldVO.Value.Equals(""))
                {
                    System.Text.StringBuilder l_strContent = new System.Text.StringBuilder("");
                    // The text column always spans the inner template's width less 10. This
                    // changes the field object, and the change is also seen by clones made later.
                    a_sigAppearanceFieldVO.Width = m_objSigAppSettingVO.Width - 10;
                    if (a_sigAppearanceFieldVO.ShowLabel)
                    {
                        l_strContent.Append(a_sigAppearanceFieldVO.LabelName);
                        l_strContent.Append(": ");
                    }
                    // Signer, date and other fields are printed after an optional "Label: "
                    // prefix.
                    if (a_sigAppearanceFieldVO.Name.Equals(Constants.Constants.SIGNED_BY))
                    {
                        l_strContent.Append(a_signerAlias);
                    }
                    else if (a_sigAppearanceFieldVO.Name.Equals(Constants.Constants.SIGNING_DATE))
                    {
                        // The string overload of SetSigningTime takes precedence. If neither
                        // overload was called, the DateTime is its default value.
                        if (m_strSigningTime != null)
                        {
                            l_strContent.Append(m_strSigningTime);
                        }
                        else
                        {
                            // The field's Value is passed along with the time, so for this field
                            // the Value is not printed as is.
                            l_strContent.Append(Util.Util.SelectDateType(m_calSigningTime, a_sigAppearanceFieldVO.Value));
                        }
                    }
                    else
                    {
                        l_strContent.Append(a_sigAppearanceFieldVO.Value);
                    }

                    SigAppearanceFontVO l_objSigAppFontVO = a_sigAppearanceFieldVO.Font;

                    Color fontColor = new Color(l_objSigAppFontVO.R, l_objSigAppFontVO.G, l_objSigAppFontVO.B);
                    a_pdfTemplate.SetColorFill(fontColor);
                    // The font choice depends on the text, because a font already in the document
                    // is reused only if it covers every character.
                    BaseFont baseFont = GetBaseFont(l_objSigAppFontVO, l_strContent.ToString());
                    Rectangle colRect = ScreenRectToPdfRect(a_sigAppearanceFieldVO, a_pdfTemplate.BoundingBox);
                    Font font = new Font(baseFont, l_objSigAppFontVO.FontSize);

                    ColumnText columnText = new ColumnText(a_pdfTemplate);
                    // The rectangle is converted from top-down field coordinates into the
                    // template's bottom-up PDF space.
                    columnText.SetSimpleColumn(colRect.Left, colRect.Bottom, colRect.Right, colRect.Top);

                    // if text contain RTL language then set document direction to right to left
                    if (Util.Util.ContainsArabic(l_strContent.ToString()))
                    {
                        columnText.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
                    }
                    columnText.AddText(new Phrase(l_strContent.ToString(), font));
                    columnText.Go();
                }
            }
        }

        /// <summary>
        /// Returns the largest size with the image's aspect ratio that fits the box, found by
        /// comparing cross products. For example, an image of 400 by 200 in a box of 100 by 100:
        /// 100*400 &gt; 100*200, so the result is 100 by 100*200/400 = 50.
        /// </summary>
        private Dimension ScaleToFit(Dimension a_imageDimension, Dimension a_calDimension)
        {
             if (a_calDimension.Height * a_imageDimension.Width > a_calDimension.Width * a_imageDimension.Height)
            {
                return new Dimension((int)a_calDimension.Width, (int)(a_calDimension.Width * a_imageDimension.Height / a_imageDimension.Width));
            } else {
                return new Dimension((int)(a_calDimension.Height * a_imageDimension.Width / a_imageDimension.Height), (int)a_calDimension.Height);
            }
        }

        /// <summary>
        /// Converts a field's Y, which grows downward from the top, into PDF space, where Y grows
        /// upward. For example, with Left 0 and Top 100, a field at X 10, Y 20, width 50 and height
        /// 30 gives a rectangle from (10, 50) to (60, 80).
        /// </summary>
        private Rectangle ScreenRectToPdfRect(SigAppearanceFieldVO a_sigAppearanceFieldVO,
                                              Rectangle a_rect2Pdf)
        {
            float x1 = a_sigAppearanceFieldVO.X;
            float y1 = a_sigAppearanceFieldVO.Y;
            float x2 = a_sigAppearanceFieldVO.X + a_sigAppearanceFieldVO.Width;
            float y2 = a_sigAppearanceFieldVO.Y + a_sigAppearanceFieldVO.Height;

            // create rectangle that contain converted points
            Rectangle rect = new Rectangle((x1 + a_rect2Pdf.Left), (a_rect2Pdf.Top - y2), (x2 + a_rect2Pdf.Left), (a_rect2Pdf.Top - y1));
            return rect;
        }

        /// <summary>
        /// A non-empty path makes SetAppearance register the fonts and makes GetBaseFont use
        /// Identity-H embedded fonts.
        /// </summary>
        public void SetFontRepository(String a_strFontRepository)
        {
            m_strFontRepository = a_strFontRepository;
        }

        /// <summary>
        /// The int is stored as a float. Zero, the default, turns off repositioning.
        /// </summary>
        public void SetVisibleAttributeAdjustment(int a_iVisibleAttributeAdjustment)
        {
            m_fVisibleAttributeAdjustment = a_iVisibleAttributeAdjustment;
        }

        public void SetSigningTime(DateTime value)
        {
            m_calSigningTime = value;
        }

        /// <summary>
        /// This text is printed as is and takes priority over the DateTime overload.
        /// </summary>
        public void SetSigningTime(String value)
        {
            m_strSigningTime = value;
        }

        /// <summary>
        /// Returns the smallest X among free slots that are not images, and sets
        /// m_fAvailableMinimumY to their smallest Y. On an empty table both keep their old values,
        /// and m_fAvailableMinimumY is not reset.
        /// </summary>
        private float GetAvailableMinimumFieldPosition(Hashtable a_htSigAppearanceFields)
        {
            float l_minimumValue = 0;
            foreach (DictionaryEntry dictionaryEntry in a_htSigAppearanceFields)
            {
                SigAppearanceFieldVO l_objSigAppFieldVO = (SigAppearanceFieldVO)dictionaryEntry.Value;

                if (l_objSigAppFieldVO.Name.Equals(Constants.Constants.COMPANY_LOGO) ||
                    l_objSigAppFieldVO.Name.Equals(Constants.Constants.HAND_SIGNATURE))
                {
                    continue;
                }

                // Zero marks "nothing seen yet", so a slot at X 0 is overwritten, X and Y both, by
                // the next slot.
                if (l_minimumValue != 0)
                {
                    if (l_minimumValue > l_objSigAppFieldVO.X)
                    {
                        l_minimumValue = l_objSigAppFieldVO.X;
                    }

                    if (m_fAvailableMinimumY > l_objSigAppFieldVO.Y)
                    {
                        m_fAvailableMinimumY = l_objSigAppFieldVO.Y;
                    }
                }
                else
                {
                    l_minimumValue = l_objSigAppFieldVO.X;
                    m_fAvailableMinimumY = l_objSigAppFieldVO.Y;
                }
            }
            return l_minimumValue;
        }

        /// <summary>
        /// The smallest X in the list, with the same rule that zero means unset as
        /// GetAvailableMinimumFieldPosition.
        /// </summary>
        private float GetValuedMinimumFieldPosition(List<SigAppearanceFieldVO> a_listSigAppFields)
        {
            float l_minimumValue = 0;
            for (int i = 0; i < a_listSigAppFields.Count; i++)
            {
                SigAppearanceFieldVO l_objSigAppFieldVO = a_listSigAppFields[i];

                if (l_minimumValue != 0)
                {
                    if (l_minimumValue > l_objSigAppFieldVO.X)
                    {
                        l_minimumValue = l_objSigAppFieldVO.X;
                    }
                }
                else
                {
                    l_minimumValue = l_objSigAppFieldVO.X;
                }
            }
            return l_minimumValue;
        }

        /// <summary>
        /// Builds the table of free slots and, as a side effect, appends each field that has a
        /// value to m_listValuedObjects. Image fields go to neither.
        /// </summary>
        private Hashtable GetAvailableSigAppearanceObjects(Hashtable a_htSigAppearanceFields)
        {
            Hashtable l_htAvailableObjects = new Hashtable();
            foreach (DictionaryEntry dictionaryEntry in a_htSigAppearanceFields)
            {
                SigAppearanceFieldVO l_objSigAppFieldVO = (SigAppearanceFieldVO)dictionaryEntry.Value;

                if (l_objSigAppFieldVO.Name.Equals(Constants.Constants.COMPANY_LOGO) ||
                    l_objSigAppFieldVO.Name.Equals(Constants.Constants.HAND_SIGNATURE))
                {
                    continue;
                }

                // Hashtable.Add throws if two free slots share a Name.
                if (l_objSigAppFieldVO.Value == null || l_objSigAppFieldVO.Value.Equals(""))
                {
                    l_htAvailableObjects.Add(l_objSigAppFieldVO.Name, l_objSigAppFieldVO);
                }
                else
                {
                    m_listValuedObjects.Add(l_objSigAppFieldVO);
                }
            }
            return l_htAvailableObjects;
        }

        /// <summary>
        /// Removes the first free slot whose Y equals the given value, meaning the slot a field has
        /// just taken.
        /// </summary>
        private void RemoveSigAppearanceObject(Hashtable a_htSigAppearanceFields, float a_fMinimumValue)
        {
            foreach (DictionaryEntry dictionaryEntry in a_htSigAppearanceFields)
            {
                SigAppearanceFieldVO l_objSigAppFieldVO = (SigAppearanceFieldVO)dictionaryEntry.Value;

                if (l_objSigAppFieldVO.Y == a_fMinimumValue)
                {
                    a_htSigAppearanceFields.Remove(l_objSigAppFieldVO.Name);
                    if (a_htSigAppearanceFields.Count == 0)
                    {
                        // Once no slot is left, a zero minimum Y stops SetAppearance from moving
                        // any more fields upward.
                        m_fAvailableMinimumY = 0;
                    }
                    // Leaving the loop right after Remove is required, because changing a
                    // Hashtable while enumerating it makes the next MoveNext throw.
                    break;
                }
            }
        }

        /// <summary>
        /// Copies the field with new font and border objects. Later changes to the original's X, Y
        /// or Width then leave the saved slot position unchanged.
        /// </summary>
        private SigAppearanceFieldVO GetSigAppearanceClone(SigAppearanceFieldVO a_objSigAppField)
        {
            SigAppearanceFieldVO l_objClonedSigAppFieldVO = new SigAppearanceFieldVO();
            l_objClonedSigAppFieldVO.Name = a_objSigAppField.Name;
            l_objClonedSigAppFieldVO.ShowLabel = a_objSigAppField.ShowLabel;
            l_objClonedSigAppFieldVO.ShowBorder = a_objSigAppField.ShowBorder;
            l_objClonedSigAppFieldVO.Value = a_objSigAppField.Value;
            l_objClonedSigAppFieldVO.LabelName = a_objSigAppField.LabelName;
            l_objClonedSigAppFieldVO.X = a_objSigAppField.X;
            l_objClonedSigAppFieldVO.Y = a_objSigAppField.Y;
            l_objClonedSigAppFieldVO.Height = a_objSigAppField.Height;
            l_objClonedSigAppFieldVO.Width = a_objSigAppField.Width;
            l_objClonedSigAppFieldVO.ImageName = a_objSigAppField.ImageName;

            SigAppearanceFontVO l_objClonedFontVO = new SigAppearanceFontVO();
            l_objClonedFontVO.FontName = a_objSigAppField.Font.FontName;
            l_objClonedFontVO.FontSize = a_objSigAppField.Font.FontSize;
            l_objClonedFontVO.R = a_objSigAppField.Font.R;
            l_objClonedFontVO.G = a_objSigAppField.Font.G;
            l_objClonedFontVO.B = a_objSigAppField.Font.B;

            l_objClonedSigAppFieldVO.Font = l_objClonedFontVO;

            // The border is copied only when ShowBorder is set. Otherwise the clone keeps a new
            // object's default Border.
            if (a_objSigAppField.ShowBorder)
            {
                SigAppearanceBorderVO l_objClonedBorder = new SigAppearanceBorderVO();
                l_objClonedBorder.X = a_objSigAppField.Border.X;
                l_objClonedBorder.Y = a_objSigAppField.Border.Y;
                l_objClonedBorder.Width = a_objSigAppField.Border.Width;
                l_objClonedBorder.Height = a_objSigAppField.Border.Height;
                l_objClonedBorder.R = a_objSigAppField.Border.R;
                l_objClonedBorder.G = a_objSigAppField.Border.G;
                l_objClonedBorder.B = a_objSigAppField.Border.B;

                l_objClonedSigAppFieldVO.Border = l_objClonedBorder;
            }

            return l_objClonedSigAppFieldVO;
        }

        /// <summary>
        /// Picks the font for a text field. With a font repository, it tries to reuse a matching
        /// font already embedded in the parsed document, and falls back to the FontFactory font
        /// when that font lacks a character of the content.
        /// </summary>
        private BaseFont GetBaseFont(SigAppearanceFontVO obj_sigAppFont, String a_strContent)
        {
            Font l_itextFont = null;
            if (m_strFontRepository != null && !m_strFontRepository.Equals(""))
            {
                // Identity-H with embedding allows characters outside CP1252, such as Arabic,
                // which the RTL check in AddSigAppearanceObject handles.
                l_itextFont = FontFactory.GetFont(obj_sigAppFont.FontName, "Identity-H", true, obj_sigAppFont.FontSize);
            }
            else
            {
                l_itextFont = FontFactory.GetFont(obj_sigAppFont.FontName, BaseFont.CP1252, false, obj_sigAppFont.FontSize);
            }

            BaseFont l_baseFont = l_itextFont.GetCalculatedBaseFont(false);
            if (m_strFontRepository != null && !m_strFontRepository.Equals(""))
            {
                // Returns -1 when the document has no embedded font of this type. A non-negative
                // value is the object number used for the reference below.
                int xref = Util.Util.IsFontAlreadyEmbedded(m_objPdfParser, l_baseFont.FontType);
                if (xref != -1)
                {
                    // The port keeps this constructor internal.
                    PrIndirectReference indRef = (PrIndirectReference)Activator.CreateInstance(typeof(PrIndirectReference), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { m_objPdfParser.GetReader(), xref, 0 }, null);
                    // Builds the font from the document's existing font object at that object
                    // number, generation 0, rather than embedding it again.
                    l_baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(indRef);

                    if (Util.Util.FontHasAllChars(l_baseFont, a_strContent))
                    {
                        return l_baseFont;
                    }
                    else
                    {
                        l_baseFont = l_itextFont.GetCalculatedBaseFont(false);
                    }
                }
            }
            return l_baseFont;
        }

        /// <summary>
        /// Returns the logo first, the hand signature second, and then the other fields in the
        /// Hashtable's enumeration order, which is not guaranteed.
        /// </summary>
        private ArrayList ReOrderFields(Hashtable a_htFields)
        {
            ArrayList l_listSignerFields = new ArrayList();
            // The Hashtable indexer yields null for a missing key, so an absent image field is
            // left out.
            if (a_htFields[Constants.Constants.COMPANY_LOGO] != null)
            {
                l_listSignerFields.Add(a_htFields[Constants.Constants.COMPANY_LOGO]);
            }
            if (a_htFields[Constants.Constants.HAND_SIGNATURE] != null)
            {
                l_listSignerFields.Add(a_htFields[Constants.Constants.HAND_SIGNATURE]);
            }

            foreach (String l_strFieldName in a_htFields.Keys)
            {
                if (l_strFieldName.Equals(Constants.Constants.COMPANY_LOGO) ||
                    l_strFieldName.Equals(Constants.Constants.HAND_SIGNATURE))
                {
                    continue;
                }
                l_listSignerFields.Add(a_htFields[l_strFieldName]);
            }
            return l_listSignerFields;
        }
    }
}
