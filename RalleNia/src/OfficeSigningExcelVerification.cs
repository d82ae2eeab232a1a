/*
 * Verifies the XML digital signatures of an Excel workbook supplied as bytes, in stages that must
 * run in order. ProcessDocument copies the bytes to a temporary file and opens it as an OPC
 * package. It pairs each signature line found in the VML drawings with the signature part whose
 * XML mentions that line's id, and records each signature's signed manifest digests. It then
 * computes its own digest of every part under /xl/, /_xmlsignatures and the package relationships,
 * normalizing relationship parts first. Verify checks the chosen signature's counter-signatures,
 * signature value and main manifest against those computed digests. CloseSession releases the
 * package and the temporary file and clears the shared lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml;
using System.IO;

using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

using System.IO.Packaging;

namespace RalleNia
{
    /// <summary>
    /// Verifies the signatures of an Excel document
    /// </summary>
    public class OfficeSigningExcelVerification
    {
        /// <summary>
        /// All internal Error Codes and their description lists
        /// </summary>
        public enum AscOSDKVerifyError
        {
            /// <summary>
            /// All codes are zero or negative, and PACKAGE_OPEN_EXCEPTION alone is zero, so the
            /// sign of a code does not separate success from failure: success from Verify is
            /// SUCCESSFULL_VERIFICATION (-14), while a package that cannot be opened gives 0.
            /// </summary>
            PACKAGE_OPEN_EXCEPTION = 0,
            INVALID_DOCUMENT_STRUCTURE = -1,
            SIGLINE_NOT_FOUND = -2,
            INVALID_SIGLINE_CONTENT = -3,
            INVALID_SETUP_ID = -4,
            IN_PROGRESS = -5,
            INVALID_HASH_ALGO = -6,
            INVALID_EMAIL = -7,
            INVALID_SESSION_STATE = -8,
            INVALID_CALL = -9,
            INVALID_IMAGE = -10,
            SEQUENCE_ERROR = -11,
            HASH_IN_PROGRESS = -12,
            INTEGRATION_IN_PROGRESS = -13,
            SUCCESSFULL_VERIFICATION = -14,
            NO_ERROR = -15,
            NO_SIGNATURE_FOUND = -16,
            NO_SIGNATURE_LINE_FOUND = -17,
            DOCUMENT_CORRUPTED = -18
        }

#region "Global Variables"

        /// <summary>
        ///  OOXMLs (Office Open Xml - used by Excel, Word and Powerpoint 2007/2010) are actually ZIP archives,Open Package reference has been used
        ///  to open the main Office Document Package
        /// </summary>
	byte[] OrigDocBytes;
        /// <summary>
        /// Opened from the temporary file by ProcessDocument; ProcessDocumentContent and
        /// GetXmlPartStreaminString enumerate its parts again later, so it stays open until
        /// CloseSession closes it.
        /// </summary>
        private Package _mainOfficePackage;
        /// <summary>
        /// Set before the package is opened, so both the open-failure path in ProcessDocument and
        /// CloseSession can delete the file.
        /// </summary>
        private string _tempFileName = null;

        /// <summary>
        /// preferredHashAlgo: digest method URI of the signature
        /// preferredHashAlgoObject: HashAlgorithm instance passed on to the xml Dsig transform
        /// </summary>
        private string preferredHashAlgo;
        /// <summary>
        /// Fixed by the first signature whose package object is parsed and left null until then;
        /// ProcessDocumentContent digests every part with it, so ProcessDocument stops with
        /// NO_SIGNATURE_FOUND if it is still null after pairing.
        /// </summary>
        private HashAlgorithm preferredHashAlgoObject = null;

        //logger for diagnostics
        private Logger _logger = null;

        //Signature XML parts of the package
        private List<SignatureCompositionDetails> SignatureStructure = new List<SignatureCompositionDetails>();
        /// <summary>
        /// Signature parts, recognized by content type, each holding an open stream and the XML
        /// text read once when the part was collected.
        /// </summary>
        private List<DocPartInfo> lstSignatureXML = new List<DocPartInfo>();
        /// <summary>
        /// Filled across all VML drawings by FindSignatureLine; ProcessDocumentContent later sets
        /// each line's image target from workbook.xml.rels.
        /// </summary>
        private List<SignatureLineContent> _lstSigLines = new List<SignatureLineContent>();
        /// <summary>
        /// Written alongside the ref error output whenever ProcessDocument returns early.
        /// </summary>
        private AscOSDKVerifyError InternalError = OfficeSigningExcelVerification.AscOSDKVerifyError.INVALID_SETUP_ID;
        /// <summary>
        /// Digests this class computes from the package's current parts, one entry per hashed part;
        /// VerifySignature compares signed digests against these entries.
        /// </summary>
        private List<DocPartsVerificationDetails> lstPartsHashINfo = new List<DocPartsVerificationDetails>();

        #endregion

        #region private Methods

        /// <summary>
        /// Get the wPict element from the provided node
        /// </summary>
        /// <param name="_parentNode">Parent node in which to search for the wPict node</param>
        /// <param name="found">true if element found, false if not found</param>
        /// <returns>The wPict xmlNode</returns>
        private XmlNode GetImageShapeElement(XmlNode _parentNode, out bool found)
        {
            // A node without children yields null with found set to false, even when that node is
            // itself a v:shape.
            if (_parentNode.HasChildNodes)
            {
                // The node itself matches by name alone; the type attribute is checked only for
                // its direct children.
                if (_parentNode.Name == "v:shape")
                {
                    found = true;
                    return _parentNode;
                }

                // Searches one level down only and returns the first direct v:shape child whose
                // type attribute contains _x0000_t75.
                for (int i = 0; i < _parentNode.ChildNodes.Count; i++)
                {
                    if (_parentNode.ChildNodes[i].Name == "v:shape")
                    {
                        if (_parentNode.ChildNodes[i].Attributes["type"] != null && _parentNode.ChildNodes[i].Attributes["type"].Value.Contains("_x0000_t75"))
                        {
                            found = true;
                            return _parentNode.ChildNodes[i];
                        }
                        else
                        {
                            // A v:shape child of another type does not end the search; the
                            // children after it are still examined.
                            found = false;
                        }
                    }
                }
            }

            // Reached when there are no children or when no direct child qualified.
            found = false;
            return null;
        }

        /// <summary>
        /// Finds the SignatureLine objects in the VML drawing
        /// </summary>
        /// <param name="_name">The name of the VML drawing part under observation</param>
        /// <param name="doc">The loaded VML drawing document</param>
        /// <param name="_error">Error object that will contain details in case of an error</param>
        /// <returns>true if SignatureLine exists</returns>
        private bool FindSignatureLine(string _name, XmlDocument doc, ref AscOSDKVerifyError _error)
        {
            _logger.LogMessage("===== FindSignatureLine() called =====");

            XmlNode _found_sig_line = null;
            
            bool _found = false;

            // The document's first child node is taken as the root, and each of its children is
            // passed to GetImageShapeElement in turn.
            XmlNode _root = doc.ChildNodes[0];

            // An empty root is reported as INVALID_DOCUMENT_STRUCTURE rather than as a missing
            // signature line.
            if(_root.ChildNodes.Count > 0)
            {
                for(int i=0; i< _root.ChildNodes.Count; i++)
                {
                    _found_sig_line = GetImageShapeElement(_root.ChildNodes[i], out _found);

                    if(_found)
                    {
                        XmlAttributeCollection _col = _found_sig_line.Attributes;

                        string _alt = _col["alt"] != null ? _col["alt"].Value : "";

                        /* Create Content object */
                        if (_found_sig_line.HasChildNodes && _found_sig_line["o:signatureline"] != null && _found_sig_line["o:signatureline"].Attributes["id"] != null)
                        {
                            // Only shapes that carry an o:signatureline child with an id become
                            // entries; other matched shapes are skipped without any error.
                            XmlNode _image_data = _found_sig_line["v:imagedata"];

                            XmlNode _sigLineElement = _found_sig_line["o:signatureline"];

                            SignatureLineContent _content = new SignatureLineContent();

                            // OfficeID is the signature line's id; ProcessDocument later pairs the
                            // line with each signature part whose XML text contains this string.
                            _content.OfficeID = _sigLineElement.Attributes["id"].Value;

                            // Each optional attribute of the signature line falls back to an empty
                            // string when it is absent, so these content fields are never left
                            // null.
                            if (_sigLineElement.Attributes["o:suggestedsigneremail"] != null)
                            {
                                _content.SignerEmail = _sigLineElement.Attributes["o:suggestedsigneremail"].Value;
                            }
                            else
                            {
                                _content.SignerEmail = "";
                            }

                            if (_sigLineElement.Attributes["o:suggestedsigner"] != null)
                            {
                                _content.SignerName = _sigLineElement.Attributes["o:suggestedsigner"].Value;
                            }
                            else
                            {
                                _content.SignerName = "";
                            }

                            _content.ProviderId = _sigLineElement.Attributes["provid"] != null ? _sigLineElement.Attributes["provid"].Value : "";


                            if (_sigLineElement.Attributes["o:suggestedsigner2"] != null)
                            {
                                _content.SuggestedSignerRole = _sigLineElement.Attributes["o:suggestedsigner2"].Value;
                            }
                            else
                            {
                                _content.SuggestedSignerRole = "";
                            }

                            // The drawing's file name plus .rels, e.g. vmlDrawing1.vml gives
                            // vmlDrawing1.vml.rels; ProcessDocumentContent compares it with the
                            // relationship Ids of workbook.xml.rels to fill SigImageUri.
                            _content.SigLineImageID = _name + ".rels";

                            _content.SignatureLineNode = _found_sig_line;


                            /* Add it to SigLines */
                            _lstSigLines.Add(_content);

                            _logger.LogMessage("SignatureLine found : " + _content.OfficeID + " Name:" + _content.SignerName);
                        }
                    }
                }

                /* found */
                if (_lstSigLines.Count > 0)
                    return true;

                // The count above is taken over the list shared by all drawings, so a drawing with
                // no signature line still returns true once an earlier drawing has added one;
                // SIGLINE_NOT_FOUND only arises while the list is empty, and ProcessDocument
                // passes over it.
                _error = AscOSDKVerifyError.SIGLINE_NOT_FOUND;
                _logger.LogError("Signature Line not found");
                return false;
            }

            // Reached only when the root has no children at all.
            _error = AscOSDKVerifyError.INVALID_DOCUMENT_STRUCTURE;
            _logger.LogError("Invalid Document Format");
            return false;
        }

        /// <summary>
        /// Converts a given stream to a string 
        /// </summary>
        /// <param name="stream">Input Stream</param>
        /// <returns>Return the string extracted of type stream passed as an input argument</returns>
        private string GetStringFromStream(Stream stream)
        {
            // Rewinds before reading; disposing the reader also disposes the stream it wraps, so
            // ProcessDocument passes a stream obtained just for this read.
            stream.Position = 0;

            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Returns the HashALgorithm object according to Signature XML string
        /// </summary>
        /// <param name="algoStr">Digest method URI</param>
        /// <returns>Hash Algorithm instance, SHA1 if the URI is unknown</returns>
        private HashAlgorithm GetHashAlgo(string algoStr)
        {
            // The URI is matched exactly and case-sensitively; any other string, including an
            // unlisted algorithm URI, falls through to SHA-1.
            if (algoStr.Equals("http://www.w3.org/2000/09/xmldsig#sha1"))
            {
                return new SHA1CryptoServiceProvider();
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmlenc#sha256"))
            {
                return new SHA256CryptoServiceProvider();
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmldsig-more#sha384"))
            {
                return new SHA384CryptoServiceProvider();
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmlenc#sha512"))
            {
                return new SHA512CryptoServiceProvider();
            }

            // The SHA-1 fallback means an unrecognized digest method is still hashed, but with
            // SHA-1.
            return new SHA1CryptoServiceProvider();
        }

#endregion

#region Custom Members
        /// <summary>
        /// Writes the Office document to a temporary file and opens it as a package. Collects the signature parts
        /// and the signature lines of the VML drawings, extracts the signature details of each signature line
        /// and computes the hashes of the document parts.
        /// </summary>
        /// <param name="DocBytes">Bytes of the Office document</param>
        /// <param name="_error">Error code in case of failure</param>
        /// <returns>A boolean to show that the Document has been processed.</returns>
        public bool ProcessDocument(byte[] DocBytes, ref AscOSDKVerifyError _error)
        {
            // Keeps the caller's array; the package is read from the temporary file written below,
            // not from this field.
            OrigDocBytes = DocBytes;

            _logger.LogMessage("===== ProcessDocument() called =====");

            string _temp_file_name1 = null;

	    //Initiating the temporary file
            _temp_file_name1 = System.IO.Path.GetTempPath() + Guid.NewGuid();
            // Package.Open below is given a path, so the bytes go to a GUID-named file in the temp
            // directory, and the stream is closed before the package opens that file.
            FileStream tempStream = new FileStream(_temp_file_name1, FileMode.Create, FileAccess.ReadWrite);
            tempStream.Write(DocBytes, 0, DocBytes.Length); // write the bytes into the temporary stream
            tempStream.Close(); // close the temporary stream with the document bytes


            // Stored only after the file is fully written, so every later delete targets a
            // complete file.
            _tempFileName = _temp_file_name1;

            _logger.LogMessage("Temp File created at " + _tempFileName);

            

            //Open the main Office document package
            try
            {
                _logger.LogMessage("Opening Package");
                // Package.Open with only a path opens the file for reading and writing; bytes that
                // are not a valid package throw here and end in the catch.
                _mainOfficePackage = Package.Open(_tempFileName);
            }
            catch (Exception ex)
            {
                // The package field stays null on this path, so CloseSession, which closes the
                // package first, must not follow this failure.
                if (_tempFileName != null)
                    System.IO.File.Delete(_tempFileName);

                _logger.LogException(ex);
                // Each early failure return writes the same code both to the caller's ref
                // parameter and to InternalError.
                InternalError = _error = AscOSDKVerifyError.PACKAGE_OPEN_EXCEPTION;
                return false;
            }

            /* Get all the parts of the package:- 
             * store the signature parts and
             * find the signature lines in the VML drawings
             * */
            foreach (PackagePart _part in _mainOfficePackage.GetParts())
            {
                /* if signature part received then extract it */
                if (_part.ContentType.Contains("application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml"))
                {
                    // Signature parts are recognized by content type, wherever they sit in the
                    // package.
                    DocPartInfo _info_part = new DocPartInfo();
                    _info_part.partUri = _part.Uri;
                    // partStream stays open so the signature part can be hashed later, while
                    // originalXml is read from a second stream that GetStringFromStream disposes.
                    _info_part.partStream = _part.GetStream();
                    _info_part.originalXml = GetStringFromStream(_part.GetStream());
                    _info_part.isImage = false;

                    lstSignatureXML.Add(_info_part);
                    // The continue keeps a signature part from also being tested as a drawing.
                    continue;
                }

		//Process the vmlDrawing part at the vmlDrawing stream
                if (_part.Uri.OriginalString.Contains("/xl/drawings/vmlDrawing"))
                {
                    /* Create XML doc inside */
                    XmlDocument _vmlDoc = new XmlDocument();
                    // With no resolver, DTDs and external entities referenced by the drawing are
                    // not fetched while it loads.
                    _vmlDoc.XmlResolver = null;
                    _vmlDoc.PreserveWhitespace = false;

                    _vmlDoc.Load(_part.GetStream());

                    // _err starts at a code FindSignatureLine never sets, so only that method's
                    // own failures are distinguished below.
                    AscOSDKVerifyError _err = AscOSDKVerifyError.INVALID_SETUP_ID;

                    /* Initialize with part id */
                    string[] _Part_ID_Split = _part.Uri.OriginalString.Split('/');

                    /* Find the Signature Line node */
                    if (!FindSignatureLine(_Part_ID_Split[_Part_ID_Split.Length - 1], _vmlDoc, ref _err) && _err != AscOSDKVerifyError.SIGLINE_NOT_FOUND)
                    {
                        // Only INVALID_DOCUMENT_STRUCTURE aborts here; a drawing without a
                        // signature line is passed over and the loop moves on to the next part.
                        _logger.LogError("No SignatureLine Found");

                        _mainOfficePackage.Close();
                        InternalError = _error = _err;
                        return false;
                    }
                }
            }

            // Signature parts and signature lines must both be present; the package stays open on
            // these returns, so CloseSession still has to be called.
            if (lstSignatureXML.Count <= 0)
            {
                _logger.LogError("No Signature(s) Found");
                InternalError = _error = AscOSDKVerifyError.NO_SIGNATURE_FOUND;
                return false;
            }

            if (_lstSigLines.Count <= 0)
            {
                _logger.LogError("No SignatureLine Found");
                InternalError = _error = AscOSDKVerifyError.NO_SIGNATURE_LINE_FOUND;
                return false;
            }

            _logger.LogMessage("Pasring SignatureLine(s) and Signature(s)");

            // Pairs each signature line with every signature part whose XML text contains the
            // line's OfficeID; the inner loop does not stop at the first match, so one line can
            // add several entries to SignatureStructure.
            for (int i = 0; i < _lstSigLines.Count; i++)
            {
                var _sigLine = _lstSigLines[i];

                bool _found_pckgobj = false;

                XmlNode _pckObj_node = null;

                /* find corresponding signature */
                for (int j = 0; j < lstSignatureXML.Count; j++)
                {
                    DocPartInfo _part_info = lstSignatureXML[j];

                    // A plain substring test on the raw XML text, not a lookup of a specific
                    // element or attribute.
                    if (_part_info.originalXml.Contains(_sigLine.OfficeID))
                    {
                        /* Now Extract element and find object where Id = idPackageObject */
                        _logger.LogMessage("Parsing " + _sigLine.OfficeID);

                        SignatureCompositionDetails _details = new SignatureCompositionDetails();
                        // SetupID is the signature line's OfficeID, the same string Verify later
                        // searches for in the signature XML.
                        _details.SetupID = _sigLine.OfficeID;

                        // The shared DocPartInfo is kept so the signature part's own stream can be
                        // hashed below.
                        _details.SignatureDocPartInfo = _part_info; 
                        _details.SignatureUri = _part_info.partUri;
                        _details.SignatureXml = _part_info.originalXml;

                        /* Get ready for figuring Package Object */
                        if (!ParsePackageObject(_details.SignatureXml, ref _details.lstPackageObject))
                        {
                            // A signature without a parsable idPackageObject is skipped entirely
                            // and never added to SignatureStructure, so Verify cannot find it
                            // later.
                            _logger.LogError("Package Object could not be parsed for " + _sigLine.OfficeID);
                            continue;
                        }

                        _details.SignaturLine = _sigLine;

                        XmlDocument _docx = new XmlDocument();
                        _docx.XmlResolver = null;

                        try
                        {
                            _logger.LogMessage("finding Package Object");

                            _docx.LoadXml(_part_info.originalXml);

                            // Index 1 is taken as the Signature root, the node after a leading XML
                            // declaration; any other layout throws in the loop below, and the
                            // catch logs it.
                            XmlNode _root_node = _docx.ChildNodes[1];

                            // Finds the first Object element that has any attribute whose value is
                            // idPackageObject, the same search ParsePackageObject performs.
                            for (int r = 0; r < _root_node.ChildNodes.Count; r++)
                            {
                                if (_root_node.ChildNodes[r].Name.Equals("Object"))
                                {
                                    XmlNode _obj_node = _root_node.ChildNodes[r];

                                    for (int b = 0; b < _obj_node.Attributes.Count; b++)
                                    {
                                        XmlAttribute _attrib = _obj_node.Attributes[b];

                                        if (_attrib.InnerText.Equals("idPackageObject"))
                                        {
                                            _found_pckgobj = true;
                                            _pckObj_node = _obj_node;
                                            break;
                                        }
                                    }
                                }

                                // Stops scanning siblings once the package object has been found.
                                if (_found_pckgobj)
                                    break;
                            }

                            if (_found_pckgobj)
                            {
                                _logger.LogMessage("Extracting Signature details ");

                                // The package object's first child is taken as the Manifest and
                                // its second as the node holding the signing time; the first
                                // Reference in the Manifest supplies the digest method.
                                XmlNode _Manifest_node = _pckObj_node.ChildNodes[0];
                                XmlNode _SignatureTime = _pckObj_node.ChildNodes[1];

                                XmlNode _Reference_Node = _Manifest_node.ChildNodes[0];
                                XmlNode _DigetsMethod_node = null;

                                // If several DigestMethod children exist, the last one wins; a
                                // Reference without one makes the attribute access below throw,
                                // and the catch logs it.
                                for (int k = 0; k < _Reference_Node.ChildNodes.Count; k++)
                                {
                                    if (_Reference_Node.ChildNodes[k].Name.Equals("DigestMethod"))
                                    {
                                        _DigetsMethod_node = _Reference_Node.ChildNodes[k];
                                    }
                                }

                                /* Digest Method Extracted */
                                string _algo_str = _DigetsMethod_node.Attributes[0].InnerText;

                                // The first attribute of DigestMethod is taken as its Algorithm
                                // URI.
                                HashAlgorithm _algo = GetHashAlgo(_algo_str);

                                // Only the first signature processed fixes the preferred
                                // algorithm; every part digest computed later uses it, even for a
                                // signature that names another algorithm.
                                if (preferredHashAlgoObject == null)
                                {
                                    preferredHashAlgo = _algo_str;
                                    preferredHashAlgoObject = _algo;
                                }

                                /* Reference Node - File Hashes */
                                for (int k = 0; k < _Manifest_node.ChildNodes.Count; k++)
                                {
                                    // Every Reference in the Manifest is examined, and its first
                                    // attribute is taken as the reference URI.
                                    XmlNode _ref_info_node = _Manifest_node.ChildNodes[k];

                                    XmlAttribute _xAttrib = _ref_info_node.Attributes[0];

                                    // A Reference whose URI carries the signature content type
                                    // points at another signature part; it is recorded as a
                                    // counter-signature with that query removed, e.g.
                                    // /_xmlsignatures/sig2.xml?ContentType=… becomes
                                    // /_xmlsignatures/sig2.xml.
                                    if (_xAttrib.InnerText.Contains("application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml"))
                                    {
                                        string _p_uri = _ref_info_node.Attributes[0].Value;

                                        _p_uri = _p_uri.Replace("?ContentType=application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml", "");

                                        _details.CounterSignatures.Add(_p_uri);

                                        // SignaturePartHash is the digest of this signature part's
                                        // own bytes, read after rewinding because the stream may
                                        // already have been consumed; each counter-signature
                                        // reference recomputes the same value.
                                        _part_info.partStream.Position = 0;
                                        byte[] _fileByteArray = OfficeSigningSession.ReadStream(_part_info.partStream);

                                        /* Populate data info */
                                        _details.SignaturePartHash = Convert.ToBase64String(_algo.ComputeHash(_fileByteArray));
                                        // PreferredHashAlgo on the details is this signature's own
                                        // digest method URI, which may differ from the class-wide
                                        // preferred one.
                                        _details.PreferredHashAlgo = _algo_str;
                                    }
                                }

                                XmlNodeList _signTime_col = _SignatureTime.ChildNodes;

                                // The signing time is the text of the first child of the second
                                // package-object child.
                                XmlNode _sigTimeNode = _signTime_col[0];

                                string _sigTime = _sigTimeNode.InnerText;

                                _details.SignatureCreationFormat = "YYYY-MM-DDThh:mm:ssTZD";

                                // Any literal occurrence of the format pattern in that text is
                                // removed; text without the pattern is stored unchanged.
                                _details.SignatureCreationTime = _sigTime.Replace( _details.SignatureCreationFormat, "" );

                                /* If no counter signature found, just get the Digest in Base64 of Signature XML */
                                if (_details.CounterSignatures.Count == 0)
                                {
                                    // Without counter-signatures the same own-part digest is taken
                                    // here, so SignaturePartHash is set whenever the package
                                    // object was found.
                                    _part_info.partStream.Position = 0;
                                    byte[] _fileByteArray = OfficeSigningSession.ReadStream(_part_info.partStream);

                                    /* Populate data info */
                                    _details.SignaturePartHash = Convert.ToBase64String(_algo.ComputeHash(_fileByteArray));
                                    _details.PreferredHashAlgo = _algo_str;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are only logged; the partly filled details are still added
                            // below, so SignatureStructure can hold entries with missing times or
                            // hashes.
                            _logger.LogException(ex);
                        }

                        /* Add it to List */
                        SignatureStructure.Add(_details);
                    }
                }
            }

            if (preferredHashAlgoObject == null)
            {
                _logger.LogError("No Signature Found for the SignatureLine(s)");
                // Null here means no signature line was paired with a signature whose package
                // object could be read, so no digest algorithm is available.
                InternalError = _error = AscOSDKVerifyError.NO_SIGNATURE_FOUND;
                return false;
            }

            _logger.LogMessage("Processing Document Content");

            /* Now Extract Document contents, leaving signature part */
            bool ok = ProcessDocumentContent();

            // The result is that of ProcessDocumentContent, true only when at least one part
            // digest was computed.
            _logger.LogMessage("Document Parsing Completed");
            return ok;
        }

        /// <summary>
        /// Parsses the Package object of a signature XML content
        /// </summary>
        /// <param name="_sigXml">Signature XML as a string</param>
        /// <param name="packagepartDetails">List receiving the referenced parts and their hashes</param>
        /// <returns>A boolean showing parsing of XML document is successfull</returns>
        private bool ParsePackageObject(string _sigXml, ref List<DocPartsVerificationDetails> packagepartDetails)
        {
            _logger.LogMessage("===== ParsePackageObject() called =====");

            XmlDocument _doc = new XmlDocument();
            // With no resolver, DTDs and external entities in the signature XML are not fetched
            // during the load.
            _doc.XmlResolver = null;

            XmlNode _pkgObj = null;
            
            bool _found = false;

            try
            {
                _doc.LoadXml(_sigXml);

                // Uses the same root assumption as ProcessDocument: the node after the XML
                // declaration is the Signature element.
                XmlNode _root_node = _doc.ChildNodes[1];

                for (int r = 0; r < _root_node.ChildNodes.Count; r++)
                {
                    if (_root_node.ChildNodes[r].Name.Equals("Object"))
                    {
                        XmlNode _obj_node = _root_node.ChildNodes[r];

                        for (int b = 0; b < _obj_node.Attributes.Count; b++)
                        {
                            XmlAttribute _attrib = _obj_node.Attributes[b];

                            if (_attrib.InnerText.Equals("idPackageObject"))
                            {
                                _found = true;

                                _pkgObj = _obj_node;

                                break;
                            }
                        }
                    }

                    if (_found) break;
                }

                if (!_found)
                {
                    // A signature without the package object sets the caller's list to null
                    // through the ref parameter, so callers must not use the list after a false
                    // result.
                    _logger.LogError("Package Object not Found in Signature XML");

                    packagepartDetails = null;
                    
                    return false;
                }

                //If package is found then proceed to extract the manifest node from the XML
                XmlNode _manifest_node = _pkgObj.ChildNodes[0];

                // Every child of the Manifest becomes one entry: its first attribute is read as a
                // relative URI, and its InnerText, the joined text of the Reference's children, as
                // the signed digest; this is the DigestValue Base64 when the other children carry
                // no text.
                for (int r = 0; r < _manifest_node.ChildNodes.Count; r++)
                {
                    XmlNode _node = _manifest_node.ChildNodes[r];

                    DocPartsVerificationDetails _details = new DocPartsVerificationDetails();

                    // UriKind.Relative throws for an absolute URI, which lands in the catch and
                    // makes the method return false.
                    _details.partUri = new Uri(_node.Attributes[0].Value, UriKind.Relative);
                    _details.PartHash = _node.InnerText;

                    packagepartDetails.Add(_details);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                // The list is nulled on any exception, even if some entries had already been
                // added.
                packagepartDetails = null;

                return false;
            }

            _logger.LogMessage("Pasring Complete");

            return true;
        }


        /// <summary>
        /// Process the Document Content of a package
        /// </summary>
        /// <returns>Returns a boolean showing if the function has processed the document properly</returns>
        private bool ProcessDocumentContent()
        {
            // Requires preferredHashAlgoObject to be set, since every branch below digests with
            // it; ProcessDocument checks this before calling.
            _logger.LogMessage("===== ProcessDocumentContent() called =====");

            /* Parts under /xl/, /_xmlsignatures and the package relationships are hashed.
             * 
             * Relationship parts are normalized before hashing: excluded relationships are
             * removed, the remaining ones are sorted and rewritten, then the document is
             * canonicalized and digested.
             * 
             * All other parts are hashed as raw bytes.
             * */

            foreach (PackagePart _part in _mainOfficePackage.GetParts())
            {
                // The parts are selected by substring tests on the URI string, so any part whose
                // path merely contains one of these fragments is included.
                if (_part.Uri.OriginalString.Contains("/xl/") || _part.Uri.OriginalString.Contains("/_xmlsignatures") || _part.Uri.OriginalString.Contains("_rels/.rels"))
                {
                    // Relationship parts, recognized by content type, are normalized before
                    // hashing; every other selected part is hashed byte for byte.
                    if (_part.ContentType.Contains("application/vnd.openxmlformats-package.relationships+xml"))
                    {
                        //Now instantiate our DocPartVerificationDetails
                        DocPartsVerificationDetails _details = new DocPartsVerificationDetails();
                        _details.partUri = _part.Uri;

                        _details.HashAlgo = preferredHashAlgo;

                        /* Find in document and extract all elements */
                        List<string> _keptRelIds = new List<string>();

                        bool _is_workbookxml_rels = false;
                        bool _is_pkg_rels = false;

                        // workbook.xml.rels and the package .rels get their own filtering rules;
                        // every other relationship part keeps all of its relationships.
                        if (_part.Uri.OriginalString.Contains("workbook.xml.rels"))
                        {
                            _is_workbookxml_rels = true;
                        }
                        else if (_part.Uri.OriginalString.Contains("_rels/.rels"))
                        {
                            _is_pkg_rels = true;
                        }

                        /* create and load the XML document from the stream */
                        XmlDocument _doc = new XmlDocument();
                        // With no resolver, DTDs and external entities in the relationship part
                        // are not fetched during the load.
                        _doc.XmlResolver = null;

                        _doc.PreserveWhitespace = false;

                        /* Extract the stream bytes and write to XMLdocument as input */
                        Stream _stream = _part.GetStream();

                        try
                        {
                            _doc.Load(_stream);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogException(ex);
                            // A part that fails to load ends the whole method with false; digests
                            // already added stay in lstPartsHashINfo, and the remaining parts are
                            // not hashed.
                            return false;
                        }

                        string _id = "";
                        string _type = "";
                        string _target = "";

                        XmlNodeList _nodeCol = _doc.DocumentElement.ChildNodes;
                        /* Sort List Relationship - Remove if not compliant */
                        List<SortXmlNodes> _lstSortableNodes = new List<SortXmlNodes>();

                        XmlElement _new_doc_elem = _doc.DocumentElement;
                        bool _isExcluded = false;

                        /* Sort */
                        for (int i = 0; i < _nodeCol.Count; i++)
                        {
                            XmlNode _relNode = _nodeCol[i];

                            // Every child of the root is expected to be an element with Id, Type
                            // and Target attributes; otherwise these lines throw outside any try
                            // block.
                            _id = _relNode.Attributes.GetNamedItem("Id").Value;
                            _type = _relNode.Attributes.GetNamedItem("Type").Value;
                            _target = _relNode.Attributes.GetNamedItem("Target").Value;

                            /* If workbook rels doc remove the excluded relationships */
                            if (_is_workbookxml_rels)
                            {
                                // Relationships whose Type contains the custom XML, extended or
                                // core properties, signature origin, thumbnail, presentation or
                                // view properties URI are removed and left out of the digest.
                                if (_relNode.NodeType == XmlNodeType.Element)
                                {
                                    /* case-1:- Customized XML Mapping */
                                    if (_type.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml"))
                                    {
                                        _isExcluded = true;
                                    }
                                    else if (_type.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties"))
                                    {
                                        _isExcluded = true;
                                    }
                                    else if (_type.Contains("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties"))
                                    {
                                        _isExcluded = true;
                                    }
                                    else if (_type.Contains("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin"))
                                    {
                                        _isExcluded = true;
                                    }
                                    else if (_type.Contains("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail"))
                                    {
                                        _isExcluded = true;
                                    }
                                    else if (_type.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/presProps"))
                                    {
                                        _isExcluded = true;
                                    }
                                    else if (_type.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/viewProps"))
                                    {
                                        _isExcluded = true;
                                    }

                                    /* remove if withdrawn */
                                    if (_isExcluded)
                                    {
                                        // The flag is reset so the next relationship starts out as
                                        // not excluded.
                                        _isExcluded = false;

                                        _new_doc_elem.RemoveChild(_relNode);
                                        // ChildNodes is a live list that shrinks after
                                        // RemoveChild, so i is stepped back to keep the next
                                        // sibling from being skipped.
                                        i--;
                                    }
                                    else
                                    {
                                        /* if signature line */
                                        for (int q = 0; q < _lstSigLines.Count; q++)
                                        {
                                            // A kept relationship whose Id equals a signature
                                            // line's SigLineImageID gives that line its image
                                            // target.
                                            if (_lstSigLines[q].SigLineImageID.Equals(_id))
                                            {
                                                _lstSigLines[q].SigImageUri = _target;
                                            }
                                        }

                                        //Sortable List
                                        SortXmlNodes _sortableRel = new SortXmlNodes();
                                        // The relationship's values are copied out before the root
                                        // is emptied, because the digest input is rebuilt from
                                        // these copies.
                                        _sortableRel._xmlNodeID = _id;
                                        _sortableRel._xmlNodeTarget = _target;
                                        _sortableRel._xmlNodeType = _type;
                                        _sortableRel._xmlNodeStr = _relNode.OuterXml;

                                        /* Then Add to Sort List */
                                        _lstSortableNodes.Add(_sortableRel);

                                        _keptRelIds.Add(_id);
                                    }
                                }
                            }

                            /* If pkg rels doc */
                            else if (_is_pkg_rels)
                            {
                                /* Keep only the main part reference */
                                if (_type.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"))
                                {
                                    //Sortable List
                                    SortXmlNodes _sortableRel = new SortXmlNodes();
                                    // Only officeDocument relationships of the package .rels are
                                    // kept; the others are simply not copied and disappear when
                                    // the root is emptied below.
                                    _sortableRel._xmlNodeID = _id;
                                    _sortableRel._xmlNodeTarget = _target;
                                    _sortableRel._xmlNodeType = _type;
                                    _sortableRel._xmlNodeStr = _relNode.OuterXml;

                                    /* Then Add to Sort List */
                                    _lstSortableNodes.Add(_sortableRel);

                                    _keptRelIds.Add(_id);
                                }
                            }

                            /* Rest all */
                            else
                            {
                                //Sortable List
                                SortXmlNodes _sortableRel = new SortXmlNodes();
                                // Other relationship parts keep every relationship, copied the
                                // same way.
                                _sortableRel._xmlNodeID = _id;
                                _sortableRel._xmlNodeTarget = _target;
                                _sortableRel._xmlNodeType = _type;
                                _sortableRel._xmlNodeStr = _relNode.OuterXml;

                                /* Then Add to Sort List */
                                _lstSortableNodes.Add(_sortableRel);

                                _keptRelIds.Add(_id);
                            }
                        }

                        //Remove all elements
                        _doc.DocumentElement.RemoveAll();

                        //Sort Now
                        _lstSortableNodes.Sort();

                        //Now Append Child
                        for (int i = 0; i < _lstSortableNodes.Count; i++)
                        {
                            // The root is rebuilt from the kept relationships in the order set by
                            // SortXmlNodes' default comparer, each as a new Relationship element
                            // in the relationships namespace carrying only Id, Target, Type and
                            // TargetMode; any other original attribute is dropped.
                            XmlElement _newRel = _doc.CreateElement("Relationship", "http://schemas.openxmlformats.org/package/2006/relationships");

                            _newRel.SetAttribute("Id", _lstSortableNodes[i]._xmlNodeID);
                            _newRel.SetAttribute("Target", _lstSortableNodes[i]._xmlNodeTarget);
                            _newRel.SetAttribute("Type", _lstSortableNodes[i]._xmlNodeType);

                            /* verifying */
                            if (_lstSortableNodes[i]._xmlNodeType.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink"))
                            {
                                // TargetMode is always written: External for hyperlink types and
                                // Internal for every other type, whatever the original part
                                // stated.
                                _newRel.SetAttribute("TargetMode", "External");
                            }
                            else
                            {
                                _newRel.SetAttribute("TargetMode", "Internal");
                            }

                            _doc.DocumentElement.AppendChild(_newRel);
                        }

                        //Now Get the document bytes
                        XmlDsigC14NTransform _t = new XmlDsigC14NTransform(false);
                        // Canonical XML without comments, as the false argument selects, turns the
                        // rebuilt document into bytes, which are digested with the preferred
                        // algorithm and stored as Base64.
                        _t.LoadInput(_doc);

                        /* Digest with the preferred hash algorithm of the signature */
                        _details.PartHash = Convert.ToBase64String(_t.GetDigestedOutput(preferredHashAlgoObject));
                        _details.HashAlgo = preferredHashAlgo;
                        
                        // Stored under the part's own URI, which GetValidationPartRefernce later
                        // matches against signed URIs.
                        lstPartsHashINfo.Add(_details);
                    }
                    else
                    {
                        //This is not a relationship part, so its raw bytes are hashed

                        //Now instantiate our DocPartVerificationDetails
                        DocPartsVerificationDetails _details = new DocPartsVerificationDetails();
                        // Non-relationship parts, including the signature parts under
                        // /_xmlsignatures, are digested from their raw bytes.
                        _details.partUri = _part.Uri;

                        _details.HashAlgo = preferredHashAlgo;

                        Stream _stream = _part.GetStream();

                        byte[] _fileByteArray = OfficeSigningSession.ReadStream(_stream);

                        // The same preferred algorithm is used here, so every entry in
                        // lstPartsHashINfo shares one algorithm.
                        _details.PartHash = Convert.ToBase64String(preferredHashAlgoObject.ComputeHash(_fileByteArray));

                        lstPartsHashINfo.Add(_details);
                    }
                }
            }

            _logger.LogMessage("Document Parts Hashes has been computed at current time" + DateTime.Now.ToString());

            // True as soon as at least one part was digested.
            if (lstPartsHashINfo.Count > 0)
                return true;
            return false;
        }
        
        /// <summary>
        /// XML Digital Signature standard specifies Http address for each hash algorithm recognizable.
        /// This hash algorithm extractor functions converts Http string to algorithm string
        /// </summary>
        /// <param name="algoStr">Digest method URI</param>
        /// <returns>The hash algorithm string</returns>
        private string GetSHAAlgorithm(string algoStr)
        {
            // Uses the same exact-match table as GetHashAlgo but returns a name; an unknown URI
            // gives SHA1.
            if (algoStr.Equals("http://www.w3.org/2000/09/xmldsig#sha1"))
            {
                return "SHA1";
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmlenc#sha256"))
            {
                return "SHA256";
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmldsig-more#sha384"))
            {
                return "SHA384";
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmlenc#sha512"))
            {
                return "SHA512";
            }

            return "SHA1";
        }

        /// <summary>
        /// Constructor. Resets the hash object and creates the logger
        /// </summary>
        public OfficeSigningExcelVerification()
        {
            // The logger is created here, before any other method can run, because every method
            // logs through it.
            preferredHashAlgoObject = null;

            _logger = new Logger();

            _logger.LogMessage("initializing RalleNia MSEXCEL Verification Module");
        }

        /// <summary>
        /// Processes the main office document doe verification.
        /// </summary>   
        /// <param name="setupID">SetupID for verification</param>
        /// <param name="SignatureXml">Receives the signature XML when verified</param>
        /// <param name="HashMismatchPart">Receives the part that failed verification</param>
        /// <returns>An error code of AscOSDKVerifyError type</returns>
        public AscOSDKVerifyError Verify(string setupID, ref string SignatureXml, ref string HashMismatchPart)
        {
            _logger.LogMessage("====== Verify() called with SetupID:" + setupID);

            // Takes the first signature structure whose XML text contains setupID; later matches
            // are never tried, so the verdict on that first one is final.
            for (int i = 0; i < SignatureStructure.Count; i++)
            {
                string _signatureXml = SignatureStructure[i].SignatureXml;

                if (_signatureXml.Contains(setupID))
                {
                    /* found */
                    if (VerifySignature(SignatureStructure[i], ref HashMismatchPart))
                    {
                        _logger.LogMessage("Signature has been verified successfully");

                        // The signature XML is handed back only on success; a failure clears it.
                        SignatureXml = _signatureXml;
                        return AscOSDKVerifyError.SUCCESSFULL_VERIFICATION;
                    }
                    else
                    {
                        _logger.LogMessage("Signature Invalid,Document has been altered or modified");

                        // Any failure in VerifySignature, including a missing part or a bad
                        // signature value, is reported as DOCUMENT_CORRUPTED.
                        SignatureXml = "";
                        return AscOSDKVerifyError.DOCUMENT_CORRUPTED;
                        
                    }
                }
            }


            // This is also the result when ProcessDocument has not run or failed before pairing,
            // because the list is then empty.
            _logger.LogMessage("No Signature Found for SetupID:"+setupID);

            return AscOSDKVerifyError.NO_SIGNATURE_FOUND;
        }


        /// <summary>
        /// Get the toString() value for the XML part by URI
        /// 
        /// </summary>
        /// <param name="partUri">a part of URI</param>
        /// <returns>A string representing the XML part</returns>
        private string GetXmlPartStreaminString(string partUri)
        {
            // Returns the first part whose URI contains partUri, reloaded and reserialized without
            // insignificant whitespace; null when no part matches.
            foreach (PackagePart _part in _mainOfficePackage.GetParts())
            {
                 if (_part.Uri.OriginalString.Contains(partUri))
                {
                    XmlDocument _doc = new XmlDocument();
                    // With no resolver, DTDs and external entities in the part are not fetched
                    // during the load.
                    _doc.XmlResolver = null;

                    _doc.PreserveWhitespace = false;

                    Stream _stream = _part.GetStream();
                    _doc.Load(_stream);

                    return _doc.OuterXml;
                 }
            }


            return null;
        }


        /// <summary>
        /// Verifies all parts involveld in a sgnature computation
        /// </summary>
        /// <param name="signatureObj">Signature details to verify</param>
        /// <param name="HashMismatchPart">The output part of Hash Mismatch</param>
        /// <returns>true if all referenced parts match their hashes</returns>
        private bool VerifySignature(SignatureCompositionDetails signatureObj, ref string HashMismatchPart)
        {
            _logger.LogMessage("===== VerifySignature() called =====");

            /* Check for Counter Signatures */
            /* First find the counter signatures and process it */
            if (signatureObj.CounterSignatureCount() > 0)
            {
                _logger.LogMessage("Verifying Counter-Signature:");

                // Counter-signatures are checked first; each one is parsed again from the package,
                // and every part it signed must have a computed digest equal to its signed digest.
                for (int i = 0; i < signatureObj.CounterSignatureCount(); i++)
                {
                    _logger.LogMessage("Loading n Parsing " + signatureObj.CounterSignatures[i]);

                    List<DocPartsVerificationDetails> _counterSigPartlst = new List<DocPartsVerificationDetails>();

                    /* Get the xml at _sigPart */
                    string _sigPart = GetXmlPartStreaminString(signatureObj.CounterSignatures[i]);

                    // A counter-signature that cannot be parsed fails the whole verification, with
                    // HashMismatchPart naming it as not found.
                    if (ParsePackageObject(_sigPart, ref _counterSigPartlst))
                    {
                        for (int j = 0; j < _counterSigPartlst.Count; j++)
                        {
                            DocPartsVerificationDetails _signedPart = _counterSigPartlst[j];

                            DocPartsVerificationDetails _reference = GetValidationPartRefernce(_signedPart.partUri);

                            // A signed part with no computed digest counts as a mismatch;
                            // HashMismatchPart names the counter-signature and the part together.
                            if (_reference == null)
                            {
                                HashMismatchPart = signatureObj.CounterSignatures[i] + ": " + _signedPart.partUri.OriginalString;
                                _logger.LogError("unable to find following part,Document Corrupted :" + _signedPart.partUri.OriginalString);
                                return false;
                            }

                            // origin.sigs.rels is exempt from the digest comparison, both here and
                            // in the main check below.
                            if (!_reference.partUri.OriginalString.Contains("/_xmlsignatures/_rels/origin.sigs.rels"))
                            {
                                if (!_reference.PartHash.Equals(_signedPart.PartHash))
                                {
                                    _logger.LogError("Document has been Modified,Hash Mismatch for the Part" + _reference.partUri.OriginalString);
                                    HashMismatchPart = signatureObj.CounterSignatures[i] + ": " + _reference.partUri.OriginalString;
                                    return false;
                                }

                            }
                        }
                    }
                    else
                    {
                        _logger.LogError("XML Signature for " + signatureObj.CounterSignatures[i] + "  not found,Document Corrupted");
                        HashMismatchPart = signatureObj.CounterSignatures[i] + " not found";
                        return false;
                    }

                    _logger.LogMessage("Signature Successfully Verified");

                    // A fresh list is created on each iteration, so clearing it here only releases
                    // the parsed entries.
                    _counterSigPartlst.Clear();
                }
            }

            // The signature value itself is checked by
            // OfficeSigningWORDVerification.CheckXmlSignature before any main part digest; on
            // false, the signature part's URI is reported as the mismatch.
            if (!OfficeSigningWORDVerification.CheckXmlSignature(signatureObj.SignatureXml, _logger))
            {
                _logger.LogError("Signature value is invalid for SetupID:" + signatureObj.SetupID);
                HashMismatchPart = signatureObj.SignatureUri.ToString();
                return false;
            }

            /* Verify Main Signature */
            _logger.LogMessage("Verifyig Main Signature with SetupID:" + signatureObj.SetupID);

            // Each manifest entry of the main signature is looked up among the computed digests
            // and compared as Base64 strings; the first missing or differing part ends the check.
            for (int i = 0; i < signatureObj.lstPackageObject.Count; i++)
            {
                DocPartsVerificationDetails _mainPart = signatureObj.lstPackageObject[i];

                DocPartsVerificationDetails _mainReference = GetValidationPartRefernce(_mainPart.partUri);

                if (_mainReference == null)
                {
                    _logger.LogError("unable to find following part,Document Corrupted :" + _mainPart.partUri.OriginalString);

                    HashMismatchPart = _mainPart.partUri.OriginalString;

                    /* File Missing */
                    return false;
                }

                /* can't check sigs.rels as its a compact version of origin rels */
                if (!_mainReference.partUri.OriginalString.Contains("/_xmlsignatures/_rels/origin.sigs.rels"))
                {
                    if (!_mainReference.PartHash.Equals(_mainPart.PartHash))
                    {
                        _logger.LogError("Document has been Modified,Hash Mismatch for the Part" + _mainReference.partUri.OriginalString);

                        HashMismatchPart = _mainReference.partUri.OriginalString;
                        return false;
                    }
                }
            }

            // Reached only when every counter-signature, the signature value and every main part
            // have matched.
            _logger.LogMessage("Signature successfully verified");

            /* If all same, it means Document has not been modified since it has been sign */
            HashMismatchPart = "";
            return true;
        }

        /// <summary>
        /// Gets the Reference to the document part as provided into the corresponding URI
        /// </summary>
        /// <param name="uri">URI to validate in a document</param>
        /// <returns>A document part of type DocPartsVerificationDetails</returns>
        DocPartsVerificationDetails GetValidationPartRefernce(Uri uri)
        {
            // Returns the first computed entry whose URI string is contained in the signed URI, so
            // /xl/workbook.xml?ContentType=… matches the entry /xl/workbook.xml; when several
            // entries are contained, the order of lstPartsHashINfo, which follows GetParts,
            // decides.
            for (int i = 0; i < lstPartsHashINfo.Count; i++)
            {
                DocPartsVerificationDetails _lstReference = lstPartsHashINfo[i];

                if (uri.OriginalString.Contains(_lstReference.partUri.OriginalString))
                {
                    return _lstReference;
                }
            }

            return null;
        }

        /// <summary>
        /// Closes the Office Package, deletes the temporary file and clears the session data.
        /// </summary>
        public void CloseSession()
        {
            // Requires a package opened by ProcessDocument; after a package-open failure the field
            // is null and this line throws.
            _mainOfficePackage.Close();
            _mainOfficePackage = null;

            if (_tempFileName != null)
                System.IO.File.Delete(_tempFileName);

            // All session lists are emptied, and the logger is closed last, after its final
            // message, so nothing should log through this instance afterwards.
            lstSignatureXML.Clear();
            _lstSigLines.Clear();
            lstPartsHashINfo.Clear();
            lstSignatureXML.Clear();
            SignatureStructure.Clear();

            _logger.LogMessage("Session successfully closed");

            _logger.Close();
        }
#endregion
    }
}
