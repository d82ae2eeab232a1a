/*
 * Reads a PDF, from bytes or from a stream, and answers questions about it: page geometry,
 * certification level, blank and signed signature fields, the Document Security Store, document
 * time stamps, embedded fonts, attached files and PDF/A identification metadata. A single
 * iTextSharp PdfReader, built in the constructor, serves most methods. The signature, DSS,
 * time-stamp and attachment results are built on first request and cached in fields, so later
 * calls return the same objects. GetFilledSignatureFields reads the DSS first and attaches that
 * one store to every field it returns. GetAttachments opens a second reader over the kept input
 * bytes and stores a rewritten copy of the document, which GetUpdatedDocument can return only
 * after GetAttachments has run.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.xml.xmp;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.Util;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Com.Dallanix.ADSS.Client.API.Util;
using IntHashtable = System.Collections.Generic.Dictionary<int, int>;
namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    /// <summary>
    /// Holds one parsed document for its whole lifetime. Results that are costly to build are kept
    /// in the member fields below once computed, and font results are rebuilt on every call.
    /// Nothing here writes back to the shared reader except what callers do through GetReader.
    /// Attachment extraction works on its own reader, so the cached signature and geometry answers
    /// stay tied to the original parse.
    /// </summary>
    public class PDFParser
    {
        #region Member Variables

        /// <summary>
        /// The single reader opened over the input bytes by either constructor. Every geometry,
        /// signature and DSS query goes through it, so the cached results below are consistent only
        /// with this reader's view of the document.
        /// </summary>
        private PdfReader m_objPdfReader = null;
        /// <summary>
        /// AcroFields taken from the reader at construction. GetFieldsFonts and
        /// isPdfDocumentXfaForm use this stored copy, while the signature methods ask the reader
        /// for AcroFields again each time.
        /// </summary>
        private AcroFields m_objAcroFields;
        /// <summary>
        /// Rebuilt on every GetEmbeddedFonts call. It is keyed by the font's object number and
        /// holds the PostScript name as its value. It is set to null when collection fails.
        /// </summary>
        private Hashtable m_htEmbeddedFonts;
        /// <summary>
        /// Filled lazily by GetEmptySignatureFields. Null means not yet computed, and an empty
        /// array means the document has no blank signature fields.
        /// </summary>
        private EmptySignatureFieldVO[] m_objEmptySignatureFields;
        /// <summary>
        /// Filled lazily by GetFilledSignatureFields, one VO per name returned by GetSignatureNames
        /// and in that order.
        /// </summary>
        private FilledSignatureFieldVO[] m_objFilledSignatureFields;
        /// <summary>
        /// Stays null until GetAttachments finds an /EmbeddedFiles tree. When the document has no
        /// such tree it remains null, so each call repeats the scan and the rewrite.
        /// </summary>
        private List<FileAttachment> m_listAttachments;
        /// <summary>
        /// Rewritten document produced by GetAttachments, with each extracted file specification
        /// nulled out. It is null until that method has completed.
        /// </summary>
        private byte[] m_byteArrUpdatedDoc;
        /// <summary>
        /// Raw input bytes, kept so that GetAttachments can open a second, independent reader
        /// without disturbing m_objPdfReader.
        /// </summary>
        private Byte[] m_byteArrInputDoc;
        /// <summary>
        /// Cached DSS view. It stays null when the catalog has no /DSS entry, and in that case
        /// GetDocumentSecurityStore looks again on every call.
        /// </summary>
        private DocumentSecurityStore m_objDocSecurityStore;
        /// <summary>
        /// Document time-stamp signatures cached by GetDocumentTimeStamps. Once computed it is an
        /// empty list, not null, for a document that has none.
        /// </summary>
        private List<SignatureInfo> m_listDocTimeStampsSigInfo;

        #endregion

        #region Constructor

        /// <summary>
        /// Parsing happens here, so a document the PdfReader constructor rejects makes construction
        /// itself throw. The field holds the caller's own array, not a copy, and that array is what
        /// GetAttachments reads later.
        /// </summary>
        public PDFParser(Byte[] a_byteArrDoc)
        {
            m_byteArrInputDoc = a_byteArrDoc;
            m_objPdfReader = new PdfReader(a_byteArrDoc);
            m_objAcroFields = m_objPdfReader.AcroFields;
        }

        /// <summary>
        /// Reads the stream into a byte array through the shared Util helper, so that the raw bytes
        /// are available to GetAttachments just as they are with the byte constructor. The stream
        /// itself is not kept after construction.
        /// </summary>
        public PDFParser(Stream a_is)
        {
            m_byteArrInputDoc = Com.Dallanix.ADSS.Client.API.Util.Util.ReadStream(a_is);
            m_objPdfReader = new PdfReader(m_byteArrInputDoc);
            m_objAcroFields = m_objPdfReader.AcroFields;
        }
        #endregion

        #region Methods


        /// <summary>
        /// Exposes the shared reader. Anything a caller changes through this reference is seen by
        /// every later query on this parser.
        /// </summary>
        public PdfReader GetReader()
        {
            return m_objPdfReader;
        }

        /// <summary>
        /// Returns the certification level of the document.
        /// 0 = No Certification (The document don't have podDocMDP entry)
        /// 1 = No Changes to the document
        /// 2 = Form Filling, Instantiate page templates and Signing.
        /// 3 = Form Filling, Instantiate page templates, Signing and Annotation
        /// http://www.adobe.com/devnet/acrobat/pdfs/PPKAppearances.pdf
        /// </summary>
        /// <returns></returns>
        public int GetCertifyPermission()
        {
            // Reads the document-wide DocMDP level through the reader. The private
            // GetCertificationLevel below differs: it reads the level from a single signature
            // dictionary's /Reference entry, once for each filled field.
            return m_objPdfReader.GetCertificationLevel();
        }

        public int GetNumberOfPages()
        {
            return m_objPdfReader.NumberOfPages;
        }

        public int GetTotalRevisions()
        {
            // Counts revisions as AcroFields reports them. This is the same numbering that
            // GetRevision assigns to each signed field in GetFilledSignatureFields.
            return m_objPdfReader.AcroFields.TotalRevisions;
        }

        public int GetPageRotation(Int32 a_iPageNum)
        {
            // Returns the page's /Rotate value in degrees as the reader reports it.
            // IsPageLandscape and the quarter-turn loops in this class build on this value.
            return m_objPdfReader.GetPageRotation(a_iPageNum);
        }

        public Rectangle GetPageSize(PdfDictionary a_objPDFDic)
        {
            // Static size of any page dictionary, taken without applying its rotation. It suits
            // callers that hold a page dictionary rather than a page number.
            return PdfReader.GetPageSize(a_objPDFDic);
        }

        public Rectangle GetPageSize(Int32 a_iPageNum)
        {
            // Width and height are swapped once per quarter turn. For example, a 612 x 792 page
            // with /Rotate 90 rotates once and returns 792 x 612. With /Rotate 180 it rotates
            // twice and comes back to 612 x 792.
            Rectangle objRectanglePageSize = m_objPdfReader.GetPageSize(a_iPageNum);
            Int32 iRotationAngle = m_objPdfReader.GetPageRotation(a_iPageNum);

            while (iRotationAngle > 0)
            {
                objRectanglePageSize = objRectanglePageSize.Rotate();
                iRotationAngle -= 90;
            }

            // Normalize orders the corners so that the lower-left is the minimum on both axes.
            // This keeps Width and Height positive after the coordinate swaps done by Rotate.
            objRectanglePageSize.Normalize();
            return objRectanglePageSize;
        }

        public Rectangle GetPageSizeWithRotation(Int32 a_iPageNum)
        {
            // Leaves rotation to the reader's own handling, instead of using the quarter-turn loop
            // and Normalize of GetPageSize(int).
            return m_objPdfReader.GetPageSizeWithRotation(a_iPageNum);
        }

        public Boolean IsPDFDocumentEncrypted()
        {
            return m_objPdfReader.IsEncrypted();
        }

        public Boolean IsPageLandscape(Int32 a_iPageNo)
        {
            // Decided only by the /Rotate value, not by the page box. A 612 x 792 page with
            // /Rotate 270 counts as landscape, while a 792 x 612 page with no rotation does not.
            Int32 iPageRotationAngle = this.m_objPdfReader.GetPageRotation(a_iPageNo);
            if (iPageRotationAngle == 90 || iPageRotationAngle == 270)
            {
                return true;
            }

            return false;
        }

        public Boolean IsPageExist(Int32 a_iPageNumber)
        {
            Boolean isPageExists = true;

            // Compares the requested number against the page count only. In a 5-page document, 5
            // gives true and 6 gives false.
            Int32 iTotalPages = GetNumberOfPages();

            if (a_iPageNumber > iTotalPages)
            {
                isPageExists = false;
            }

            return isPageExists;
        }

        //For getting empty or unsigned signature fields
        public EmptySignatureFieldVO[] GetEmptySignatureFields()
        {
            // Computed once. Later calls return this same array instance, so any change a caller
            // makes to its elements stays in the cache.
            if (this.m_objEmptySignatureFields == null)
            {
                // Get the input and output pdf readers and the form filling objects.
                AcroFields objAcroFields = m_objPdfReader.AcroFields;
                // Blank signature names are the signature fields that carry no value yet. The
                // count fixes the result size, so a document without them yields an empty array
                // rather than null.
                IList<string> arrayEmptySignatureFieldsNames = objAcroFields.GetBlankSignatureNames();
                m_objEmptySignatureFields = new EmptySignatureFieldVO[arrayEmptySignatureFieldsNames.Count];
                // Loop on its signature fields.
                for (int i = 0; i < arrayEmptySignatureFieldsNames.Count; i++)
                {
                    // Store the signature's name in the output file.
                    m_objEmptySignatureFields[i] = new EmptySignatureFieldVO();
                    m_objEmptySignatureFields[i].SetName(arrayEmptySignatureFieldsNames[i]);

                    //The signature's position in the sepcified page number.
                    // Get the signature field position in points calculated from the bottom left side of the document.
                    float[] arrayPdfFieldPositioninPoints = objAcroFields.GetFieldPositions(arrayEmptySignatureFieldsNames[i]);
                    // and convert it to be calculated from the top left side of the document.
                    Rectangle pdfRectFieldPostion = new Rectangle(arrayPdfFieldPositioninPoints[1],
                                                                  arrayPdfFieldPositioninPoints[2],
                                                                  arrayPdfFieldPositioninPoints[3],
                                                                  arrayPdfFieldPositioninPoints[4]);

                    // GetFieldPositions packs five floats per widget, in the order page, llx, lly,
                    // urx, ury. Only indexes 0 to 4 are read, so a field with several widgets is
                    // reported at its first listed one. The crop box is preferred, and the page
                    // size is the fallback when the page has no /CropBox.
                    Rectangle cropRectPageSize = m_objPdfReader.GetBoxSize((int)arrayPdfFieldPositioninPoints[0], "crop");
                    // Get the current page's size from the pdf reader.
                    if (cropRectPageSize == null)
                    {
                        cropRectPageSize = m_objPdfReader.GetPageSize((int)arrayPdfFieldPositioninPoints[0]);
                    }

                    // Get page rotation
                    int pageRotationAngle = m_objPdfReader.GetPageRotation((int)arrayPdfFieldPositioninPoints[0]);

                    // Applies the same quarter-turn swap as GetPageSize(int) to the chosen box.
                    // The box then matches the rotated page orientation before it is passed to
                    // PDFRectToScreenRect with the field rectangle.
                    while (pageRotationAngle > 0)
                    {
                        cropRectPageSize = cropRectPageSize.Rotate();
                        pageRotationAngle -= 90;
                    }

                    cropRectPageSize.Normalize();

                    // Rotate the current page if its orientation is landscape.
                    Rectangle objRectCurrentPageSize = cropRectPageSize;
                    // and convert the postion of the current field to the screen's rectangle.
                    System.Drawing.Rectangle objPdfRectScreenPositioninPoints = Util.Util.PDFRectToScreenRect(pdfRectFieldPostion, objRectCurrentPageSize);

                    // The page number is the first float cast to int. The remaining values are the
                    // converted rectangle returned by PDFRectToScreenRect, stored unchanged.
                    m_objEmptySignatureFields[i].SetPageNo((int)arrayPdfFieldPositioninPoints[0]);
                    m_objEmptySignatureFields[i].SetX(objPdfRectScreenPositioninPoints.X);
                    m_objEmptySignatureFields[i].SetY(objPdfRectScreenPositioninPoints.Y);
                    m_objEmptySignatureFields[i].SetWidth(objPdfRectScreenPositioninPoints.Width);
                    m_objEmptySignatureFields[i].SetHeight(objPdfRectScreenPositioninPoints.Height);
                }
            }

            return this.m_objEmptySignatureFields;
        }

        //For getting already signed signature fields in the PDF document.
        public FilledSignatureFieldVO[] GetFilledSignatureFields()
        {
            if (m_objFilledSignatureFields == null)
            {
                // The DSS is read once, before the loop, and the same store object is attached to
                // every field VO. Callers therefore share one instance rather than receiving a
                // copy per signature.
                DocumentSecurityStore docSecStore = GetDocumentSecurityStore();
                // Get the input and output pdf readers and the form filling objects.
                AcroFields objAcroFields = m_objPdfReader.AcroFields;

                // Get sorted signature names in the original document according to thier revisions.
                // The first signed signature field's revision starts with 1 and then increased by one with
                // every new signature field in the same signature filed order.
                IList<string> arrayFilledSignatureFieldsNames = objAcroFields.GetSignatureNames();
                // Initialize the array of the filled signature filed VOs according to the number of signed signature fields.
                m_objFilledSignatureFields = new FilledSignatureFieldVO[arrayFilledSignatureFieldsNames.Count];
                // Loop on the signature filed names;
                for (int i = 0; i < arrayFilledSignatureFieldsNames.Count; i++)
                {
                    // Each signature is processed in the same steps: read its positions, verify it
                    // through iText to get a PdfPkcs7, read its dictionary, then fill a new VO
                    // from all three.
                    String strCurentSignatureName = arrayFilledSignatureFieldsNames[i];

                    // Get the current signature field's postion in points calculated from the bottom left side of the page.
                    float[] arrPDFFieldPositioninPoints = objAcroFields.GetFieldPositions(strCurentSignatureName);
                    // Get the current signature field's PdfPkcs7 object.
                    PdfPkcs7 objPdfPKCS7 = objAcroFields.VerifySignature(strCurentSignatureName);
                    // Get the current signature field's PdfDictionary.
                    PdfDictionary objPdfDictionary = objAcroFields.GetSignatureDictionary(strCurentSignatureName);
                    // Get the X509 certificate of the signer.
                    X509Certificate objX509Certificate = null;
                    // Converts the first certificate in the PKCS#7 list from iText's form to
                    // BouncyCastle's by re-encoding it. If this fails, for example because the
                    // list is empty, objX509Certificate stays null. The signer, signing
                    // certificate and chain are then left unset further down.
                    try
                    {
                        objX509Certificate = new X509CertificateParser().ReadCertificate(objPdfPKCS7.Certificates[0].GetEncoded());
                    }
                    catch (Exception)
                    {
                        // Unsigned signature
                    }
                    m_objFilledSignatureFields[i] = new FilledSignatureFieldVO();
                    // Get the lock dictionary to get the lock status to set the bLocked attribute in 
                    // the VO of the documnet.
                    PdfDictionary signatureFiledDictionary = objAcroFields.GetFieldItem(strCurentSignatureName).GetWidget(0);

                    // The lock dictionary hangs off the field's first widget. It may be stored
                    // inline or as an indirect reference, and an indirect one is resolved through
                    // the reader by its object number.
                    PdfObject objPdfObject = signatureFiledDictionary.Get(PdfName.Lock);
                    PdfDictionary objPdfDictLock = null;

                    if (objPdfObject != null)
                    {
                        if (objPdfObject is PrIndirectReference)
                        {
                            objPdfDictLock = (PdfDictionary)m_objPdfReader.GetPdfObject(((PrIndirectReference)objPdfObject).Number);
                        }
                        else if (objPdfObject is PdfDictionary)
                        {
                            objPdfDictLock = (PdfDictionary)objPdfObject;
                        }

                        if (objPdfDictLock != null)
                        {
                            PdfObject type = objPdfDictLock.Get(PdfName.TYPE);
                            // The field counts as locked only for a lock dictionary (its optional
                            // /Type, when present, is /SigFieldLock) whose /Action is /All.
                            // /Include and /Exclude locks leave the locked flag false.
                            if (type == null || type.ToString().Equals("/SigFieldLock"))
                            {
                                PdfObject action = objPdfDictLock.Get(PdfName.Action);
                                if (action.ToString().Equals("/All"))
                                {
                                    m_objFilledSignatureFields[i].SetLocked(true);
                                }
                            }
                        }
                    }
                    m_objFilledSignatureFields[i].SetDocumentSecurityStore(docSecStore);

                    // A /Type of /DocTimeStamp marks a document time stamp rather than an ordinary
                    // signature. Its /Contents must parse as CMS SignedData holding an RFC 3161
                    // time-stamp token. The token's generation time becomes the LTV signature
                    // validity date.
                    PdfObject typeDic = objPdfDictionary.Get(PdfName.TYPE);
                    if (typeDic != null && typeDic.ToString().Equals("/DocTimeStamp"))
                    {
                        m_objFilledSignatureFields[i].SetDocumentTimeStamp(true);
                        CmsSignedData cmsSignedData = new CmsSignedData(objPdfDictionary.Get(PdfName.Contents).GetBytes());
                        TimeStampToken timeStamp = new TimeStampToken(cmsSignedData);
                        m_objFilledSignatureFields[i].SetLtvSignatureValidity(timeStamp.TimeStampInfo.GenTime);
                    }

                    // Set whether the signature covers the whole document.
                    m_objFilledSignatureFields[i].SetSignatureCoversWholeDocument(objAcroFields.SignatureCoversWholeDocument(strCurentSignatureName));

                    // Store the current filled signature field name.
                    m_objFilledSignatureFields[i].SetName(strCurentSignatureName);

                    //Set the signature Position Propeties
                    if (arrPDFFieldPositioninPoints != null && arrPDFFieldPositioninPoints.Length > 0)
                    {
                        // Unlike the blank-field path, a field with no positions (a null or empty
                        // array) is accepted here. It simply gets no page number or geometry.
                        m_objFilledSignatureFields[i].SetPageNo((int)arrPDFFieldPositioninPoints[0]);
                        // Convert the current field's postion to a position calculated from the upper-left corner of its page.
                        Rectangle pdfRectFieldPostion = new Rectangle(arrPDFFieldPositioninPoints[1],
                                                                      arrPDFFieldPositioninPoints[2],
                                                                      arrPDFFieldPositioninPoints[3],
                                                                      arrPDFFieldPositioninPoints[4]);

                        // As for blank fields, the crop box is preferred, with the page size as
                        // the fallback when /CropBox is absent.
                        Rectangle cropRectPageSize = m_objPdfReader.GetBoxSize((int)arrPDFFieldPositioninPoints[0], "crop");
                        // Get the current page's size from the pdf reader.
                        if (cropRectPageSize == null)
                        {
                            cropRectPageSize = m_objPdfReader.GetPageSize((int)arrPDFFieldPositioninPoints[0]);
                        }

                        // Get page rotation
                        int pageRotationAngle = m_objPdfReader.GetPageRotation((int)arrPDFFieldPositioninPoints[0]);

                        while (pageRotationAngle > 0)
                        {
                            cropRectPageSize = cropRectPageSize.Rotate();
                            pageRotationAngle -= 90;
                        }
                        // On this path the field rectangle is normalized, and the page box is
                        // passed to PDFRectToScreenRect exactly as the rotation loop left it.
                        pdfRectFieldPostion.Normalize();

                        System.Drawing.Rectangle objPdfRectScreenPositioninPoints = Util.Util.PDFRectToScreenRect(pdfRectFieldPostion, cropRectPageSize);

                        m_objFilledSignatureFields[i].SetPageNo((int)arrPDFFieldPositioninPoints[0]);
                        m_objFilledSignatureFields[i].SetX(objPdfRectScreenPositioninPoints.X);
                        m_objFilledSignatureFields[i].SetY(objPdfRectScreenPositioninPoints.Y);
                        m_objFilledSignatureFields[i].SetWidth(objPdfRectScreenPositioninPoints.Width);
                        m_objFilledSignatureFields[i].SetHeight(objPdfRectScreenPositioninPoints.Height);
                    }
                    // Set the standard signature properties in the filled signature filed VO.
                    if (objX509Certificate != null)
                    {
                        // The signer is the subject distinguished name as BouncyCastle formats it.
                        // The chain holds every certificate carried in the PKCS#7, in the order
                        // iText lists them, each converted by the same re-encoding as the first
                        // one.
                        m_objFilledSignatureFields[i].SetSigner(objX509Certificate.SubjectDN.ToString());
                        m_objFilledSignatureFields[i].SetSigningCertificate(objX509Certificate);
                        m_objFilledSignatureFields[i].SetCertificateChain(Array.ConvertAll(objPdfPKCS7.Certificates, c => new X509CertificateParser().ReadCertificate(c.GetEncoded())));
                    }

                    // Get the current filld signature dictionary and set the signature properties in the filled signature filed VO from it.
                    m_objFilledSignatureFields[i].SetDictionary(objPdfDictionary);
                    // /Filter and /SubFilter are read without a presence check. The SubFilter name
                    // loses its leading slash, so /adbe.pkcs7.detached is stored as
                    // adbe.pkcs7.detached.
                    m_objFilledSignatureFields[i].SetFilter(objPdfDictionary.Get(PdfName.Filter).ToString());
                    String strSubFilter = objPdfDictionary.Get(PdfName.Subfilter).ToString();
                    //Remove the / from the subfilter
                    m_objFilledSignatureFields[i].SetSubFilter(strSubFilter.Substring(1, strSubFilter.Length - 1));
                    // Reason, location, signing time, digest and hash algorithms, and signer name
                    // come from iText's parsed PKCS#7. Contact info and certification level are
                    // read straight from the signature dictionary by the private helpers below.
                    m_objFilledSignatureFields[i].SetSigningReason(objPdfPKCS7.Reason);
                    m_objFilledSignatureFields[i].SetSigningLocation(objPdfPKCS7.Location);
                    m_objFilledSignatureFields[i].SetContactInfo(this.GetContactInformation(objPdfDictionary));
                    m_objFilledSignatureFields[i].SetSigningTime(objPdfPKCS7.SignDate);
                    m_objFilledSignatureFields[i].SetSigningTimeAsString(objPdfPKCS7.SignDate.ToString());
                    // GetRevision gives the revision number this signature closes. ExtractRevision
                    // returns a stream over the document bytes as they stood at that revision.
                    m_objFilledSignatureFields[i].SetRevisionNo(objAcroFields.GetRevision(strCurentSignatureName));
                    m_objFilledSignatureFields[i].SetRevision(objAcroFields.ExtractRevision(strCurentSignatureName));
                    // The /Contents bytes are stored exactly as held in the signature dictionary,
                    // without trimming.
                    m_objFilledSignatureFields[i].SetSignature(objPdfDictionary.Get(PdfName.Contents).GetBytes());
                    m_objFilledSignatureFields[i].SetSignatureAlogrithm(objPdfPKCS7.GetDigestAlgorithm());
                    m_objFilledSignatureFields[i].SetHashAlgorithm(objPdfPKCS7.GetHashAlgorithm());
                    m_objFilledSignatureFields[i].SetSignerName(objPdfPKCS7.SignName);
                    m_objFilledSignatureFields[i].SetCertificationLevel(this.GetCertificationLevel(objPdfDictionary));
                }
            }
            return m_objFilledSignatureFields;
        }

        private int GetCertificationLevel(PdfDictionary a_objPdfDictionary)
        {
            // Check if the page object has a reference to a page object.
            PdfArray reference = (PdfArray)PdfReader.GetPdfObject(a_objPdfDictionary.Get(PdfName.Reference));
            // Follows the DocMDP path of one signature dictionary: the /Reference array, its first
            // entry only, a /TransformMethod equal to /DocMDP, and then /P inside
            // /TransformParams. A /P of 2 returns 2, and any missing step falls through to the
            // final 0.
            if (reference != null && reference.Size > 0)
            {
                // Get the first reference.
                PdfDictionary dict = (PdfDictionary)PdfReader.GetPdfObject((PdfObject)reference.ArrayList[0]);
                if (dict != null)
                {
                    // Check if the transform method is set to DocMDP.
                    PdfName name = (PdfName)PdfReader.GetPdfObject(dict.Get(PdfName.Transformmethod));
                    if (name != null)
                    {
                        // Check if the DocMDP is set as the transform method.
                        if (name.Equals(PdfName.Docmdp))
                        {
                            // Get the transform params.
                            PdfDictionary transformParams = (PdfDictionary)PdfReader.GetPdfObject(dict.Get(PdfName.Transformparams));
                            if (transformParams != null)
                            {
                                // Get the certification permission.
                                PdfNumber p = (PdfNumber)PdfReader.GetPdfObject(transformParams.Get(PdfName.P));

                                /*
                                 * Adobe always set the certification level to 2 (by default) so we cannot override this by adding our code
                                 * as we will replace adobe signatures as well not only Adss server signatures
                                */

                                if (p != null)
                                {
                                    // /P is returned as stored, with no range check on it.
                                    return p.IntValue;
                                }
                            }
                        }
                    }
                }
            }

            // Default set certification level to 0, which refer to that it is not a certified pdf document.
            return 0;
        }

        private String GetContactInformation(PdfDictionary a_objPdfDictionary)
        {
            // ToString of the stored object gives the text of a string value. A missing
            // /ContactInfo yields an empty string, never null.
            PdfObject objPdfObject = a_objPdfDictionary.Get(PdfName.Contactinfo);
            if (objPdfObject == null)
            {
                return "";
            }
            return objPdfObject.ToString();
        }

        //For checking if an PDF contain text that is not supported by ascii character encoding
        //return true if the string contain none ascii code charecters else return false.
        public Boolean IsUnicodeEncoding(String a_strUniCode)
        {
            Boolean isUnicodeEncoding = true;

            try
            {
                // An ASCII character takes one UTF-8 byte and every other character takes at least
                // two, so the byte count equals the character count only for pure ASCII text. For
                // example, "abc" gives 3 and 3, so false. "é" gives 1 and 2, so true. An empty
                // string gives 0 and 0, so false.
                Int32 stringLength = a_strUniCode.Length;
                Byte[] utf8Bytes = Encoding.UTF8.GetBytes(a_strUniCode);

                Int32 i = utf8Bytes.Length;
                if (stringLength == i)
                {
                    isUnicodeEncoding = false;
                }
            }
            catch (Exception)
            {
                // A null argument throws on Length and lands here, so null is reported as false.
                return false;
            }

            return isUnicodeEncoding;
        }

        public DocumentSecurityStore GetDocumentSecurityStore()
        {
            if (m_objDocSecurityStore == null)
            {
                // The /DSS entry is first fetched as a resolved dictionary, only to test whether
                // it exists. The indirect lookup that follows then decides whether it is
                // re-resolved by object number or used as it is.
                PdfDictionary catalogDict = m_objPdfReader.Catalog.GetAsDict(new PdfName("DSS"));
                if (catalogDict != null)
                {
                    m_objDocSecurityStore = new DocumentSecurityStore();
                    PdfIndirectReference dssObjRef = m_objPdfReader.Catalog.GetAsIndirectObject(new PdfName("DSS"));
                    PdfDictionary dssDict = null;

                    if (dssObjRef != null)
                    {
                        dssDict = (PdfDictionary)m_objPdfReader.GetPdfObject(dssObjRef.Number); //get Actual DSSDict
                    }
                    else
                        dssDict = catalogDict;

                    // Certs, CRLs and OCSPs may each be an indirect reference to an array or an
                    // inline array, and both forms are handled. In either form, each array element
                    // is read as an indirect reference to a stream, and the decoded stream bytes
                    // are collected in array order.
                    PdfIndirectReference CertsObjRef = dssDict.GetAsIndirectObject(new PdfName("Certs"));
                    PdfArray CertsArr = null;
                    if (CertsObjRef != null)
                    {
                        CertsArr = (PdfArray)m_objPdfReader.GetPdfObject(CertsObjRef.Number);
                    }
                    else
                    {
                        //it is an array directly
                        PdfObject pdfObject = dssDict.GetDirectObject(new PdfName("Certs"));
                        if (pdfObject != null)
                        {
                            CertsArr = (PdfArray)pdfObject;
                        }
                        else
                        {
                            CertsArr = dssDict.GetAsArray(new PdfName("Certs"));
                        }
                    }
                    if (CertsArr != null)
                    {
                        List<byte[]> certificates = new List<byte[]>();
                        for (int i = 0; i < CertsArr.Size; i++)
                        {
                            // GetStreamBytes applies the stream's filters, so the list holds the
                            // decoded contents of each certificate stream.
                            PdfIndirectReference certObjRef = CertsArr.GetAsIndirectObject(i);
                            PrStream certStream = (PrStream)m_objPdfReader.GetPdfObject(certObjRef.Number);
                            certificates.Add(PdfReader.GetStreamBytes(certStream));
                        }
                        m_objDocSecurityStore.SetCerts(certificates);
                    }
                    // For CRLs, a missing key leaves the store's CRL list unset. When the key is
                    // not an indirect reference, GetDirectObject resolves whatever value sits
                    // there.
                    PdfIndirectReference CRLsObjRef = dssDict.GetAsIndirectObject(new PdfName("CRLs"));
                    if (CRLsObjRef != null)
                    {
                        PdfArray crlArr = (PdfArray)m_objPdfReader.GetPdfObject(CRLsObjRef.Number);
                        if (crlArr != null)
                        {
                            List<byte[]> crls = new List<byte[]>();
                            for (int i = 0; i < crlArr.Size; i++)
                            {
                                PdfIndirectReference crlObjRef = crlArr.GetAsIndirectObject(i);
                                PrStream crlStream = (PrStream)m_objPdfReader.GetPdfObject(crlObjRef.Number);
                                crls.Add(PdfReader.GetStreamBytes(crlStream));
                            }
                            m_objDocSecurityStore.SetCrls(crls);
                        }
                    }
                    else
                    {
                        //try as direct its direct 
                        PdfObject pdfObject = dssDict.GetDirectObject(new PdfName("CRLs"));
                        if (pdfObject != null)
                        {
                            PdfArray crlArr = (PdfArray)pdfObject;
                            List<byte[]> crls = new List<byte[]>();
                            for (int i = 0; i < crlArr.Size; i++)
                            {
                                PdfIndirectReference crlObjRef = crlArr.GetAsIndirectObject(i);
                                PrStream crlStream = (PrStream)(m_objPdfReader.GetPdfObject(crlObjRef.Number));
                                crls.Add(PdfReader.GetStreamBytes(crlStream));
                            }
                            m_objDocSecurityStore.SetCrls(crls);
                        }
                    }
                    // OCSP responses use the same two-branch pattern as the CRLs, and a missing
                    // key leaves the store's OCSP list unset.
                    PdfIndirectReference OCSPsObjRef = dssDict.GetAsIndirectObject(new PdfName("OCSPs"));
                    if (OCSPsObjRef != null)
                    {
                        PdfArray ocspArr = (PdfArray)m_objPdfReader.GetPdfObject(OCSPsObjRef.Number);
                        if (ocspArr != null)
                        {
                            List<byte[]> ocspResponses = new List<byte[]>();
                            for (int i = 0; i < ocspArr.Size; i++)
                            {
                                PdfIndirectReference ocspObjRef = ocspArr.GetAsIndirectObject(i);
                                PrStream ocspStream = (PrStream)m_objPdfReader.GetPdfObject(ocspObjRef.Number);
                                ocspResponses.Add(PdfReader.GetStreamBytes(ocspStream));
                            }
                            m_objDocSecurityStore.SetOcspResponses(ocspResponses);
                        }
                    }
                    else
                    {
                        PdfObject pdfObject = dssDict.GetDirectObject(new PdfName("OCSPs"));
                        if (pdfObject != null)
                        {
                            PdfArray ocspArr = (PdfArray)pdfObject;
                            List<byte[]> ocspResponses = new List<byte[]>();
                            for (int i = 0; i < ocspArr.Size; i++)
                            {
                                PdfIndirectReference ocspObjRef = ocspArr.GetAsIndirectObject(i);
                                PrStream ocspStream = (PrStream)m_objPdfReader.GetPdfObject(ocspObjRef.Number);
                                ocspResponses.Add(PdfReader.GetStreamBytes(ocspStream));
                            }
                            m_objDocSecurityStore.SetOcspResponses(ocspResponses);
                        }
                    }

                    // /VRI maps one key per signature to that signature's own validation data.
                    // Each key's bytes are stored as the record's signature identifier. Each entry
                    // becomes one SignatureValidationInformation added to the store.
                    PdfIndirectReference VRIObjRef = dssDict.GetAsIndirectObject(new PdfName("VRI"));
                    if (VRIObjRef != null)
                    {
                        PdfDictionary vriDict = (PdfDictionary)m_objPdfReader.GetPdfObject(VRIObjRef.Number);
                        if (vriDict != null)
                        {
                            if (vriDict.Size > 0)
                            {
                                List<SignatureValidationInformation> sigValInfos = new List<SignatureValidationInformation>();
                                ICollection<PdfName> keys = vriDict.Keys;
                                foreach (PdfName key in keys)
                                {
                                    PdfIndirectReference objRef = vriDict.GetAsIndirectObject(key);
                                    PdfDictionary vriObjDict = (PdfDictionary)m_objPdfReader.GetPdfObject(objRef.Number);
                                    SignatureValidationInformation sigValInfo = new SignatureValidationInformation();

                                    sigValInfo.SetSignature(key.GetBytes());

                                    PdfIndirectReference certsObjRef = vriObjDict.GetAsIndirectObject(new
                                                                               PdfName("Cert"));
                                    if (certsObjRef != null)
                                    {
                                        PdfArray certArr = (PdfArray)m_objPdfReader.GetPdfObject(certsObjRef.Number);
                                        List<byte[]> certs = new List<byte[]>();
                                        // Each record keeps both the stream bytes and the object
                                        // numbers they came from, in two parallel lists of equal
                                        // length, so refs[i] is the object that held certs[i].
                                        int[] refs = new int[certArr.Size];
                                        for (int i = 0; i < certArr.Size; i++)
                                        {
                                            refs[i] = certArr.GetAsIndirectObject(i).Number;
                                            PrStream certsStream = (PrStream)m_objPdfReader.GetPdfObject(refs[i]);
                                            certs.Add(PdfReader.GetStreamBytes(certsStream));
                                        }
                                        sigValInfo.SetCerts(certs);
                                        sigValInfo.SetCertsRefs(refs);
                                    }
                                    PdfIndirectReference crlObjRef = vriObjDict.GetAsIndirectObject(new
                                                                         PdfName("CRL"));
                                    if (crlObjRef != null)
                                    {
                                        PdfArray crlArr = (PdfArray)m_objPdfReader.GetPdfObject(crlObjRef.Number);
                                        List<byte[]> crls = new List<byte[]>();
                                        // CRLs inside a VRI entry follow the same
                                        // bytes-plus-object-number scheme as the certificates
                                        // above.
                                        int[] refs = new int[crlArr.Size];
                                        for (int i = 0; i < crlArr.Size; i++)
                                        {
                                            refs[i] = crlArr.GetAsIndirectObject(i).Number;
                                            PrStream crlsStream = (PrStream)m_objPdfReader.GetPdfObject(refs[i]);
                                            crls.Add(PdfReader.GetStreamBytes(crlsStream));
                                        }
                                        sigValInfo.SetCrls(crls);
                                        sigValInfo.SetCrlsRefs(refs);
                                    }

                                    PdfIndirectReference ocspObjRef = vriObjDict.GetAsIndirectObject(new
                                                                            PdfName("OCSP"));
                                    if (ocspObjRef != null)
                                    {
                                        PdfArray ocspArr = (PdfArray)m_objPdfReader.GetPdfObject(ocspObjRef.Number);
                                        if (ocspArr != null)
                                        {
                                            List<byte[]> ocspResponses = new List<byte[]>();
                                            int[] refs = new int[ocspArr.Size];
                                            for (int i = 0; i < ocspArr.Size; i++)
                                            {
                                                refs[i] = ocspArr.GetAsIndirectObject(i).Number;
                                                PrStream ocspStream = (PrStream)m_objPdfReader.GetPdfObject(refs[i]);
                                                ocspResponses.Add(PdfReader.GetStreamBytes(ocspStream));
                                            }
                                            sigValInfo.SetOcspResponses(ocspResponses);
                                            sigValInfo.SetOcspResponseRefs(refs);
                                        }
                                    }

                                    // /TU is kept as its Unicode string text. It is not parsed as
                                    // a date here.
                                    PdfString TUValue = vriObjDict.GetAsString(new PdfName("TU"));

                                    if (TUValue != null)
                                    {
                                        sigValInfo.SetDateTime(TUValue.ToUnicodeString());
                                    }
                                    m_objDocSecurityStore.AddSignaturesValidationInfo(sigValInfo);
                                }
                            }
                        }
                    }
                    else
                    {
                        //its a direct object
                        PdfObject VRIDObj = dssDict.GetDirectObject(new PdfName("VRI"));
                        // Inline /VRI is handled by the same per-key extraction as above, except
                        // that the per-signature dictionaries and their arrays are taken with
                        // GetDirectObject. The array elements are still read as indirect stream
                        // references to get their object numbers.
                        if (VRIDObj != null)
                        {
                            PdfDictionary vriDict = (PdfDictionary)(VRIDObj);
                            if (vriDict != null)
                            {
                                if (vriDict.Size > 0)
                                {
                                    List<SignatureValidationInformation> sigValInfos = new List<SignatureValidationInformation>();
                                    ICollection<PdfName> keys = vriDict.Keys;
                                    foreach (PdfName key in keys)
                                    {
                                        PdfObject VRIObjDict = vriDict.GetDirectObject(key);
                                        PdfDictionary vriObjDict = (PdfDictionary)(VRIObjDict);
                                        SignatureValidationInformation sigValInfo = new SignatureValidationInformation();

                                        sigValInfo.SetSignature(key.GetBytes());

                                        PdfObject certsObjRef = vriObjDict.GetDirectObject(new
                                                                                   PdfName("Cert"));
                                        if (certsObjRef != null)
                                        {
                                            PdfArray certArr = (PdfArray)(certsObjRef);

                                            List<byte[]> certs = new List<byte[]>();
                                            int[] refs = new int[certArr.Size];
                                            for (int i = 0; i < certArr.Size; i++)
                                            {
                                                refs[i] = certArr.GetAsIndirectObject(i).Number;
                                                PrStream certsStream = (PrStream)(m_objPdfReader.GetPdfObject(refs[i]));
                                                certs.Add(PdfReader.GetStreamBytes(certsStream));
                                            }
                                            sigValInfo.SetCerts(certs);
                                            sigValInfo.SetCertsRefs(refs);
                                        }
                                        PdfObject crlObjRef = vriObjDict.GetDirectObject(new
                                                                             PdfName("CRL"));
                                        if (crlObjRef != null)
                                        {
                                            PdfArray crlArr = (PdfArray)(crlObjRef);
                                            List<byte[]> crls = new List<byte[]>();
                                            int[] refs = new int[crlArr.Size];
                                            for (int i = 0; i < crlArr.Size; i++)
                                            {
                                                refs[i] = crlArr.GetAsIndirectObject(i).Number;
                                                PrStream crlsStream = (PrStream)(m_objPdfReader.GetPdfObject(refs[i]));
                                                crls.Add(PdfReader.GetStreamBytes(crlsStream));
                                            }
                                            sigValInfo.SetCrls(crls);
                                            sigValInfo.SetCrlsRefs(refs);
                                        }

                                        PdfObject ocspObjRef = vriObjDict.GetDirectObject(new
                                                                                PdfName("OCSP"));
                                        if (ocspObjRef != null)
                                        {
                                            PdfArray ocspArr = (PdfArray)(ocspObjRef);
                                            if (ocspArr != null)
                                            {
                                                List<byte[]> ocspResponses = new List<byte[]>();
                                                int[] refs = new int[ocspArr.Size];
                                                for (int i = 0; i < ocspArr.Size; i++)
                                                {
                                                    refs[i] = ocspArr.GetAsIndirectObject(i).Number;
                                                    PrStream ocspStream = (PrStream)(m_objPdfReader.GetPdfObject(refs[i]));
                                                    ocspResponses.Add(PdfReader.GetStreamBytes(ocspStream));
                                                }
                                                sigValInfo.SetOcspResponses(ocspResponses);
                                                sigValInfo.SetOcspResponseRefs(refs);
                                            }
                                        }

                                        PdfString TUValue = vriObjDict.GetAsString(new PdfName("TU"));

                                        if (TUValue != null)
                                        {
                                            sigValInfo.SetDateTime(TUValue.ToUnicodeString());
                                        }
                                        m_objDocSecurityStore.AddSignaturesValidationInfo(sigValInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns null when the catalog has no /DSS entry.
            return m_objDocSecurityStore;
        }

        public List<SignatureInfo> GetDocumentTimeStamps()
        {
            if (m_listDocTimeStampsSigInfo == null)
            {
                // The list is created before scanning. A document without time stamps therefore
                // caches an empty list and is not scanned again.
                m_listDocTimeStampsSigInfo = new List<SignatureInfo>();
                // Get the input and output pdf readers and the form filling objects.
                AcroFields objAcroFields = m_objPdfReader.AcroFields;

                // Get sorted signature names in the original document according to thier revisions.
                // The first signed signature field's revision starts with 1 and then increased by one with
                // every new signature field in the same signature filed order.
                IList<string> arrayFilledSignatureFieldsNames = objAcroFields.GetSignatureNames();

                SignatureInfo sigInfo = null;
                // Loop on the signature filed names;
                for (int i = 0; i < arrayFilledSignatureFieldsNames.Count; i++)
                {
                    sigInfo = new SignatureInfo();

                    String strCurentSignatureName = arrayFilledSignatureFieldsNames[i];

                    // Get the current filld signature dictionary and set the signature properties in the filled signature filed VO from it.
                    PdfDictionary objPdfDictionary = objAcroFields.GetSignatureDictionary(strCurentSignatureName);
                    PdfObject typeDic = objPdfDictionary.Get(PdfName.TYPE);
                    // Only dictionaries typed /DocTimeStamp are kept. Ordinary signatures, whose
                    // /Type is different or absent, are skipped.
                    if (typeDic != null && typeDic.ToString().Equals("/DocTimeStamp"))
                    {
                        sigInfo.SetFieldName(strCurentSignatureName);
                        sigInfo.SetPKCS7(objPdfDictionary.Get(PdfName.Contents).GetBytes());
                        // get signing time
                        CmsSignedData cmsSignedData = new CmsSignedData(sigInfo.GetPKCS7());
                        TimeStampToken timeStamp = new TimeStampToken(cmsSignedData);
                        sigInfo.SetSigningTime(timeStamp.TimeStampInfo.GenTime);
                        m_listDocTimeStampsSigInfo.Add(sigInfo);
                    }
                }

                if (m_listDocTimeStampsSigInfo != null && m_listDocTimeStampsSigInfo.Count > 0)
                {
                    // The order comes from SignatureInfo's own comparison.
                    // GetLatestDocumentTimeStamp relies on this order when it takes element 0.
                    m_listDocTimeStampsSigInfo.Sort();
                }
            }
            return m_listDocTimeStampsSigInfo;
        }

        public byte[] GetLatestDocumentTimeStamp()
        {
            // Returns the /Contents bytes of the first entry in the sorted list, or null when the
            // document has no document time stamps. Which token comes first is decided by
            // SignatureInfo's comparison.
            byte[] latestTSPToken = null;
            List<SignatureInfo> tsInfoList = GetDocumentTimeStamps();
            if (tsInfoList != null && tsInfoList.Count > 0)
            {
                SignatureInfo latestTS = tsInfoList[0];
                latestTSPToken = latestTS.GetPKCS7();
            }
            return latestTSPToken;
        }

        //This method will get the embedded fonts of a PDF file.
        public Hashtable GetEmbeddedFonts()
        {
            // A fresh table is built on every call, so results are never stale, but each call
            // walks all fields and all pages again.
            m_htEmbeddedFonts = new Hashtable();
            try
            {
                // Fonts from field appearances are collected first. Page fonts are added only for
                // object numbers not already present, so on a clash the name found in the field
                // appearance is kept.
                GetFieldsFonts(ref m_htEmbeddedFonts);

                Hashtable docEmbedded = GetDocumentFonts(this.GetReader());
                foreach (DictionaryEntry e in docEmbedded)
                {
                    if (!m_htEmbeddedFonts.Contains(e.Key))
                    {
                        m_htEmbeddedFonts.Add(e.Key, e.Value);
                    }
                }
                return m_htEmbeddedFonts;
            }
            catch
            {
                // Any exception escaping the field pass, the page walk or the merge lands here.
                // The caller then gets null instead of a partial table.
                m_htEmbeddedFonts = null;
                return null;
            }
        }

        //This method will get fields embedded fonts.
        private void GetFieldsFonts(ref Hashtable embededFonts)
        {
            if (this.m_objAcroFields == null)
                return;
            AcroFields objAcroFields = this.m_objAcroFields;
            // go through all fields
            foreach (var entry in objAcroFields.Fields)
            {
                try
                {
                    AcroFields.Item field = entry.Value;
                    if (field == null)
                    {
                        continue;
                    }
                    // merged fields defined in more than one place
                    for (int k = 0; k < field.Size; ++k)
                    {
                        // A field can have several widgets. GetMerged(k) gives widget k merged
                        // with its field entries, so each widget's appearance is examined.
                        PdfDictionary dict = field.GetMerged(k);
                        if (dict == null)
                            continue;
                        PdfDictionary appearance = dict.GetAsDict(PdfName.Ap);

                        if (appearance == null)
                            continue;

                        // Only an indirect /N normal appearance is followed. An inline /N value
                        // makes this lookup return null, and the widget is skipped.
                        PdfIndirectReference objNormal = appearance.GetAsIndirectObject(PdfName.N);//normal appearance
                        if (objNormal == null)
                            continue;

                        PdfDictionary dic = (PdfDictionary)PdfReader.GetPdfObject(objNormal);
                        if (dic == null)
                            continue;
                        PdfDictionary resources = dic.GetAsDict(PdfName.Resources);

                        if (resources == null)
                            continue;
                        PdfDictionary fonts = resources.GetAsDict(PdfName.Font);
                        if (fonts == null)
                        {
                            // An appearance without its own /Font entry, such as a layered
                            // signature appearance, is searched through its XObjects by
                            // GetSigFieldFonts.
                            PdfDictionary xobject = resources.GetAsDict(PdfName.Xobject);
                            if (xobject != null)
                            {
                                this.GetSigFieldFonts(xobject, ref embededFonts);
                            }
                            continue;
                        }

                        foreach (var font in fonts)
                        {
                            // get next font
                            PrIndirectReference iref = (PrIndirectReference)font.Value;
                            // Each font entry is cast to an indirect reference. A direct entry
                            // throws here, and the catch below abandons the rest of that field.
                            if (iref == null)
                                continue;

                            PdfDictionary fdic = (PdfDictionary)PdfReader.GetPdfObject(iref);
                            if (fdic == null)
                            {
                                continue;
                            }
                            PdfDictionary fd = (PdfDictionary)PdfReader.GetPdfObjectRelease(fdic.Get(PdfName.Fontdescriptor));
                            if (fd == null)
                                continue;

                            // check if fontfile is non-null - if embedded
                            // sometimes fontdescriptor is missing "/FontFile" - the pdf might still display font as it is loaded on a different machine
                            // for this kind of problems we should report a problem to user
                            if (fd.Get(PdfName.Fontfile) == null && fd.Get(PdfName.Fontfile2) == null && fd.Get(PdfName.Fontfile3) == null)
                                continue;
                            // add font 
                            BaseFont newFont = BaseFont.CreateFont(iref);
                            // A font counts as embedded only when its descriptor has /FontFile,
                            // /FontFile2 or /FontFile3. The key is the font's object number. A
                            // subset tag before the plus sign is dropped, so ABCDEF+Arial is
                            // stored as Arial, and a name without a plus sign is stored as it is.
                            if (newFont != null && !embededFonts.Contains(((PdfIndirectReference)iref).Number))
                            {
                                string[] fonts_name = newFont.PostscriptFontName.Split('+');
                                if (fonts_name.Length > 1)
                                {
                                    embededFonts.Add(((PdfIndirectReference)iref).Number, fonts_name[1]);
                                }
                                else
                                {
                                    embededFonts.Add(((PdfIndirectReference)iref).Number, fonts_name[0]);
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        //Get Document Fonts
        private Hashtable GetDocumentFonts(PdfReader reader)
        {
            // Walks the resources of every page, from 1 to NumberOfPages, into one result table. A
            // font object used on several pages is added only once. The starting level of 1 feeds
            // the depth limit in RecourseFonts.
            IntHashtable hits = new IntHashtable();
            Hashtable fonts = new Hashtable();
            int total = reader.NumberOfPages;
            for (int k = 1; k <= total; ++k)
                RecourseFonts(reader.GetPageN(k), hits, fonts, 1);
            return fonts;
        }

        //Get embedded fonts in Field Signautre element.
        private void GetSigFieldFonts(PdfDictionary xObject, ref Hashtable embededFonts)
        {
            try
            {
                // Follows the layered signature appearance: the /FRM form, then the resources of
                // its /n2 layer, and if those have no /Font, the resources of the /Xf1 XObject.
                // Any missing link throws a null reference that the empty catch absorbs, and
                // nothing is added.
                PdfIndirectReference sigObjectRef = xObject.GetAsIndirectObject(PdfName.Frm);
                PdfDictionary dicn40 = (PdfDictionary)PdfReader.GetPdfObject(sigObjectRef);
                PdfDictionary dicn4Resources = dicn40.GetAsDict(PdfName.Resources);
                PdfDictionary xDict = dicn4Resources.GetAsDict(PdfName.Xobject);

                PdfIndirectReference n2ref = xDict.GetAsIndirectObject(PdfName.N2);
                PdfDictionary dic = (PdfDictionary)PdfReader.GetPdfObject(n2ref);
                PdfDictionary resources = dic.GetAsDict(PdfName.Resources);

                PdfDictionary fonts = resources.GetAsDict(PdfName.Font);
                if (fonts != null)
                {
                    this.ReadFontDictionary(fonts, ref embededFonts);
                    return;
                }
                PdfDictionary xobject = resources.GetAsDict(PdfName.Xobject);
                PdfIndirectReference n4ref = xobject.GetAsIndirectObject(new PdfName("Xf1"));
                PdfDictionary dicXf1 = (PdfDictionary)PdfReader.GetPdfObject(n4ref);
                resources = dicXf1.GetAsDict(PdfName.Resources);
                fonts = resources.GetAsDict(PdfName.Font);
                if (fonts != null)
                {
                    this.ReadFontDictionary(fonts, ref embededFonts);
                    return;
                }
            }
            catch
            {
            }
        }

        private void ReadFontDictionary(PdfDictionary fontDictionary, ref Hashtable embededFonts)
        {
            // Each key's ToString includes the leading slash, so the slash is removed and the name
            // rebuilt before lookup: /F1 becomes F1, which becomes the name F1 again.
            foreach (PdfName name in fontDictionary.Keys)
            {
                String strFontName = name.ToString();
                PdfObject fontObject = fontDictionary.Get(new PdfName(strFontName.Remove(0, 1)));

                // Only indirect entries whose /Type is /Font are read. Inline font dictionaries
                // are skipped.
                if (fontObject is PrIndirectReference)
                {
                    PdfDictionary fontDic = (PdfDictionary)PdfReader.GetPdfObject(fontObject);
                    PdfObject typeDic = fontDic.Get(PdfName.TYPE);
                    if (typeDic.Equals(PdfName.Font))
                    {
                        PdfDictionary fontDescDic = (PdfDictionary)PdfReader.GetPdfObjectRelease(fontDic.Get(PdfName.Fontdescriptor));
                        if (fontDescDic == null)
                        {
                            // A font without its own descriptor, such as a Type0 composite font,
                            // is judged by its descendant fonts. If a descendant's descriptor
                            // carries a font file, the parent Type0 object is created and stored
                            // under the parent's object number, at most once.
                            PdfArray descendantFonts = (PdfArray)PdfReader.GetPdfObjectRelease(fontDic.Get(PdfName.Descendantfonts));
                            if (descendantFonts != null)
                            {
                                for (int i = 0; i < descendantFonts.ArrayList.Count; i++)
                                {
                                    PdfObject descendant = descendantFonts[i];
                                    if (descendant is PrIndirectReference)
                                    {
                                        PdfDictionary descObj = (PdfDictionary)PdfReader.GetPdfObject(descendant);
                                        if (descObj != null)
                                        {
                                            PdfDictionary descFontDescDic = (PdfDictionary)PdfReader.GetPdfObjectRelease(descObj.Get(PdfName.Fontdescriptor));
                                            if (descFontDescDic != null)
                                            {
                                                // check if fontfile is non-null - if embedded
                                                // sometimes fontdescriptor is missing "/FontFile" - the pdf might still display font as it is loaded on a different machine
                                                // for this kind of problems we should report a problem to user
                                                if (descFontDescDic.Get(PdfName.Fontfile) != null || descFontDescDic.Get(PdfName.Fontfile2) != null || descFontDescDic.Get(PdfName.Fontfile3) != null)
                                                {
                                                    // add font 
                                                    BaseFont newFont = BaseFont.CreateFont((PrIndirectReference)fontObject);

                                                    if (newFont != null && !embededFonts.Contains(((PdfIndirectReference)fontObject).Number))
                                                    {
                                                        string[] font_name = (newFont.PostscriptFontName).Split('+');
                                                        if (font_name.Length > 1)
                                                        {
                                                            embededFonts.Add(((PdfIndirectReference)fontObject).Number, font_name[1]);
                                                        }
                                                        else
                                                        {
                                                            embededFonts.Add(((PdfIndirectReference)fontObject).Number, font_name[0]);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (fontDescDic.Get(PdfName.Fontfile) != null || fontDescDic.Get(PdfName.Fontfile2) != null || fontDescDic.Get(PdfName.Fontfile3) != null)
                        {
                            // add font 
                            BaseFont newFont = BaseFont.CreateFont((PrIndirectReference)fontObject);
                            // A simple font with its own descriptor is stored under the same
                            // object-number key and naming rule.
                            if (newFont != null && !embededFonts.Contains(((PdfIndirectReference)fontObject).Number))
                            {
                                string[] font_name = (newFont.PostscriptFontName).Split('+');
                                if (font_name.Length > 1)
                                {
                                    embededFonts.Add(((PdfIndirectReference)fontObject).Number, font_name[1]);
                                }
                                else
                                {
                                    embededFonts.Add(((PdfIndirectReference)fontObject).Number, font_name[0]);
                                }
                            }
                        }
                    }
                }
            }
        }

        
        //recurse resources
        private static void RecourseFonts(PdfDictionary page, IntHashtable hits, Hashtable fonts, int level)
        {
            ++level;
            // Depth guard. GetDocumentFonts passes 1, so a page call runs at level 2 and each
            // recursive call adds one. A call reaching level 51 returns at once, so at most 49
            // calls stack up for one page.
            if (level > 50)
            { //in case we have an endless loop
                return;
            }
            if (page == null)
                return;
            PdfDictionary resources = page.GetAsDict(PdfName.Resources);
            if (resources == null)
                return;
            PdfDictionary font = resources.GetAsDict(PdfName.Font);
            if (font != null)
            {
                foreach (PdfName key in font.Keys)
                {
                    PdfObject ft = font.Get(key);
                    if (ft != null && ft.IsIndirect())
                    {
                        // Only indirect font entries are considered, each identified by its object
                        // number.
                        int hit = ((PdfIndirectReference)(PrIndirectReference)ft).Number;
                        if (!hits.ContainsKey(hit))
                        {
                            AddFont((PrIndirectReference)ft, hits, fonts);
                        }
                    }
                }
            }
            PdfDictionary xobject = resources.GetAsDict(PdfName.Xobject);
            if (xobject != null)
            {
                // Each /XObject entry is passed to a recursive call at the current level. An entry
                // that GetAsDict does not return as a dictionary reaches the null check at the top
                // and returns.
                foreach (PdfName key in xobject.Keys)
                {
                    RecourseFonts(xobject.GetAsDict(key), hits, fonts, level);
                }
            }
        }

        //add fonts in fonts list
        private static void AddFont(PrIndirectReference fontRef, IntHashtable hits, Hashtable fonts)
        {
            PdfObject po = PdfReader.GetPdfObject(fontRef);
            if (po == null || !po.IsDictionary())
                return;
            PdfDictionary font = (PdfDictionary)po;
            PdfName subType = font.GetAsName(PdfName.Subtype);
            // Only /Type1 and /TrueType subtypes are collected. Type0, Type3 and other subtypes
            // return here, as does any entry that does not resolve to a dictionary.
            if (!PdfName.Type1.Equals(subType) && !PdfName.Truetype.Equals(subType))
                return;

            PdfDictionary fontDesc = font.GetAsDict(PdfName.Fontdescriptor);
            if (fontDesc == null)
                return;

            // check if fontfile is non-null - if embedded
            // sometimes fontdescriptor is missing "/FontFile" - the pdf might still display font as it is loaded on a different machine
            // for this kind of problems we should report a problem to user
            if (fontDesc.Get(PdfName.Fontfile) == null && fontDesc.Get(PdfName.Fontfile2) == null && fontDesc.Get(PdfName.Fontfile3) == null)
                return;

            // add font 
            BaseFont newFont = BaseFont.CreateFont(fontRef);

            if (newFont == null)
                return;
            // The naming rule is the same as on the field path, and an object number already in
            // the table keeps its first name.
            if (!fonts.Contains(((PdfIndirectReference)fontRef).Number))
            {
                string[] fonts_name = (newFont.PostscriptFontName).Split('+');
                if (fonts_name.Length > 1)
                {
                    fonts.Add(((PdfIndirectReference)fontRef).Number, fonts_name[1]);
                }
                else
                {
                    fonts.Add(((PdfIndirectReference)fontRef).Number, fonts_name[0]);
                }
            }


        }

        public Boolean IsCollection()
        {
            try
            {
                // Returns true when GetAttachments yields at least one attachment, and false for
                // any exception it throws. Calling this also runs GetAttachments, which produces
                // the document returned by GetUpdatedDocument.
                List<FileAttachment> attachments = this.GetAttachments();
                if (attachments != null && attachments.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public List<FileAttachment> GetAttachments()
        {
            if (this.m_listAttachments == null)
            {
                try
                {
                    // A second reader over the kept input bytes is used, because KillIndirect
                    // below alters the reader that owns the reference. This leaves m_objPdfReader
                    // as it was.
                    PdfReader reader = new PdfReader(m_byteArrInputDoc);
                    PdfDictionary catalog = reader.Catalog;
                    PdfDictionary documentnames = catalog.GetAsDict(PdfName.Names);

                    if (documentnames != null)
                    {
                        PdfDictionary embeddedfiles = documentnames.GetAsDict(PdfName.Embeddedfiles);

                        if (embeddedfiles != null)
                        {
                            m_listAttachments = new List<FileAttachment>();
                            // The /EmbeddedFiles name tree is flattened into a map from name to
                            // value. Only values that are indirect references to file
                            // specifications are processed, and inline ones are skipped.
                            var fnames = PdfNameTree.ReadTree(embeddedfiles);
                            foreach (string name in fnames.Keys)
                            {
                                //read the embedded file
                                FileAttachment attachment = null;
                                if (fnames[name] is PrIndirectReference)
                                {
                                    attachment = new FileAttachment(FileAttachment.ATTACHMENT_TYPE_DOCUMENT);
                                    PrIndirectReference refi = (PrIndirectReference)fnames[name];

                                    PdfDictionary filedict = (PdfDictionary)PdfReader.GetPdfObject(refi);
                                    PdfDictionary efdict = (PdfDictionary)PdfReader.GetPdfObject(filedict.Get(PdfName.EF));
                                    // The attachment name comes from the specification's /F
                                    // string. Its content comes from the /F stream of its /EF
                                    // dictionary, decoded by GetStreamBytes.
                                    PdfString filename = (PdfString)PdfReader.GetPdfObject(filedict.Get(PdfName.F));
                                    attachment.SetName(filename.ToUnicodeString());
                                    PrStream stream = (PrStream)PdfReader.GetPdfObject(efdict.Get(PdfName.F));
                                    if (stream != null)
                                    {
                                        Byte[] data = PdfReader.GetStreamBytes(stream);
                                        PdfReader attachmentReader = null;
                                        try
                                        {
                                            // The data is added only after PdfReader accepts it,
                                            // so an entry is kept only when its bytes parse as a
                                            // PDF. The temporary reader is closed in finally
                                            // either way.
                                            attachmentReader = new PdfReader(data);
                                            attachment.SetData(data);
                                            // After the entry is collected, KillIndirect nulls the
                                            // file specification object in the second reader. The
                                            // document written below therefore no longer holds
                                            // that embedded file.
                                            this.m_listAttachments.Add(attachment);
                                            //marks files as embedded
                                            PdfReader.KillIndirect(refi);
                                        }
                                        catch (System.IO.IOException e)
                                        {
                                            throw e;
                                        }
                                        finally
                                        {
                                            if (attachmentReader != null)
                                            {
                                                attachmentReader.Close();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //now create document with modified embedded files

                    MemoryStream os = new MemoryStream();
                    // The stamper writes the second reader, with its nulled specifications, into
                    // memory. This happens even when no embedded files were found, and the output
                    // is then a rewrite of the input alone.
                    PdfStamper stamper = new PdfStamper(reader, os);
                    stamper.Close();
                    m_byteArrUpdatedDoc = os.ToArray();
                }
                catch (Exception e)
                {
                    // On any failure the list is reset to null, so a later call tries again. The
                    // stack trace goes to the console and the exception is rethrown to the caller.
                    m_listAttachments = null;
                    Console.WriteLine(e.StackTrace);
                    throw e;
                }
            }
            return m_listAttachments;
        }


        public byte[] GetUpdatedDocument()
        {
            // Returns null until GetAttachments, called directly or through IsCollection, has
            // finished its rewrite.
            return m_byteArrUpdatedDoc;
        }

        public String GetPdfXConformance()
        {
            StringBuilder conformance = new StringBuilder();
            try
            {
                PdfDictionary catalog = m_objPdfReader.Catalog;
                PdfObject obj = PdfReader.GetPdfObject(catalog.Get(PdfName.Metadata));
                byte[] data = null;

                // The raw, undecoded stream bytes are what the XML parser loads. If the metadata
                // stream is filtered, loading throws and the catch below returns an empty result.
                if (obj != null && obj.IsStream())
                {
                    data = PdfReader.GetStreamBytesRaw((PrStream)obj);
                    System.Xml.XmlDocument reader = new System.Xml.XmlDocument();
                    reader.Load(new MemoryStream(data));
                    // Appends the PDF/A identification part and conformance values back to back.
                    // For example, part 1 with conformance B yields 1B, and a missing value
                    // contributes an empty string.
                    conformance.Append(GetXmpValue(reader, "http://www.aiim.org/pdfa/ns/id/", "part"));
                    conformance.Append(GetXmpValue(reader, "http://www.aiim.org/pdfa/ns/id/", "conformance"));
                }
            }
            catch (Exception)
            {
            }
            // On any failure the method returns whatever was appended before it, which may be an
            // empty string.
            return conformance.ToString();
        }

        // The port's XmpReader has no GetValue: the value is the text of the element or attribute
        // with that namespace and name, "" when there is none.
        private static String GetXmpValue(System.Xml.XmlDocument a_objXmp, String a_strNamespace, String a_strName)
        {
            // The XPath union matches either an element or an attribute with the given namespace
            // URI and local name, since XMP can write a property in either form. SelectSingleNode
            // returns the first match in document order.
            System.Xml.XmlNode node = a_objXmp.SelectSingleNode(String.Format("//*[namespace-uri()='{0}' and local-name()='{1}'] | //@*[namespace-uri()='{0}' and local-name()='{1}']", a_strNamespace, a_strName));
            return node == null ? "" : node.InnerText;
        }


        public Boolean isPdfDocumentXfaForm()
        {
                // XfaPresent comes from the AcroFields cached at construction. It tells whether
                // the form carries an XFA part.
                return (this.m_objAcroFields.Xfa.XfaPresent);
        }
        #endregion

    }
}
