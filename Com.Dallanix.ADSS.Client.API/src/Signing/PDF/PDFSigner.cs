/*
 * Signs a PDF in two phases around an outside signer, and also adds document security stores and
 * document timestamps. GetHash opens the document in a stamper, applies field locks, PDF/A
 * settings, encryption, certification level and the visible or invisible appearance, then reserves
 * space for the signature and returns the digest of the bytes to be signed. The caller signs that
 * digest elsewhere and passes the resulting PKCS#7/CMS blob to EmbedSignature, which fills the
 * reserved space and closes the stamper. GetSignedDocument then returns the output buffer. Setters
 * must run before GetHash. The stamper, appearance and output stream are shared instance state, so
 * one instance handles one signing at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Constants;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Util;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.BO;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using System.Security.Cryptography.X509Certificates;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    /// <summary>
    /// Holds one signing session's settings and the library objects for it. GetHash must run before
    /// EmbedSignature, and GetDocumentTimeStampData must run before EmbedDocumentTimeStamp, because
    /// each second step closes the signature appearance the first step left open.
    /// </summary>
    public class PDFSigner
    {
        private byte[] m_byteArrDoc;
        /// <summary>
        /// Number of hex characters reserved for the signature Contents. The default of 20480
        /// characters leaves room for 10240 signature bytes, since each byte is written as two hex
        /// digits.
        /// </summary>
        private int m_iContentSize = 20 * 1024;
        private PDFSignatureAppearance m_objPdfSignatureAppearance;
        private String m_strFieldName;
        private int m_iCertifyPermission = 0;
        private String m_strHashAlgorithm = "SHA1";
        private String m_strEncoding = "UTF-16";
        private String m_strSignerName = "N/A";
        /// <summary>
        /// Captured when the instance is constructed, not when GetHash runs, unless
        /// SetSigningTime(DateTime) replaces it. This value is the one written into the signature
        /// dictionary.
        /// </summary>
        private DateTime m_calSigningTime = DateTime.Now;
        private int m_iSigningArea = 0;
        private int m_iSigningPage = 0;
        private PdfReader m_objReader;
        private PdfStamper m_objStamper;
        private MemoryStream m_objBaos;
        private PdfSignatureAppearance m_objSigApp;
        /// <summary>
        /// Digest computed by PopulateDictionaries and handed out by GetHash.
        /// </summary>
        private byte[] m_byteArrHash;
        private String m_strSigningReason;
        private String m_strSigningLocation;
        private String m_strContactInfo;
        private String m_strCompanyLogo;
        private String m_strHandSignature;
        /// <summary>
        /// Text form of the signing time, used only for the visible appearance when it is
        /// non-empty. The dictionary date still comes from m_calSigningTime.
        /// </summary>
        private String m_strSigningTime;
        private PDFParser m_objPdfParser;
        private String m_strFontRepository;
        private X509Certificate m_signerCert;
        private Single m_fX;
        private Single m_fY;
        private Single m_fWidth;
        private Single m_fHeight;
        /// <summary>
        /// Passed unchanged to the appearance designer for each visible or field-based appearance.
        /// </summary>
        private int m_iVisibleAttributeAdjustment;
        private String PDF_SIG = "PDF_SIG";
        private String PADES_SIG = "PADES_SIG";

        private String m_strSignatureType = "PDF_SIG";
        public static String SIGNATURE_MODE_ENVELOPING = "ENVELOPING";
        public static String SIGNATURE_MODE_DETACHED = "DETACHED";
        public static String SIGNATURE_CREATOR_NAME = "Dallanix";
        /// <summary>
        /// For PDF_SIG only, ENVELOPING selects the SHA-1 PKCS#7 filter and any other value selects
        /// the detached filter.
        /// </summary>
        private String m_strSignatureMode = SIGNATURE_MODE_ENVELOPING;
        private bool m_bEncryption;
        private String m_strOnwerPasswordForDLP;
        /// <summary>
        /// Bit mask built by SetPdfDocumentLevelPermission and applied only when m_bEncryption is
        /// set.
        /// </summary>
        private int m_iDocumentLevelPermission;

        private bool m_bDocumentLock = false;
        private ArrayList m_listOfFieldsToLock;

        /// <summary>
        /// The parser reads the same bytes that GetHash later opens. It is used for page checks,
        /// page sizes, PDF/A detection and existing certification.
        /// </summary>
        public PDFSigner(byte[] a_byteArrDoc)
        {
            m_byteArrDoc = a_byteArrDoc;
            m_objPdfParser = new PDFParser(a_byteArrDoc);
        }

        public PDFSigner(byte[] a_byteArrDoc, String a_strFieldName, PDFSignatureAppearance a_objPdfSignatureAppearance)
        {
            m_byteArrDoc = a_byteArrDoc;
            m_strFieldName = a_strFieldName;
            m_objPdfSignatureAppearance = a_objPdfSignatureAppearance;
            m_objPdfParser = new PDFParser(a_byteArrDoc);
        }

        public PDFSigner(byte[] a_byteArrDoc, int a_iSigningArea, int a_iPageNumber, PDFSignatureAppearance a_objPdfSignatureAppearance)
        {
            m_byteArrDoc = a_byteArrDoc;
            m_iSigningArea = a_iSigningArea;
            m_iSigningPage = a_iPageNumber;
            m_objPdfSignatureAppearance = a_objPdfSignatureAppearance;
            m_objPdfParser = new PDFParser(a_byteArrDoc);
        }

        public PDFParser GetParser()
        {
            return m_objPdfParser;
        }

        public void SetSignatureType(String a_strSignatureType)
        {
            m_strSignatureType = a_strSignatureType;
        }

        public void SetCertifyPermission(int a_iCertifyPermission)
        {
            m_iCertifyPermission = a_iCertifyPermission;
        }

        //if script will call this method for setting the flag to lock the whole document
        public void SetDocumentLock(bool a_bDocumentLock)
        {
            m_bDocumentLock = a_bDocumentLock;
        }

        public void SetListOfFieldsToLock(ArrayList a_listOfFieldsToLock)
        {
            m_listOfFieldsToLock = a_listOfFieldsToLock;
        }

        public void AddFieldToLock(String a_strFieldName)
        {
            if (m_listOfFieldsToLock == null)
            {
                m_listOfFieldsToLock = new ArrayList();
            }
            m_listOfFieldsToLock.Add(a_strFieldName);
        }

        /// <summary>
        /// Builds the lock dictionary for a signature field. Document lock gives Action All with P
        /// 1. Otherwise it gives Action Include with one string per listed field. GetHash calls
        /// this only when the document lock is set or the list is non-empty, so the Include branch
        /// never sees a null list.
        /// </summary>
        private PdfDictionary getPdfSigLockDic()
        {
            PdfDictionary pdfSigLockDic = new PdfDictionary(new PdfName("SigFieldLock"));
            if (m_bDocumentLock)
            {
                pdfSigLockDic.Put(PdfName.Action, new PdfName("All"));
                pdfSigLockDic.Put(PdfName.P, new PdfNumber(1));
            }
            else
            {
                pdfSigLockDic.Put(PdfName.Action, new PdfName("Include"));
                PdfArray pdfArray = new PdfArray();
                foreach(String strFieldName in m_listOfFieldsToLock)
                {
                    pdfArray.Add(new PdfString(strFieldName));
                }
                pdfSigLockDic.Put(PdfName.Fields, pdfArray);
            }
            return pdfSigLockDic;
        }


        /// <summary>
        /// Runs phase one of signing and returns the digest the external signer must sign. The
        /// stamper stays open afterwards, so EmbedSignature must follow on the same instance. Each
        /// step changes the stamper before PopulateDictionaries, because PreClose fixes the
        /// document bytes and anything added after it would fall outside the hash.
        /// </summary>
        public byte[] GetHash()
        {
            AcroFields objAcroFields;
            String strXConformance;
            byte[] ownerPasswordBytes;
            byte[] byteArrHashGenerated;
            try
            {
                // Fails early if an already certified document cannot take this signature, before
                // any stamper is created.
                CheckCertifyPermissions();

                // Falls back to the certificate subject only when no real signer name was set. If
                // there is no certificate either, "N/A" stays and later appears in the SIGNED_BY
                // appearance field.
                if (m_strSignerName == null || "N/A".Equals(m_strSignerName) || "".Equals(m_strSignerName))
                {
                    if (m_signerCert != null)
                    {
                        m_strSignerName = Com.Dallanix.ADSS.Client.API.Signing.PDF.Util.Util.CreateSubjectAlias(m_signerCert.Subject.Trim());
                    }
                }
                m_objBaos = new MemoryStream();
                m_objReader = new PdfReader(m_byteArrDoc);

                // The last argument of CreateSignature chooses append mode. With encryption the
                // document is rewritten in full instead of incrementally, so SetEncryption below
                // can apply to the whole file.
                if (m_bEncryption)
                {
                    m_objStamper = PdfStamper.CreateSignature(m_objReader, m_objBaos, '\0', null, false);
                }
                else
                {
                    m_objStamper = PdfStamper.CreateSignature(m_objReader, m_objBaos, '\0', null, true);
                }
                // With a whole-document lock this per-field read-only step is skipped. The lock
                // dictionary further down covers that case.
                if (m_listOfFieldsToLock != null && m_listOfFieldsToLock.Count > 0)
                {
                    if (!m_bDocumentLock)
                    {
                        objAcroFields = m_objStamper.AcroFields;
                        foreach (String fieldName in m_listOfFieldsToLock)
                        {
                            objAcroFields.SetFieldProperty(fieldName, "setfflags", PdfFormField.FF_READ_ONLY, null);
                        }
                    }
                }
                m_objStamper.SetFullCompression();
                strXConformance = m_objPdfParser.GetPdfXConformance();
                // PDF/A output is kept only for an approval signature with a font repository,
                // presumably so appearance fonts can be embedded. The part number and level letter
                // from the parser pick a writer value. For example, "2B" starts with "2" and
                // contains "B", so it gives 6. An unmatched string leaves the writer default.
                if (m_iCertifyPermission == 0 && m_strFontRepository != null && !m_strFontRepository.Equals(""))
                {
                    if (strXConformance != null && !strXConformance.Equals(""))
                    {
                        if (strXConformance.StartsWith("1"))
                        {
                            if (strXConformance.Contains("A"))
                            {
                                m_objStamper.Writer.PdfxConformance = 3;
                            }
                            else if (strXConformance.Contains("B"))
                            {
                                m_objStamper.Writer.PdfxConformance = 4;
                            }
                        }
                        else if (strXConformance.StartsWith("2"))
                        {
                            if (strXConformance.Contains("A"))
                            {
                                m_objStamper.Writer.PdfxConformance = 5;
                            }
                            else if (strXConformance.Contains("B"))
                            {
                                m_objStamper.Writer.PdfxConformance = 6;
                            }
                            else if (strXConformance.Contains("U"))
                            {
                                m_objStamper.Writer.PdfxConformance = 7;
                            }
                        }
                        else if (strXConformance.StartsWith("3"))
                        {
                            if (strXConformance.Contains("A"))
                            {
                                m_objStamper.Writer.PdfxConformance = 8;
                            }
                            else if (strXConformance.Contains("B"))
                            {
                                m_objStamper.Writer.PdfxConformance = 9;
                            }
                            else if (strXConformance.Contains("U"))
                            {
                                m_objStamper.Writer.PdfxConformance = 10;
                            }
                        }
                    }
                }
                else
                {
                    // Certifying, or having no font repository, turns PDF/A conformance off. For
                    // an approval signature the font repository is also dropped, so the appearance
                    // designer gets null.
                    m_objStamper.Writer.PdfxConformance = 0;
                    if (m_iCertifyPermission == 0)
                    {
                        m_strFontRepository = null;
                    }
                }
                if (m_bEncryption)
                {
                    // The user password is null and only the owner password is set, with AES-128
                    // and the mask built by SetPdfDocumentLevelPermission. Encoding.ASCII replaces
                    // non-ASCII characters in the password with '?'.
                    ownerPasswordBytes = Encoding.ASCII.GetBytes(m_strOnwerPasswordForDLP);
                    m_objStamper.SetEncryption(null, ownerPasswordBytes, m_iDocumentLevelPermission, PdfWriter.ENCRYPTION_AES_128);
                }
                m_objSigApp = m_objStamper.SignatureAppearance;
                if ((m_listOfFieldsToLock != null && m_listOfFieldsToLock.Count > 0) || m_bDocumentLock)
                {
                    // The port has no PdfSigLockDic: the lock goes on the widget of an existing field
                    // here (PreClose writes it); a field the port creates in PreClose gets none.
                    AcroFields.Item objLockItem = m_objStamper.AcroFields.GetFieldItem(m_strFieldName ?? "");
                    // Only a field that already exists under m_strFieldName gets the lock. A
                    // missing or unnamed field leaves the document without one.
                    if (objLockItem != null) objLockItem.GetWidget(0).Put(PdfName.Lock, m_objStamper.Writer.AddToBody(getPdfSigLockDic()).IndirectReference);
                }
                // Zero keeps this an approval signature. Non-zero makes it a certification
                // signature, which CheckCertifyPermissions has already cleared.
                m_objSigApp.CertificationLevel = m_iCertifyPermission;
                // Without an appearance object no field placement is done here, so the library's
                // own handling of the crypto dictionary decides the field. With one, a preset area
                // wins over an explicit box, and the box wins over an existing named field.
                if (m_objPdfSignatureAppearance != null)
                {
                    if (m_iSigningArea != 0)
                    {
                        // Preset areas always get a generated field name, replacing any name set
                        // earlier. Random.Next is non-negative, giving for example
                        // "Signature-123456".
                        m_strFieldName = "Signature-" + new Random().Next();
                        SetVisibleSignatureLocation(m_iSigningArea, m_iSigningPage, m_strFieldName, m_objPdfSignatureAppearance);
                    }
                    else if (m_fWidth != 0.0F && m_fHeight != 0.0F)
                    {
                        // The box is used only when both width and height are non-zero, as set
                        // through setEmptyFieldLocation.
                        SetVisibleSignatureLocation(m_fX, m_fY, m_fWidth, m_fHeight, m_iSigningPage, m_strFieldName, m_objPdfSignatureAppearance);
                    }
                    else
                    {

                        SetEmptySignatureToSign(m_strFieldName, m_objPdfSignatureAppearance);

                    }
                }

                // Must run after the appearance calls. GetOverriddenSignatureAppearanceVO may fill
                // the reason, location and contact fields from the appearance template, and this
                // call writes them into the dictionary.
                PopulateDictionaries(m_strSignerName, m_strSigningReason, m_strSigningLocation, m_calSigningTime, m_strContactInfo, m_strHashAlgorithm);
                byteArrHashGenerated = m_byteArrHash;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return byteArrHashGenerated;
        }

        /// <summary>
        /// Completes phase one. It pads the signature into the space PreClose reserved and closes
        /// the stamper, which writes the finished PDF into m_objBaos for GetSignedDocument.
        /// </summary>
        public void EmbedSignature(byte[] a_btPKCS7)
        {
            // Half the reserved character count, because hex writing uses two characters per byte.
            // The default 20480 gives 10240 bytes.
            byte[] signedBytes = new byte[m_iContentSize / 2];
            int runs;
            PdfDictionary objDic;
            // Oversized signatures are rejected before anything is written. With the default, an
            // 11000-byte blob is reported as about 21.5 KB against 20 KB.
            if (signedBytes.Length < a_btPKCS7.Length)
            {
                throw new Exception("Signature embedding failed - the PDF signature dictionary size (" + (m_iContentSize / 1024) + " KBs) is less than the generated signature size (" + (2 * a_btPKCS7.Length / 1024.0) + " KBs)");
            }

            // The rest of the buffer stays zero, so the hex string always fills exactly the
            // reserved placeholder length.
            for (runs = 0; runs < a_btPKCS7.Length; ++runs)
            {
                signedBytes[runs] = a_btPKCS7[runs];
            }

            objDic = new PdfDictionary();
            objDic.Put(PdfName.Contents, new PdfString(signedBytes).SetHexWriting(true));
            m_objSigApp.Close(objDic);
        }

        /// <summary>
        /// Places a visible signature in an explicit box on a given page, then hands appearance
        /// drawing to the designer. Rectangle's constructor takes lower-left x, y and upper-right
        /// x, y, so a_fWidth and a_fHeight are used as the far corner's coordinates.
        /// </summary>
        private void SetVisibleSignatureLocation(float a_fX, float a_fY, float a_fWidth, float a_fHeight, int a_iPageNumber, String a_strFieldName, PDFSignatureAppearance a_objPdfSignatureAppearance)
        {
            // Checked before any field is added, so a bad page number leaves the appearance
            // untouched.
            if (!m_objPdfParser.IsPageExist(a_iPageNumber))
            {
                throw new Exception("Page '" + a_iPageNumber + "' does not exist");
            }
            Rectangle rect = m_objPdfParser.GetReader().GetBoxSize(a_iPageNumber, "crop");
            if (rect == null)
            {
                rect = m_objPdfParser.GetReader().GetPageSize(a_iPageNumber);
            }
            int rotation = m_objPdfParser.GetReader().GetPageRotation(a_iPageNumber);
            for (; rotation > 0; rotation -= 90)
            {
                rect = rect.Rotate();
            }
            rect.Normalize();
            Rectangle ar = new Rectangle(a_fX, a_fY, a_fWidth, a_fHeight);
            m_objSigApp.SetVisibleSignature(ar, a_iPageNumber, a_strFieldName);
            // A copy of the settings with this signer's values filled in is passed, so the
            // caller's appearance object is not changed.
            SignatureAppearanceSettingVO a_objSigAppSettingsVO = GetOverriddenSignatureAppearanceVO(a_objPdfSignatureAppearance.GetSignatureAppearanceSettings());
            PDFSignatureAppearanceDesigner objSigAppDesigner = new PDFSignatureAppearanceDesigner(m_objSigApp, a_objSigAppSettingsVO, m_objPdfParser);
            objSigAppDesigner.SetFontRepository((m_strFontRepository != null) ? m_strFontRepository : null);
            objSigAppDesigner.SetVisibleAttributeAdjustment(m_iVisibleAttributeAdjustment);
            // The string time takes priority for display when non-empty. Otherwise the DateTime is
            // used.
            if (m_strSigningTime != null && !m_strSigningTime.Equals(""))
            {
                objSigAppDesigner.SetSigningTime(m_strSigningTime);
            }
            else
            {
                objSigAppDesigner.SetSigningTime(m_calSigningTime);
            }
            objSigAppDesigner.SetAppearance();
        }

        /// <summary>
        /// Places a fixed 200 by 100 box in one of five preset page positions, then draws the
        /// appearance like the explicit-box overload. An area value matching none of the constants
        /// leaves all four coordinates at zero, giving a zero-size rectangle at the page origin.
        /// </summary>
        private void SetVisibleSignatureLocation(int a_iSigningArea, int a_iPageNumber, String a_strFieldName, PDFSignatureAppearance a_objPdfSignatureAppearance)
        {
            Rectangle pageSize;
            Single fX1;
            Single fY1;
            Single fX2;
            Single fY2;
            Single WIDTH = 200f;
            Single HEIGHT = 100f;

            if (!m_objPdfParser.IsPageExist(a_iPageNumber))
            {
                throw new Exception("Page '" + a_iPageNumber + "' does not exist");
            }
            // Coordinates are in PDF user space with the origin at the bottom left, so "top" areas
            // subtract HEIGHT from the page height.
            pageSize = m_objPdfParser.GetPageSize(a_iPageNumber);
            fX1 = 0F;
            fY1 = 0F;
            fX2 = 0F;
            fY2 = 0F;
            if (a_iSigningArea == Constants.Constants.TOP_LEFT)
            {
                fX1 = 0;
                fY1 = pageSize.Height - HEIGHT;
                fX2 = WIDTH;
                fY2 = pageSize.Height;
            }
            else if (a_iSigningArea == Constants.Constants.TOP_RIGHT)
            {
                // On a 595 by 842 page, TOP_RIGHT gives (395, 742) to (595, 842).
                fX1 = pageSize.Width - WIDTH;
                fY1 = pageSize.Height - HEIGHT;
                fX2 = pageSize.Width;
                fY2 = pageSize.Height;
            }
            else if (a_iSigningArea == Constants.Constants.CENTER)
            {
                // On a 595 by 842 page, CENTER gives (197.5, 371) to (397.5, 471).
                fX1 = (pageSize.Width / 2) - (WIDTH / 2);
                fY1 = (pageSize.Height / 2) - (HEIGHT / 2);
                fX2 = (pageSize.Width / 2) + (WIDTH / 2);
                fY2 = (pageSize.Height / 2) + (HEIGHT / 2);
            }
            else if (a_iSigningArea == Constants.Constants.BOTTOM_LEFT)
            {
                fX1 = 0;
                fY1 = 0;
                fX2 = WIDTH;
                fY2 = HEIGHT;
            }
            else if (a_iSigningArea == Constants.Constants.BOTTOM_RIGHT)
            {
                fX1 = pageSize.Width - WIDTH;
                fY1 = 0;
                fX2 = pageSize.Width;
                fY2 = HEIGHT;
            }
            Rectangle ar = new Rectangle(fX1, fY1, fX2, fY2);
            m_objSigApp.SetVisibleSignature(ar, a_iPageNumber, a_strFieldName);
            SignatureAppearanceSettingVO a_objSigAppSettingsVO = GetOverriddenSignatureAppearanceVO(a_objPdfSignatureAppearance.GetSignatureAppearanceSettings());
            PDFSignatureAppearanceDesigner objSigAppDesigner = new PDFSignatureAppearanceDesigner(m_objSigApp, a_objSigAppSettingsVO, m_objPdfParser);
            objSigAppDesigner.SetFontRepository((m_strFontRepository != null) ? m_strFontRepository : null);
            objSigAppDesigner.SetVisibleAttributeAdjustment(m_iVisibleAttributeAdjustment);
            if (m_strSigningTime != null && !m_strSigningTime.Equals(""))
            {
                objSigAppDesigner.SetSigningTime(m_strSigningTime);
            }
            else
            {
                objSigAppDesigner.SetSigningTime(m_calSigningTime);
            }
            objSigAppDesigner.SetAppearance();
        }

        /// <summary>
        /// Stores an explicit box for GetHash. Both width and height must be non-zero for it to be
        /// used, and a preset signing area takes priority over it.
        /// </summary>
        public void setEmptyFieldLocation(Single a_fX, Single a_fY, Single a_fWidth, Single a_fHeight)
        {
            m_fX = a_fX;
            m_fY = a_fY;
            m_fWidth = a_fWidth;
            m_fHeight = a_fHeight;
        }

        /// <summary>
        /// Signs into a field that already exists in the document, named by a_strFieldName, and
        /// draws the configured appearance into it.
        /// </summary>
        private void SetEmptySignatureToSign(String a_strFieldName, PDFSignatureAppearance a_objPdfSignatureAppearance)
        {
            m_objSigApp.SetVisibleSignature(a_strFieldName);
            SignatureAppearanceSettingVO a_objSigAppSettingsVO = GetOverriddenSignatureAppearanceVO(a_objPdfSignatureAppearance.GetSignatureAppearanceSettings());
            PDFSignatureAppearanceDesigner objSigAppDesigner = new PDFSignatureAppearanceDesigner(m_objSigApp, a_objSigAppSettingsVO, m_objPdfParser);
            objSigAppDesigner.SetFontRepository((m_strFontRepository != null) ? m_strFontRepository : null);
            objSigAppDesigner.SetVisibleAttributeAdjustment(m_iVisibleAttributeAdjustment);
            if (m_strSigningTime != null && !m_strSigningTime.Equals(""))
            {
                objSigAppDesigner.SetSigningTime(m_strSigningTime);
            }
            else
            {
                objSigAppDesigner.SetSigningTime(m_calSigningTime);
            }
            objSigAppDesigner.SetAppearance();
        }

        /// <summary>
        /// Copies the appearance settings field by field, including each field's font and border,
        /// so the overrides below never change the caller's object. It then fills placeholder
        /// fields from this signer. SIGNED_BY is always replaced. Reason, location and contact work
        /// both ways: a non-empty setter value overrides the template, and an empty one adopts the
        /// template value into this instance, which then reaches the signature dictionary. Logo and
        /// hand signature only override.
        /// </summary>
        private SignatureAppearanceSettingVO GetOverriddenSignatureAppearanceVO(SignatureAppearanceSettingVO a_objSigAppSettingsVO)
        {
            SignatureAppearanceSettingVO objUpdatedSigAppSettingsVO;
            Hashtable hashSigAppFields;
            Hashtable objSigFields;
            SigAppearanceFieldVO objSigAppField;
            SigAppearanceFieldVO objUpdatedSigField;
            SigAppearanceFontVO objSigAppFont;
            SigAppearanceFontVO objUpdatedSigAppFont;
            SigAppearanceBorderVO objSigAppBorder;
            SigAppearanceBorderVO objUpdatedSigAppBorder;
            SigAppearanceFieldVO objSigField;

            // Only the top-level attributes listed here and the field table carry over to the
            // copy.
            objUpdatedSigAppSettingsVO = new SignatureAppearanceSettingVO();
            objUpdatedSigAppSettingsVO.Name = a_objSigAppSettingsVO.Name;
            objUpdatedSigAppSettingsVO.Height = a_objSigAppSettingsVO.Height;
            objUpdatedSigAppSettingsVO.Width = a_objSigAppSettingsVO.Width;
            objUpdatedSigAppSettingsVO.SigAppearanceBorder = a_objSigAppSettingsVO.SigAppearanceBorder;
            objUpdatedSigAppSettingsVO.R = a_objSigAppSettingsVO.R;
            objUpdatedSigAppSettingsVO.G = a_objSigAppSettingsVO.G;
            objUpdatedSigAppSettingsVO.B = a_objSigAppSettingsVO.B;
            hashSigAppFields = new Hashtable();
            objSigFields = a_objSigAppSettingsVO.SigAppearanceFields;
            foreach (String strKey in objSigFields.Keys)
            {
                objUpdatedSigField = new SigAppearanceFieldVO();
                objSigAppField = (SigAppearanceFieldVO)objSigFields[strKey];
                objUpdatedSigField.Name = objSigAppField.Name;
                objUpdatedSigField.LabelName = objSigAppField.LabelName;
                objUpdatedSigField.Value = objSigAppField.Value;
                objUpdatedSigField.ShowLabel = objSigAppField.ShowLabel;
                objUpdatedSigField.ShowBorder = objSigAppField.ShowBorder;
                objUpdatedSigField.X = objSigAppField.X;
                objUpdatedSigField.Y = objSigAppField.Y;
                objUpdatedSigField.Height = objSigAppField.Height;
                objUpdatedSigField.Width = objSigAppField.Width;

                objUpdatedSigAppFont = null;
                objSigAppFont = objSigAppField.Font;
                if (objSigAppFont != null)
                {
                    objUpdatedSigAppFont = new SigAppearanceFontVO();
                    objUpdatedSigAppFont.R = objSigAppFont.R;
                    objUpdatedSigAppFont.G = objSigAppFont.G;
                    objUpdatedSigAppFont.B = objSigAppFont.B;
                    objUpdatedSigAppFont.FontName = objSigAppFont.FontName;
                    objUpdatedSigAppFont.FontSize = objSigAppFont.FontSize;
                }
                objUpdatedSigField.Font = objUpdatedSigAppFont;
                objSigAppBorder = objSigAppField.Border;
                objUpdatedSigAppBorder = null;
                if (objSigAppBorder != null)
                {
                    objUpdatedSigAppBorder = new SigAppearanceBorderVO();
                    objUpdatedSigAppBorder.X = objSigAppBorder.X;
                    objUpdatedSigAppBorder.Y = objSigAppBorder.Y;
                    objUpdatedSigAppBorder.Width = objSigAppBorder.Width;
                    objUpdatedSigAppBorder.Height = objSigAppBorder.Height;
                    objUpdatedSigAppBorder.R = objSigAppBorder.R;
                    objUpdatedSigAppBorder.G = objSigAppBorder.G;
                    objUpdatedSigAppBorder.B = objSigAppBorder.B;
                }
                objUpdatedSigField.Border = objUpdatedSigAppBorder;
                // Hashtable.Add throws on a duplicate key, but keys come from another Hashtable,
                // so each key is unique.
                hashSigAppFields.Add(strKey, objUpdatedSigField);
            }
            if (hashSigAppFields.ContainsKey(Constants.Constants.SIGNED_BY))
            {
                objSigField = (SigAppearanceFieldVO)hashSigAppFields[Constants.Constants.SIGNED_BY];
                objSigField.Value = m_strSignerName;
            }
            if (hashSigAppFields.ContainsKey(Constants.Constants.SIGNING_REASON))
            {
                objSigField = (SigAppearanceFieldVO)hashSigAppFields[Constants.Constants.SIGNING_REASON];
                if (m_strSigningReason != null && !m_strSigningReason.Equals(""))
                {
                    objSigField.Value = m_strSigningReason;
                }
                else
                {
                    // Writes back into instance state. Because PopulateDictionaries runs after the
                    // appearance step, the dictionary reason then matches the visible text.
                    m_strSigningReason = objSigField.Value;
                }
            }
            if (hashSigAppFields.ContainsKey(Constants.Constants.SIGNING_LOCATION))
            {
                objSigField = (SigAppearanceFieldVO)hashSigAppFields[Constants.Constants.SIGNING_LOCATION];
                if (m_strSigningLocation != null && !m_strSigningLocation.Equals(""))
                {
                    objSigField.Value = m_strSigningLocation;
                }
                else
                {
                    m_strSigningLocation = objSigField.Value;
                }
            }
            if (hashSigAppFields.ContainsKey(Constants.Constants.CONTACT_INFO))
            {
                objSigField = (SigAppearanceFieldVO)hashSigAppFields[Constants.Constants.CONTACT_INFO];
                if (m_strContactInfo != null && !m_strContactInfo.Equals(""))
                {
                    objSigField.Value = m_strContactInfo;
                }
                else
                {
                    m_strContactInfo = objSigField.Value;
                }
            }
            if (hashSigAppFields.ContainsKey(Constants.Constants.COMPANY_LOGO))
            {
                objSigField = (SigAppearanceFieldVO)hashSigAppFields[Constants.Constants.COMPANY_LOGO];
                if (m_strCompanyLogo != null && !m_strCompanyLogo.Equals(""))
                {
                    objSigField.Value = m_strCompanyLogo;
                }
            }
            if (hashSigAppFields.ContainsKey(Constants.Constants.HAND_SIGNATURE))
            {
                objSigField = (SigAppearanceFieldVO)hashSigAppFields[Constants.Constants.HAND_SIGNATURE];
                if (m_strHandSignature != null && !m_strHandSignature.Equals(""))
                {
                    objSigField.Value = m_strHandSignature;
                }
            }
            objUpdatedSigAppSettingsVO.SigAppearanceFields = hashSigAppFields;
            return objUpdatedSigAppSettingsVO;
        }

        /// <summary>
        /// Reads the document's existing certification level through the parser. Any certified
        /// document refuses a new certification. A document certified with no changes allowed
        /// refuses every signature. An uncertified document accepts anything.
        /// </summary>
        private void CheckCertifyPermissions()
        {
            int iCertified = m_objPdfParser.GetCertifyPermission();

            if (iCertified != 0)
            {
                if (m_iCertifyPermission != 0)
                {
                    throw new Exception("PDF Document is already certified");
                }

                if (iCertified == Constants.Constants.CERTIFIED_NO_CHANGES_ALLOWED)
                {
                    throw new Exception("Certified PDF document with 'no changes permissions' can not be used for signing");
                }
            }
        }

        /// <summary>
        /// Builds the signature dictionary, reserves the Contents placeholder and hashes the rest
        /// of the document. Only PDF_SIG and PADES_SIG select a filter, so the signature type must
        /// be one of them. The digest goes to m_byteArrHash for GetHash.
        /// </summary>
        private void PopulateDictionaries(String a_strSignerName, String a_strReason, String a_strLocation, DateTime a_objSigningTime, String a_strContactDetails, String a_strHashAlgorithm)
        {
            PdfSignature dic = null;

            if (m_strSignatureType.Equals(PDF_SIG))
            {
                if (m_strSignatureMode.Equals(SIGNATURE_MODE_ENVELOPING))
                {
                    // The enveloping SHA-1 PKCS#7 filter forces the local algorithm to SHA-1,
                    // whatever SetHashAlgorithm chose. Detached and PAdES signatures keep the
                    // configured algorithm.
                    dic = new PdfSignature(PdfName.AdobePpklite, PdfName.AdbePkcs7Sha1);
                    a_strHashAlgorithm = Constants.Constants.SHA1;
                }
                else
                {
                    dic = new PdfSignature(PdfName.AdobePpklite, PdfName.AdbePkcs7Detached);
                }
            }
            else if (m_strSignatureType.Equals(PADES_SIG))
            {
                dic = new PdfSignature(PdfName.AdobePpklite, new PdfName("ETSI.CAdES.detached"));
            }

            if (a_strSignerName != null && a_strSignerName.Trim().Length > 0)
            {
                dic.Name = a_strSignerName;
            }

            // Blank or whitespace values are written as empty strings rather than left out. Only
            // the signer name is omitted when blank.
            if (a_strReason == null || a_strReason.Trim().Length == 0)
            {
                dic.Reason = "";
            }
            else
            {
                dic.Reason = a_strReason;
            }

            if (a_strLocation == null || a_strLocation.Trim().Length == 0)
            {
                dic.Location = "";
            }
            else
            {
                dic.Location = a_strLocation;
            }

            dic.Date = new PdfDate(a_objSigningTime);

            if (a_strContactDetails == null || a_strContactDetails.Trim().Length == 0)
            {
                dic.Contact = "";
            }
            else
            {
                dic.Contact = a_strContactDetails;
            }

            PdfDictionary objPdfBuildDic = new PdfDictionary();
            PdfDictionary objAppDic = new PdfDictionary();
            // Records the creating application's name in the signature's build properties.
            objAppDic.Put(PdfName.Name, new PdfName(SIGNATURE_CREATOR_NAME));
            objPdfBuildDic.Put(new PdfName("App"), objAppDic);
            dic.Put(new PdfName("Prop_Build"), objPdfBuildDic);
            m_objSigApp.CryptoDictionary = dic;
            var exc = new System.util.NullValueDictionary<PdfName, int>();
            // Two extra characters allow for the angle brackets around the hex string. With the
            // default size, 20482 characters are reserved.
            exc.Add(PdfName.Contents, m_iContentSize + 2);
            // After PreClose the document layout is fixed. RangeStream then yields every byte
            // except the Contents placeholder, and that is what the external signature must cover.
            m_objSigApp.PreClose(exc);

            Util.Util.GetHashAlgorithm(m_strHashAlgorithm);
            Stream s = m_objSigApp.RangeStream;
            byte[] data = Util.Util.ReadStreamBytes(s);
            // The digest is taken over the byte ranges themselves. The CMS structure built around
            // it is left to whoever signs the returned hash.
            m_byteArrHash = ComputeHash(data, a_strHashAlgorithm);

        }

        /// <summary>
        /// Chooses a digest by name, ignoring case. "sha384" gives SHA-384, and any unrecognised
        /// name, such as "MD5", falls through to SHA-256.
        /// </summary>
        private byte[] ComputeHash(byte[] a_byteDataToBeHashed, String a_strDigestAlgorithm){
			if (a_strDigestAlgorithm.Equals("SHA1",StringComparison.InvariantCultureIgnoreCase))
            {
				SHA1 sha = new SHA1Managed();
				return sha.ComputeHash(a_byteDataToBeHashed);
			}
			else if (a_strDigestAlgorithm.Equals("SHA256",StringComparison.InvariantCultureIgnoreCase))
            {
				SHA256 sha = new SHA256Managed();
				return sha.ComputeHash(a_byteDataToBeHashed);
			}
			else if (a_strDigestAlgorithm.Equals("SHA384",StringComparison.InvariantCultureIgnoreCase))
            {
				SHA384 sha = new SHA384Managed();
				return sha.ComputeHash(a_byteDataToBeHashed);
			}
			else if (a_strDigestAlgorithm.Equals("SHA512",StringComparison.InvariantCultureIgnoreCase))
            {
				SHA512 sha = new SHA512Managed();
				return sha.ComputeHash(a_byteDataToBeHashed);
			}
			else 
            {
				SHA256 sha = new SHA256Managed();
				return sha.ComputeHash(a_byteDataToBeHashed);
			}
		}

        public int GetContentSize()
        {
            return m_iContentSize;
        }

        /// <summary>
        /// Must be set before GetHash, because both the PreClose reservation and the EmbedSignature
        /// buffer are derived from it.
        /// </summary>
        public void SetContentSize(int a_iContentSize)
        {
            m_iContentSize = a_iContentSize;
        }

        /// <summary>
        /// Valid only after EmbedSignature, EmbedSecurityStore or EmbedDocumentTimeStamp has closed
        /// the stamper. Before GetHash runs, m_objBaos is null.
        /// </summary>
        public byte[] GetSignedDocument()
        {
            return m_objBaos.ToArray();
        }

        /// <summary>
        /// Null or empty values are ignored, so a repository once set cannot be cleared through
        /// this setter.
        /// </summary>
        public void SetFontRepository(String value)
        {
            if (value != null && !value.Equals(""))
            {
                m_strFontRepository = value;
            }
        }

        /// <summary>
        /// Tries Util.Decode and reads the result as UTF-8. If decoding throws, the value is stored
        /// as given.
        /// </summary>
        public void SetSigningReason(String value)
        {
            if (value != null && !value.Equals(""))
            {
                try
                {
                    m_strSigningReason = Encoding.UTF8.GetString(Com.Dallanix.ADSS.Client.API.Signing.PDF.Util.Util.Decode(value));
                }
                catch (Exception)
                {
                    m_strSigningReason = value;
                }
            }
        }

        public void SetSigningLocation(String value)
        {
            if (value != null && !value.Equals(""))
            {
                try
                {
                    m_strSigningLocation = Encoding.UTF8.GetString(Com.Dallanix.ADSS.Client.API.Signing.PDF.Util.Util.Decode(value));
                }
                catch (Exception)
                {
                    m_strSigningLocation = value;
                }
            }
        }

        public void SetContactInfo(String value)
        {
            if (value != null && !value.Equals(""))
            {
                try
                {
                    m_strContactInfo = Encoding.UTF8.GetString(Com.Dallanix.ADSS.Client.API.Signing.PDF.Util.Util.Decode(value));
                }
                catch (Exception)
                {
                    m_strContactInfo = value;
                }
            }
        }

        public void SetCompanyLogo(String value)
        {
            if (value != null && !value.Equals(""))
            {
                m_strCompanyLogo = value;
            }
        }

        public void SetHandSignature(String value)
        {
            if (value != null && !value.Equals(""))
            {
                m_strHandSignature = value;
            }
        }

        /// <summary>
        /// Applies to detached and PAdES signatures. The enveloping PDF_SIG mode always hashes with
        /// SHA-1.
        /// </summary>
        public void SetHashAlgorithm(String value)
        {
            if (value != null && !value.Equals(""))
            {
                m_strHashAlgorithm = value;
            }
        }

        /// <summary>
        /// Same decode-or-keep-raw handling as the reason. A value set here takes priority over the
        /// certificate subject in GetHash.
        /// </summary>
        public void SetSignedBy(String value)
        {
            if (value != null && !value.Equals(""))
            {
                try
                {
                    m_strSignerName = Encoding.UTF8.GetString(Com.Dallanix.ADSS.Client.API.Signing.PDF.Util.Util.Decode(value));
                }
                catch (Exception)
                {
                    m_strSignerName = value;
                }
            }
        }

        public void SetSignerCertificate(X509Certificate value)
        {
            if (value != null)
            {
                m_signerCert = value;
            }
        }

        public void SetSignatureAppearance(PDFSignatureAppearance value)
        {
            if (value != null)
            {
                m_objPdfSignatureAppearance = value;
            }
        }

        public void SetSignatureFieldName(String value)
        {
            if (value != null && !value.Equals(""))
            {
                m_strFieldName = value;
            }
        }

        /// <summary>
        /// Zero means no preset area, so GetHash falls back to an explicit box or an existing
        /// field.
        /// </summary>
        public void SetSigningArea(int value)
        {
            m_iSigningArea = value;
        }

        /// <summary>
        /// Zero is ignored, so an earlier non-zero page stays in effect.
        /// </summary>
        public void SetSigningPage(int value)
        {
            if (value != 0)
            {
                m_iSigningPage = value;
            }
        }

        public void SetSigningTime(DateTime value)
        {
            m_calSigningTime = value;
        }

        public void SetSigningTime(String value)
        {
            m_strSigningTime = value;
        }

        public void SetVisibleAttributeAdjustment(int a_iVisibleAttributeAdjustment)
        {
            m_iVisibleAttributeAdjustment = a_iVisibleAttributeAdjustment;
        }

        public void SetSignatureMode(String a_strSignatureMode)
        {
            m_strSignatureMode = a_strSignatureMode;
        }

        /// <summary>
        /// Adds a document security store as an incremental update to a_byteArrDoc, which is
        /// usually a signed output. Each signature's certificates, CRLs and OCSP responses are
        /// registered, and the returned indexes are tied to that signature. Types with no entries
        /// pass null instead of an empty array. If there is no validation info, nothing is written
        /// and m_objBaos keeps its previous content.
        /// </summary>
        public void EmbedSecurityStore(byte[] a_byteArrDoc, DocumentSecurityStore a_objSecurityStore)
        {
            PdfDocumentSecurityStore pdfDSS;
            int runs;
            int?[] iArrOcsp;
            List<byte[]> listOfOcspResps;
            SignatureValidationInformation objSigValInfo;
            List<byte[]> listOfCerts;
            int count;
            int index;
            int?[] iArrCerts;
            List<byte[]> listOfCrls;
            int?[] iArrCrls;
            try
            {
                if (a_objSecurityStore.GetSignaturesValidationInfo().Count > 0)
                {
                    // Replaces the parser and output buffer, so the stored signing state no longer
                    // refers to the first document.
                    m_objPdfParser = new PDFParser(a_byteArrDoc);
                    m_objBaos = new MemoryStream();
                    // Append mode keeps the existing bytes and signatures intact, adding the store
                    // as a new revision.
                    m_objStamper = new PdfStamper(m_objPdfParser.GetReader(), m_objBaos, '\0', true);
                    pdfDSS = new PdfDocumentSecurityStore();
                    for (runs = 0; runs < a_objSecurityStore.GetSignaturesValidationInfo().Count; runs++)
                    {
                        iArrOcsp = null;
                        iArrCerts = null;
                        iArrCrls = null;
                        objSigValInfo = a_objSecurityStore.GetSignaturesValidationInfo()[runs];
                        listOfCerts = objSigValInfo.GetCerts();
                        if (listOfCerts != null && listOfCerts.Count > 0)
                        {
                            count = listOfCerts.Count;
                            iArrCerts = new int?[count];
                            for (index = 0; index < count; index++)
                            {
                                iArrCerts[index] = pdfDSS.RegisterCertificate(listOfCerts[index]);
                            }
                        }
                        listOfCrls = objSigValInfo.GetCrls();
                        if (listOfCrls != null && listOfCrls.Count > 0)
                        {
                            count = listOfCrls.Count;
                            iArrCrls = new int?[count];
                            for (index = 0; index < count; index++)
                            {
                                iArrCrls[index] = pdfDSS.RegisterCrl(listOfCrls[index]);
                            }
                        }
                        listOfOcspResps = objSigValInfo.GetOcspResponses();
                        if (listOfOcspResps != null && listOfOcspResps.Count > 0)
                        {
                            count = listOfOcspResps.Count;
                            iArrOcsp = new int?[count];
                            for (index = 0; index < count; index++)
                            {
                                iArrOcsp[index] = pdfDSS.RegisterOcspResp(listOfOcspResps[index]);
                            }
                        }
                        pdfDSS.RegisterSignature(objSigValInfo.GetSignature(), iArrCerts, iArrOcsp, iArrCrls);
                    }
                    pdfDSS.WriteTo(m_objStamper);
                    // Closing writes the updated document into m_objBaos for GetSignedDocument.
                    m_objStamper.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Phase one of a document timestamp. It opens a new appended signature with the RFC 3161
        /// sub-filter, reserves room and returns the raw signed byte ranges rather than a digest,
        /// so the caller hashes them for the timestamp request. The appearance stays open for
        /// EmbedDocumentTimeStamp.
        /// </summary>
        public byte[] GetDocumentTimeStampData(byte[] a_byteArrDoc)
        {
            m_objPdfParser = new PDFParser(a_byteArrDoc);
            m_objBaos = new MemoryStream();
            m_objStamper = PdfStamper.CreateSignature(m_objPdfParser.GetReader(), m_objBaos, '\0', null, true);
            m_objSigApp = m_objStamper.SignatureAppearance;
            PdfSignature dic = new PdfSignature(PdfName.AdobePpklite, new PdfName("ETSI.RFC3161"));
            dic.Put(PdfName.V, new PdfNumber(0));
            dic.Put(PdfName.TYPE, new PdfName("DocTimeStamp"));
            dic.Put(PdfName.M, new PdfDate(DateTime.UtcNow));
            m_objSigApp.CryptoDictionary = dic;
            // Reserves 12000 bytes for the token. Times two for hex plus the two delimiters gives
            // 24002 characters.
            int contentEstimated = 8000 + 4000;
            var exc = new System.util.NullValueDictionary<PdfName, int>();
            exc.Add(PdfName.Contents, contentEstimated * 2 + 2);
            m_objSigApp.PreClose(exc);
            Stream s = m_objSigApp.RangeStream;
            return Util.Util.ReadStreamBytes(s);
        }

        /// <summary>
        /// Phase two of a document timestamp, using the appearance left open by
        /// GetDocumentTimeStampData on this instance. The token is zero-padded to the same 12000
        /// bytes reserved there, and Array.Copy throws if the token is longer. Closing writes the
        /// result into m_objBaos.
        /// </summary>
        public void EmbedDocumentTimeStamp(byte[] a_byteArrDoc, byte[] a_byteArrTimeStampToken)
        {
            m_objPdfParser = new PDFParser(a_byteArrDoc);
            int contentEstimated = 8000 + 4000;
            byte[] paddedSig = new byte[contentEstimated];
            System.Array.Copy(a_byteArrTimeStampToken, 0, paddedSig, 0, a_byteArrTimeStampToken.Length);
            PdfDictionary dic2 = new PdfDictionary();
            dic2.Put(PdfName.Contents, new PdfString(paddedSig).SetHexWriting(true));
            m_objSigApp.Close(dic2);
        }

        /// <summary>
        /// Turns on encryption for GetHash and builds the permission mask by ORing one bit group
        /// per recognised name. Printing adds 4 + 2048 = 2052, so COPY and PRINTING together give
        /// 2068. READ_ONLY resets the mask to zero, but names after it in the array add their bits
        /// again. Unknown names are ignored.
        /// </summary>
        public void SetPdfDocumentLevelPermission(String a_strOwnerPassword, String[] a_strDocumentLevelPermissions)
        {
            m_bEncryption = true;
            m_strOnwerPasswordForDLP = a_strOwnerPassword;
            if (a_strDocumentLevelPermissions != null && a_strDocumentLevelPermissions.Length > 0)
            {
                for (int runs = 0; runs < a_strDocumentLevelPermissions.Length; runs++)
                {
                    String strPermission = a_strDocumentLevelPermissions[runs];
                    if (strPermission.Equals(Constants.Constants.ALLOW_ASSEMBLY))
                    {
                        //If these bits are not specified, the corresponding operations are disallowed.
                        m_iDocumentLevelPermission |= 1024;
                    }
                    if (strPermission.Equals(Constants.Constants.ALLOW_COPY))
                    {
                        m_iDocumentLevelPermission |= 16;
                    }
                    if (strPermission.Equals(Constants.Constants.ALLOW_DEGRADED_PRINTING))
                    {
                        m_iDocumentLevelPermission |= 4;
                    }
                    if (strPermission.Equals(Constants.Constants.ALLOW_FILL_IN))
                    {
                        m_iDocumentLevelPermission |= 256;
                    }
                    if (strPermission.Equals(Constants.Constants.ALLOW_MODIFY_ANNOTATIONS))
                    {
                        m_iDocumentLevelPermission |= 32;
                    }
                    if (strPermission.Equals(Constants.Constants.ALLOW_MODIFY_CONTENTS))
                    {
                        m_iDocumentLevelPermission |= 8;
                    }
                    if (strPermission.Equals(Constants.Constants.ALLOW_PRINTING))
                    {
                        m_iDocumentLevelPermission |= 4 + 2048;
                    }
                    if (strPermission.Equals(Constants.Constants.ALLOW_SCREENREADERS))
                    {
                        m_iDocumentLevelPermission |= 512;
                    }
                    if (strPermission.Equals(Constants.Constants.ALLOW_READ_ONLY))
                    {
                        m_iDocumentLevelPermission = 0;
                    }
                }
            }
        }
    }
}
