/*
 * Parses a signature appearance XML document into a SignatureAppearanceSettingVO. That object
 * holds the overall size and name, a border flag and color, and a table of field settings keyed by
 * field name. Each constructor wraps its input (bytes, a file path or a stream) in one
 * XmlTextReader and then runs Load, which makes a single forward pass over that reader. That pass
 * fills both the settings object and the font-name list, so the getters only reflect what it read.
 * Missing numeric attributes read as 0 and missing boolean attributes as false, because Convert
 * maps null strings to those values.
 */
using System;
using System.Collections;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Constants;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using System.IO;
using System.Xml;
using System.Globalization;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    /// <summary>
    /// This class is used to read signature appearance XML file.
    /// </summary>
    public class PDFSignatureAppearance
    {
        private SignatureAppearanceSettingVO m_objSigAppearanceSettingsVO;
        /// <summary>
        /// Forward-only reader created by a constructor and consumed by the single pass in Load.
        /// </summary>
        private XmlTextReader m_objXmlTextReader;
        /// <summary>
        /// Font names gathered by Load in document order, repeats included; GetFontNames copies
        /// them out.
        /// </summary>
        private ArrayList m_listFonts = new System.Collections.ArrayList();

        public PDFSignatureAppearance(byte[] a_byteSignatureAppXml)
        {
            MemoryStream objMemoryStream = new MemoryStream(a_byteSignatureAppXml);
            m_objXmlTextReader = new XmlTextReader(objMemoryStream);
            Load();
        }

        public PDFSignatureAppearance(string a_StrSignatureAppFileName)
        {
            m_objXmlTextReader = new XmlTextReader(a_StrSignatureAppFileName);
            Load();
        }

        public PDFSignatureAppearance(MemoryStream a_objSignatureAppXml)
        {
            m_objXmlTextReader = new XmlTextReader(a_objSignatureAppXml);
            Load();
        }

        public void Load()
        {
            m_objSigAppearanceSettingsVO = new SignatureAppearanceSettingVO();
            Hashtable htSigAppearance = new Hashtable();
            SigAppearanceFieldVO objSigFieldVO = null;
            // With no resolver, the reader does not fetch external resources such as DTDs or
            // entities that the XML refers to.
            m_objXmlTextReader.XmlResolver = null;

            // Only element nodes are examined here. Once FIELDS is reached, its inner loop reads
            // to the end of the document, so a signature appearance or border element placed after
            // FIELDS is never seen by these outer branches.
            while (m_objXmlTextReader.Read())
            {
                if (m_objXmlTextReader.NodeType == XmlNodeType.Element)
                {

                    if (m_objXmlTextReader.Name.Equals(Constants.Constants.SIGNATURE_APPERANCE))
                    {   
                        // Sizes are parsed with the invariant culture, so "120.5" reads as 120.5
                        // whatever the machine's locale is; a missing attribute gives 0.
                        m_objSigAppearanceSettingsVO.Height = Convert.ToSingle(Convert.ToDouble(m_objXmlTextReader.GetAttribute(Constants.Constants.HEIGHT), CultureInfo.InvariantCulture));
                        m_objSigAppearanceSettingsVO.Width = Convert.ToSingle(Convert.ToDouble(m_objXmlTextReader.GetAttribute(Constants.Constants.WIDTH), CultureInfo.InvariantCulture));
                        m_objSigAppearanceSettingsVO.Name = m_objXmlTextReader.GetAttribute(Constants.Constants.NAME);

                    }
                    else if (m_objXmlTextReader.Name.Equals(Constants.Constants.BORDER))
                    {
                        // The border flag keeps its default unless the attribute is present.
                        // Convert.ToBoolean accepts "true" or "false" in any letter case and
                        // throws on anything else.
                        if (m_objXmlTextReader.GetAttribute(Constants.Constants.SIGNATURE_APPEARANCE_BORDER) != null)
                        {
                            m_objSigAppearanceSettingsVO.SigAppearanceBorder = Convert.ToBoolean(m_objXmlTextReader.GetAttribute(Constants.Constants.SIGNATURE_APPEARANCE_BORDER));
                        }

                        // The border color is taken from the first color element nested inside the
                        // border, read as three 16-bit integers.
                        m_objXmlTextReader.ReadToDescendant(Constants.Constants.COLOR);
                        m_objSigAppearanceSettingsVO.R = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.R));
                        m_objSigAppearanceSettingsVO.G = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.G));
                        m_objSigAppearanceSettingsVO.B = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.B));
                    }
                    else if (m_objXmlTextReader.Name.Equals(Constants.Constants.FIELDS))
                    {
                        // Each start tag named FIELD begins a new field record. Every other node
                        // at this level is passed over, and the fields' own end tags are consumed
                        // by the child loop below.
                        while (m_objXmlTextReader.Read())
                        {
                            if (m_objXmlTextReader.Name.Equals(Constants.Constants.FIELD))
                            {
                                objSigFieldVO = new SigAppearanceFieldVO();
                                // A missing border or show-label attribute gives false.
                                objSigFieldVO.ShowBorder = Convert.ToBoolean(m_objXmlTextReader.GetAttribute("border"));
                                objSigFieldVO.LabelName = m_objXmlTextReader.GetAttribute(Constants.Constants.LABEL_NAME);
                                objSigFieldVO.Name = m_objXmlTextReader.GetAttribute(Constants.Constants.NAME);
                                objSigFieldVO.ShowLabel = Convert.ToBoolean(m_objXmlTextReader.GetAttribute(Constants.Constants.SHOW_LABEL));

                                // Reads the children of one field until the next node named as a
                                // field, which is its own end tag; an empty field element has no
                                // children and no end tag, so nothing is read for it.
                                bool blnHasChildren = !m_objXmlTextReader.IsEmptyElement;
                                while (blnHasChildren && m_objXmlTextReader.Read())
                                {

                                    // The field's closing tag matches here and ends its children.
                                    if (m_objXmlTextReader.Name.Equals(Constants.Constants.FIELD))
                                    {
                                        break;
                                    }
                                    else if (m_objXmlTextReader.Name.Equals(Constants.Constants.POSITION))
                                    {
                                        // The field's position and size are parsed the same way as
                                        // the overall size, with the invariant culture and 0 for a
                                        // missing attribute.
                                        objSigFieldVO.Height = Convert.ToSingle(Convert.ToDouble(m_objXmlTextReader.GetAttribute(Constants.Constants.HEIGHT), CultureInfo.InvariantCulture));
                                        objSigFieldVO.Width = Convert.ToSingle(Convert.ToDouble(m_objXmlTextReader.GetAttribute(Constants.Constants.WIDTH), CultureInfo.InvariantCulture));
                                        objSigFieldVO.X = Convert.ToSingle(Convert.ToDouble(m_objXmlTextReader.GetAttribute(Constants.Constants.X), CultureInfo.InvariantCulture));
                                        objSigFieldVO.Y = Convert.ToSingle(Convert.ToDouble(m_objXmlTextReader.GetAttribute(Constants.Constants.Y), CultureInfo.InvariantCulture));
                                    }
                                    else if (m_objXmlTextReader.Name.Equals(Constants.Constants.VALUE))
                                    {
                                        // ReadString collects the element's text up to the next
                                        // markup, so the value is the plain text inside the value
                                        // element.
                                        objSigFieldVO.Value = m_objXmlTextReader.ReadString();
                                    }
                                    else if (m_objXmlTextReader.Name.Equals(Constants.Constants.FONT) && m_objXmlTextReader.IsStartElement())
                                    {
                                        // Fonts are kept only for the five standard signing
                                        // fields. A font under any other field is skipped, and its
                                        // color child then passes through this loop without
                                        // matching a branch.
                                        if (objSigFieldVO.Name.Equals(Constants.Constants.SIGNED_BY) || objSigFieldVO.Name.Equals(Constants.Constants.SIGNING_REASON) || objSigFieldVO.Name.Equals(Constants.Constants.SIGNING_LOCATION) || objSigFieldVO.Name.Equals(Constants.Constants.CONTACT_INFO) || objSigFieldVO.Name.Equals(Constants.Constants.SIGNING_DATE))
                                        {
                                            SigAppearanceFontVO objSigAppFontVO = new SigAppearanceFontVO();
                                            objSigAppFontVO.FontName = m_objXmlTextReader.GetAttribute(Constants.Constants.NAME);
                                            objSigAppFontVO.FontSize = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.FONT_SIZE));
                                            // Each kept font name is also recorded for
                                            // GetFontNames, so two fields using the same font add
                                            // it twice.
                                            m_listFonts.Add(objSigAppFontVO.FontName);

                                            // The font color comes from the first color element
                                            // inside the font element.
                                            m_objXmlTextReader.ReadToDescendant(Constants.Constants.COLOR);
                                            objSigAppFontVO.R = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.R));
                                            objSigAppFontVO.G = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.G));
                                            objSigAppFontVO.B = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.B));
                                            objSigFieldVO.Font = objSigAppFontVO;
                                        }
                                    }
                                    else if (m_objXmlTextReader.Name.Equals(Constants.Constants.IMAGE_NAME))
                                    {
                                        objSigFieldVO.ImageName = m_objXmlTextReader.ReadString();
                                    }
                                    else if (m_objXmlTextReader.Name.Equals(Constants.Constants.BORDER) && m_objXmlTextReader.IsStartElement())
                                    {
                                        // A field-level border gets its own color object, kept
                                        // apart from the top-level border color stored on the
                                        // settings.
                                        m_objXmlTextReader.ReadToDescendant(Constants.Constants.COLOR);
                                        SigAppearanceBorderVO objBorder = new SigAppearanceBorderVO();
                                        objBorder.R = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.R));
                                        objBorder.G = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.G));
                                        objBorder.B = Convert.ToInt16(m_objXmlTextReader.GetAttribute(Constants.Constants.B));
                                        objSigFieldVO.Border = objBorder;
                                    }
                                }
                                // Hashtable.Add throws if two fields share a name or if the name
                                // is null, so every field needs a distinct name attribute.
                                htSigAppearance.Add(objSigFieldVO.Name, objSigFieldVO);
                            }
                        }
                    }
                }
            }

            // The table is attached even when no field was read, so SigAppearanceFields is then an
            // empty table rather than null.
            m_objSigAppearanceSettingsVO.SigAppearanceFields = htSigAppearance;
        }

        public SignatureAppearanceSettingVO GetSignatureAppearanceSettings()
        {
            return m_objSigAppearanceSettingsVO;
        }

        public string[] GetFontNames()
        {
            // Returns null rather than an empty array when no font was collected; otherwise it
            // returns a new array of the names in the order they were read.
            string[] arrFontNames = null;
            if (m_listFonts.Count > 0)
            {
                arrFontNames = new String[m_listFonts.Count];
                int i = 0;
                foreach (string fontName in m_listFonts)
                {
                    arrFontNames[i++] = fontName;
                }
            }

            return arrFontNames;
        }
    } //class PDFSignatureAppearance
}// namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
