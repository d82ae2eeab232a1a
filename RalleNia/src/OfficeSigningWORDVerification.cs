/*
 * Verifies the XML digital signatures inside a Word package that is passed in as bytes.
 * ProcessDocument writes the bytes to a temp file and opens it as an OPC Package. It collects
 * every signature part and every signature line found in /word/document.xml, then pairs each line
 * with the signature parts whose XML contains the line's id, recording the part digests listed in
 * each signature's idPackageObject. ProcessDocumentContent then hashes the current package parts
 * with the algorithm of the first signature read. Verify looks up a signature by setup id, checks
 * its signature value with SignedXml and compares its recorded digests with the current ones,
 * counter-signatures first. Call ProcessDocument, then Verify as often as needed, then
 * CloseSession, which closes the package, deletes the temp file and empties the shared lists.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Reflection;

namespace RalleNia
{
    /// <summary>
    /// Holds one verification session. The lists below are filled by ProcessDocument and read by
    /// Verify, so one instance serves one document until CloseSession.
    /// </summary>
    public class OfficeSigningWORDVerification
    {
        private Byte[] OrigDocBytes;
        /// <summary>
        /// Null until ProcessDocument opens the temp file as a package. ProcessDocumentContent,
        /// GetXmlPartStreaminString and CloseSession all read parts from this one open package.
        /// </summary>
        private Package _mainOfficePackage = null;
        /// <summary>
        /// Full path of the temp copy of the input bytes. It is deleted when the package fails to
        /// open and again in CloseSession.
        /// </summary>
        private string _tempFileName;
        /// <summary>
        /// One entry for each pairing of a signature line with a signature part whose raw XML
        /// contains that line's id. Verify searches these entries in insertion order.
        /// </summary>
        private List<SignatureCompositionDetails> SignatureStructure = new List<SignatureCompositionDetails>();
        /// <summary>
        /// Every package part whose content type contains the XML-signature type. Each entry keeps
        /// both an open stream and the part's raw text. The raw text is used for matching ids and
        /// for checking counter-signature values.
        /// </summary>
        private List<DocPartInfo> lstSignatureXML = new List<DocPartInfo>();
        /// <summary>
        /// Signature lines found by FindSignatureLine. ProcessDocumentContent later fills
        /// SigImageUri on these entries by matching their image relationship id against
        /// document.xml.rels.
        /// </summary>
        private List<SignatureLineContent> _lstSigLines = new List<SignatureLineContent>();
        /// <summary>
        /// Last error recorded by ProcessDocument on a failing path. It starts as INVALID_SETUP_ID
        /// until something sets it.
        /// </summary>
        AscOSDKVerifyError InternalError = AscOSDKVerifyError.INVALID_SETUP_ID;
        /// <summary>
        /// Current digests of the package parts, computed by ProcessDocumentContent.
        /// GetValidationPartRefernce looks up entries here to compare against the digests recorded
        /// in a signature.
        /// </summary>
        private List<DocPartsVerificationDetails> lstPartsHashINfo = new List<DocPartsVerificationDetails>();
        /// <summary>
        /// Digest URI and matching HashAlgorithm taken from the first signature whose DigestMethod
        /// is read. Every part digest in ProcessDocumentContent uses this one algorithm. If no
        /// signature reaches that step, the object stays null.
        /// </summary>
        string preferredHashAlgo;
        Logger _logger = null;
        HashAlgorithm preferredHashAlgoObject = null;

        /// <summary>
        /// Result codes are zero or negative. SUCCESSFULL_VERIFICATION and NO_ERROR are the success
        /// values in the set. Verify returns only SUCCESSFULL_VERIFICATION, DOCUMENT_CORRUPTED or
        /// NO_SIGNATURE_FOUND. The failure paths of ProcessDocument set the others through its ref
        /// argument.
        /// </summary>
        public enum AscOSDKVerifyError : int
        {
            PACKAGE_OPEN_EXCEPTION = 0,
            INVALID_DOCUMENT_STRUCTURE = -1,
            //* SignatureLine is not present in the document.
            SIGLINE_NOT_FOUND = -2,
            INVALID_SIGLINE_CONTENT = -3,
            //* Signature Setup ID is invalid in the document
            INVALID_SETUP_ID = -4,
            IN_PROGRESS = -5,
            //* Hash algorithm is not supported by the Office SDK.
            INVALID_HASH_ALGO = -6,
            INVALID_EMAIL = -7,
            //* This API has been invoked in an invalid state
            INVALID_SESSION_STATE = -8,
            //* Unable to proceed with the request.
            INVALID_CALL = -9,
            //* Invalid signature image file is provided
            INVALID_IMAGE = -10,
            //* Sequence of the calls of the Office SDK API are not proper
            SEQUENCE_ERROR = -11,
            HASH_IN_PROGRESS = -12,
            INTEGRATION_IN_PROGRESS = -13,
            //* Sucessfull verification of the XML Signature on the document
            SUCCESSFULL_VERIFICATION = -14,
            //* Success
            NO_ERROR = -15,
            NO_SIGNATURE_FOUND = -16,
            NO_SIGNATURE_LINE_FOUND = -17,
            DOCUMENT_CORRUPTED = -18
        };

        /// <summary>
        /// Leaves the preferred hash object null so that the first signature parsed in
        /// ProcessDocument decides the digest algorithm.
        /// </summary>
        public OfficeSigningWORDVerification()
        {
            preferredHashAlgoObject = null;
            _logger = new Logger();
            _logger.LogMessage("initializing RalleNia MSWORD Verification Module");
        }

        /// <summary>
        /// Depth-first search in document order that returns the first w:pict node holding a
        /// v:shape child whose type attribute contains _x0000_t75, and sets found to true. For
        /// example, with body &gt; w:p &gt; w:r &gt; w:pict &gt; v:shape type="#_x0000_t75", the
        /// result is the w:pict node. A node with no children, or a subtree with no such picture,
        /// gives null and found false.
        /// </summary>
        XmlNode GetWPictElement(XmlNode _parentNode, out bool found)
        {
            if (_parentNode.HasChildNodes)
            {
                XmlNodeList _childNodesList = _parentNode.ChildNodes;

                if (_parentNode.Name == "w:pict")
                {
                    // A v:shape without the wanted type only clears found, and the loop moves on
                    // to later siblings. If none matches, the search continues into the children
                    // below.
                    for (int i = 0; i < _parentNode.ChildNodes.Count; i++)
                    {
                        if (_parentNode.ChildNodes[i].Name == "v:shape")
                        {
                            if (_parentNode.ChildNodes[i].Attributes["type"] != null && _parentNode.ChildNodes[i].Attributes["type"].Value.Contains("_x0000_t75"))
                            {
                                found = true;
                                return _parentNode;
                            }
                            else
                            {
                                found = false;
                            }
                        }

                    }
                }

                // Each child is searched in turn, and the first subtree that reports a hit ends
                // the search. Later pictures in the same subtree are therefore not returned by
                // this call.
                for (int i = 0; i < _childNodesList.Count; i++)
                {
                    bool f = false;
                    XmlNode _returnSubNode = GetWPictElement(_childNodesList[i], out f);
                    if (f)
                    {
                        found = true;
                        return _returnSubNode;
                    }
                }
            }
            found = false;
            return null;
        }

        /// <summary>
        /// Collects signature-line descriptions from the body into _lstSigLines. For each top-level
        /// body child it finds a picture with GetWPictElement and then reads the VML shape beside
        /// it. Two layouts are handled: a picture whose run sits directly in a w:p, and a picture
        /// inside w:ins insertions. A missing w:body gives INVALID_SETUP_ID. A true result does not
        /// by itself mean a line was added, so ProcessDocument checks the list count afterwards.
        /// </summary>
        private bool FindSignatureLine(XmlDocument doc, ref AscOSDKVerifyError _error)
        {
            _logger.LogMessage("===== FindSignatureLine() called =====");
            XmlNode _pictNode = null;
            XmlElement _docRoot = doc.DocumentElement;
            XmlNode _bodyNode = null;

            int i;
            // Every root child is scanned, so if several w:body elements exist, the last one is
            // used.
            for (i = 0; i < _docRoot.ChildNodes.Count; i++)
            {
                if (_docRoot.ChildNodes[i].Name.Equals("w:body"))
                {
                    _bodyNode = _docRoot.ChildNodes[i];
                }
            }
            if (_bodyNode == null)
            {
                _error = AscOSDKVerifyError.INVALID_SETUP_ID;
                return false;
            }

            bool _signatureFound = false;

            if (_docRoot.HasChildNodes)
            {
                for (i = 0; i < _bodyNode.ChildNodes.Count; i++)
                {
                    // The returned node is the w:pict. Its parent is normally a w:r, and the
                    // branch below depends on whether that run's parent is a w:p.
                    _pictNode = GetWPictElement(_bodyNode.ChildNodes[i], out _signatureFound);
                    if (_signatureFound)
                    {
                        List<XmlNode> _wNodes = new List<XmlNode>();
                        XmlNode _wpictNode = _pictNode.ParentNode;

                        if (_wpictNode.ParentNode.Name.Equals("w:p"))
                        {
                            // Every run in the paragraph is examined, not just the run holding the
                            // picture found above. A paragraph with several signature pictures can
                            // therefore add several lines.
                            List<XmlNode> _wRnodes = new List<XmlNode>();
                            for (int t = 0; t < _wpictNode.ParentNode.ChildNodes.Count; t++)
                            {
                                if (_wpictNode.ParentNode.ChildNodes[t].Name.Equals("w:r"))
                                {
                                    _wRnodes.Add(_wpictNode.ParentNode.ChildNodes[t]);

                                }
                            }

                            XmlNode _signaureElementNode = null;
                            for (int j = 0; j < _wRnodes.Count; j++)
                            {
                                for (int e = 0; e < _wRnodes[j].ChildNodes.Count; e++)
                                {
                                    // The candidate is reset for each child of the run, so only
                                    // the run's last child decides which shape is examined. If
                                    // that child starts with v:shapetype, the shape is taken as
                                    // its second child.
                                    _signaureElementNode = null;
                                    XmlNode _sigSubnode = _wRnodes[j].ChildNodes[e];
                                    if (_sigSubnode.ChildNodes.Count > 0)
                                    {
                                        if (_sigSubnode.ChildNodes[0].Name.Equals("v:shape"))
                                        {
                                            _signaureElementNode = _sigSubnode.ChildNodes[0];
                                        }
                                        else if (_sigSubnode.ChildNodes[0].Name.Equals("v:shapetype"))
                                        {
                                            _signaureElementNode = _sigSubnode.ChildNodes[1];
                                        }
                                    }

                                }

                                if (
                                    (_signaureElementNode != null) &&
                                    (_signaureElementNode.Attributes.Count > 0)
                                   )
                                {
                                    XmlAttributeCollection _signatureAttrribs = _signaureElementNode.Attributes;
                                    string _signatureAlt = "";
                                    // A missing or empty alt attribute leaves _signatureAlt empty,
                                    // and the shape is then skipped by the test below.
                                    for (int q = 0; q < _signatureAttrribs.Count; q++)
                                    {
                                        if (_signatureAttrribs[q].Name.Equals("alt"))
                                        {
                                            _signatureAlt = _signatureAttrribs["alt"].Value;
                                        }
                                    }
                                    // A shape counts as a signature line only with a non-empty
                                    // alt, child nodes, and an o:signatureline child. Plain images
                                    // with alt text fail the last test.
                                    if (
                                        (_signatureAlt.Length > 0) &&
                                        (_signaureElementNode.HasChildNodes) &&
                                        (_signaureElementNode["o:signatureline"] != null)
                                       )
                                    {
                                        XmlNode _signatureElementImageData = _signaureElementNode["v:imagedata"];
                                        XmlNode _signatureELementSigLine = _signaureElementNode["o:signatureline"];
                                        SignatureLineContent _signatureLine = new SignatureLineContent();
                                        // The id and provid attributes are read directly. The
                                        // suggested email, signer and signer2 attributes fall back
                                        // to an empty string when absent.
                                        _signatureLine.OfficeID = _signatureELementSigLine.Attributes["id"].Value;
                                        if (_signatureELementSigLine.Attributes["o:suggestedsigneremail"] != null)
                                        {
                                            _signatureLine.SignerEmail = _signatureELementSigLine.Attributes["o:suggestedsigneremail"].Value;
                                        }
                                        else
                                        {
                                            _signatureLine.SignerEmail = "";
                                        }
                                        if (_signatureELementSigLine.Attributes["o:suggestedsigner"] != null)
                                        {
                                            _signatureLine.SignerName = _signatureELementSigLine.Attributes["o:suggestedsigner"].Value;
                                        }
                                        else
                                        {
                                            _signatureLine.SignerName = "";
                                        }
                                        _signatureLine.ProviderId = _signatureELementSigLine.Attributes["provid"].Value;
                                        if (_signatureELementSigLine.Attributes["o:suggestedsigner2"] != null)
                                        {
                                            _signatureLine.SuggestedSignerRole = _signatureELementSigLine.Attributes["o:suggestedsigner2"].Value;
                                        }
                                        else
                                        {
                                            _signatureLine.SuggestedSignerRole = "";
                                        }

                                        // The r:id of v:imagedata is a relationship id in
                                        // document.xml.rels. ProcessDocumentContent matches it
                                        // there to set SigImageUri.
                                        _signatureLine.SigLineImageID = _signatureElementImageData.Attributes["r:id"].Value;
                                        // In this layout the stored node is the whole run, not the
                                        // shape.
                                        _signatureLine.SignatureLineNode = _wRnodes[j];
                                        _lstSigLines.Add(_signatureLine);
                                        _logger.LogMessage("SignatureLine found : " + _signatureLine.OfficeID + " Name:" + _signatureLine.SignerName);
                                    }
                                }

                            }
                        }
                        else
                        {
                            XmlNode _signaureElementNode = null;
                            // Climbs from the run to its parent and then to that parent's parent,
                            // and collects every w:ins child found there. Each insertion is read
                            // at fixed positions: its first child, that child's second child as
                            // the picture, then the v:shape as the first or second child of the
                            // picture.
                            _wpictNode = _wpictNode.ParentNode;

                            _wpictNode = _wpictNode.ParentNode;
                            for (int k = 0; k < _wpictNode.ChildNodes.Count; k++)
                            {
                                if (_wpictNode.ChildNodes[k].Name.Equals("w:ins"))
                                {
                                    _wNodes.Add(_wpictNode.ChildNodes[k]);
                                }
                            }

                            for (int w = 0; w < _wNodes.Count; w++)
                            {
                                _pictNode = _wNodes[w].ChildNodes[0];
                                _pictNode = _pictNode.ChildNodes[1];
                                if (_pictNode.ChildNodes[0].Name.Equals("v:shape"))
                                {
                                    _signaureElementNode = _pictNode.ChildNodes[0];
                                }
                                else
                                {
                                    _signaureElementNode = _pictNode.ChildNodes[1];
                                }

                                XmlAttributeCollection _signatureAttrribs = _signaureElementNode.Attributes;
                                string _signatureAlt = _signatureAttrribs["alt"].Value;

                                // This layout does not test alt or the o:signatureline child
                                // before reading them. It also stores the picture node rather than
                                // the run.
                                if (_signaureElementNode.HasChildNodes)
                                {
                                    XmlNode _signatureElementImageData = _signaureElementNode["v:imagedata"];
                                    XmlNode _signatureELementSigLine = _signaureElementNode["o:signatureline"];

                                    SignatureLineContent _signatureLine = new SignatureLineContent();
                                    _signatureLine.OfficeID = _signatureELementSigLine.Attributes["id"].Value;
                                    if (_signatureELementSigLine.Attributes["o:suggestedsigneremail"] != null)
                                    {
                                        _signatureLine.SignerEmail = _signatureELementSigLine.Attributes["o:suggestedsigneremail"].Value;
                                    }
                                    else
                                    {
                                        _signatureLine.SignerEmail = "";
                                    }
                                    if (_signatureELementSigLine.Attributes["o:suggestedsigner"] != null)
                                    {
                                        _signatureLine.SignerName = _signatureELementSigLine.Attributes["o:suggestedsigner"].Value;
                                    }
                                    else { _signatureLine.SignerName = ""; }

                                    _signatureLine.ProviderId = _signatureELementSigLine.Attributes["provid"].Value;
                                    if (_signatureELementSigLine.Attributes["o:suggestedsigner2"] != null)
                                    {
                                        _signatureLine.SuggestedSignerRole = _signatureELementSigLine.Attributes["o:suggestedsigner2"].Value;
                                    }
                                    else
                                    {
                                        _signatureLine.SuggestedSignerRole = "";
                                    }

                                    _signatureLine.SigLineImageID = _signatureElementImageData.Attributes["r:id"].Value;
                                    _signatureLine.SignatureLineNode = _pictNode;
                                    _lstSigLines.Add(_signatureLine);
                                }



                            }
                        }
                    }
                }
                // _signatureFound holds only the result for the last body child. The list count
                // decides the outcome, so lines found earlier still give true.
                if (!_signatureFound)
                {
                    if (_lstSigLines.Count <= 0)
                    {
                        _error = AscOSDKVerifyError.SIGLINE_NOT_FOUND;
                        _logger.LogError("..... Signature Line not found");
                        return false;
                    }
                }
            }
            else
            {
                _error = AscOSDKVerifyError.INVALID_DOCUMENT_STRUCTURE;
                _logger.LogError("..... Invalid Document Format");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rewinds the stream and reads it all as UTF-8. Disposing the StreamReader also disposes
        /// the stream. ProcessDocument therefore passes a separate stream from GetStream here,
        /// leaving partStream open for the later hashing.
        /// </summary>
        private string GetStringFromStream(Stream stream)
        {
            stream.Position = 0;
            using (StreamReader _sr = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                return _sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Maps an XML-DSig digest URI to a hash implementation by exact, case-sensitive string
        /// comparison. For example, the xmlenc#sha256 URI gives SHA256CryptoServiceProvider. Any
        /// other text falls through to SHA-1.
        /// </summary>
        private HashAlgorithm GetHashAlgo(string algoStr)
        {
            if (algoStr.Equals("http://www.w3.org/2000/09/xmldsig#sha1"))
            {
                return new System.Security.Cryptography.SHA1CryptoServiceProvider();
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmlenc#sha256"))
            {
                return new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmldsig-more#sha384"))
            {
                return new System.Security.Cryptography.SHA384CryptoServiceProvider();
            }
            else if (algoStr.Equals("http://www.w3.org/2001/04/xmlenc#sha512"))
            {
                return new System.Security.Cryptography.SHA512CryptoServiceProvider();
            }
            else
                //Default is SHA1
                return new System.Security.Cryptography.SHA1CryptoServiceProvider();
        }

        /// <summary>
        /// Loads the document and prepares everything Verify needs. First it collects signature
        /// parts and signature lines, and both must be non-empty. Next it builds a
        /// SignatureCompositionDetails for each line and part pair, holding the recorded digests,
        /// the counter-signature references, the part hash and the signing time. Last it hashes the
        /// current parts. It returns the result of ProcessDocumentContent, and _error is set only
        /// on the early failure paths.
        /// </summary>
        public bool ProcessDocument(Byte[] DocBytes, ref AscOSDKVerifyError _error)
        {
            OrigDocBytes = DocBytes;
            _logger.LogMessage("===== ProcessDocument() called =====");
            // The name is the temp directory plus a new GUID string, with no extension.
            _tempFileName = System.IO.Path.GetTempPath() + System.Guid.NewGuid().ToString();
            FileStream _tempDocFile = new FileStream(_tempFileName, FileMode.Create, FileAccess.ReadWrite);
            _tempDocFile.Write(DocBytes, 0, DocBytes.Length);
            _tempDocFile.Close();

            _logger.LogMessage("...... Temp File created at " + _tempFileName);

            try
            {
                _logger.LogMessage("...... Opening Package");

                _mainOfficePackage = Package.Open(this._tempFileName);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // On an open failure the temp copy is removed at once. A later CloseSession would
                // fail on the null package.
                if (_tempFileName != null)
                {
                    System.IO.File.Delete(_tempFileName);
                }
                _error = InternalError = AscOSDKVerifyError.PACKAGE_OPEN_EXCEPTION;
                return false;
            }

            foreach (System.IO.Packaging.PackagePart _mainDocPackageParts in _mainOfficePackage.GetParts())
            {

                // A Contains match, so content-type strings with extra parameters also count as
                // signature parts.
                if (_mainDocPackageParts.ContentType.Contains("application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml"))
                {
                    DocPartInfo _partInfo = new DocPartInfo();
                    _partInfo.partUri = _mainDocPackageParts.Uri;
                    _partInfo.partStream = _mainDocPackageParts.GetStream();
                    // partStream keeps its own stream for later hashing, while a second stream is
                    // consumed to read the raw XML text.
                    _partInfo.originalXml = GetStringFromStream(_mainDocPackageParts.GetStream());
                    _partInfo.isImage = false;
                    lstSignatureXML.Add(_partInfo);
                }
                else if (_mainDocPackageParts.Uri.OriginalString.Contains("/word/document.xml"))
                {
                    XmlDocument _docXML = new XmlDocument();
                    // A null resolver means no external DTDs or entities are fetched while the
                    // document part is loaded.
                    _docXML.XmlResolver = null;
                    _docXML.PreserveWhitespace = false;
                    Stream _docxStream = _mainDocPackageParts.GetStream();
                    _docXML.Load(_docxStream);
                    AscOSDKVerifyError _ascOSDKError = AscOSDKVerifyError.INVALID_SETUP_ID;
                    // A failed search closes the package and returns the search's own error code,
                    // which may be INVALID_SETUP_ID, SIGLINE_NOT_FOUND or
                    // INVALID_DOCUMENT_STRUCTURE.
                    if (!FindSignatureLine(_docXML, ref _ascOSDKError))
                    {
                        _logger.LogError("...... No SignatureLine Found");
                        _mainOfficePackage.Close();
                        _error = InternalError = _ascOSDKError;
                        return false;
                    }
                }
            }

            if (lstSignatureXML.Count <= 0)
            {
                _logger.LogError("...... No Signature(s) Found");
                _error = InternalError = AscOSDKVerifyError.NO_SIGNATURE_FOUND;
                return false;
            }

            if (_lstSigLines.Count <= 0)
            {
                _logger.LogError("...... No SignatureLine Found");
                _error = InternalError = AscOSDKVerifyError.NO_SIGNATURE_LINE_FOUND;
                return false;
            }

            _logger.LogMessage("...... Pasring SignatureLine(s) and Signature(s)");
            // Pairing is by substring: every signature part whose raw XML contains a line's
            // OfficeID produces an entry. With two lines whose ids both appear in a single part,
            // that part is shared by two entries.
            for (int i = 0; i < _lstSigLines.Count; i++)
            {
                var _signatureLine = _lstSigLines[i];
                bool _signatureFound = false;
                XmlNode _signatureNode = null;
                for (int j = 0; j < lstSignatureXML.Count; j++)
                {
                    DocPartInfo _partInfo = lstSignatureXML[j];
                    if (_partInfo.originalXml.Contains(_signatureLine.OfficeID))
                    {
                        _logger.LogMessage("...... Parsing " + _signatureLine.OfficeID);
                        SignatureCompositionDetails _signatureStrcut = new SignatureCompositionDetails();
                        _signatureStrcut.SetupID = _signatureLine.OfficeID;
                        _signatureStrcut.SignatureDocPartInfo = _partInfo;
                        _signatureStrcut.SignatureUri = _partInfo.partUri;
                        _signatureStrcut.SignatureXml = _partInfo.originalXml;
                        // Fills lstPackageObject with the part URIs and digests recorded in the
                        // signature's Manifest. VerifySignature later checks these against the
                        // current hashes.
                        ParsePackageObject(_signatureStrcut.SignatureXml, ref _signatureStrcut.lstPackageObject);
                        _signatureStrcut.SignaturLine = _signatureLine;


                        XmlDocument signatureXML = new XmlDocument();
                        signatureXML.XmlResolver = null;
                        try
                        {
                            _logger.LogMessage("...... finding Package Object");
                            signatureXML.LoadXml(_partInfo.originalXml);
                            // Index 1 assumes the XML declaration is node 0 and the Signature
                            // element is node 1. Any exception in this block is logged, and the
                            // entry is still added with the fields set so far.
                            var _signiteruRoot = signatureXML.ChildNodes[1];
                            for (int f = 0; f < _signiteruRoot.ChildNodes.Count; f++)
                            {
                                if (_signiteruRoot.ChildNodes[f].Name.Equals("Object"))
                                {
                                    var _tagObj = _signiteruRoot.ChildNodes[f];
                                    for (int e = 0; e < _tagObj.Attributes.Count; e++)
                                    {
                                        var _att = _tagObj.Attributes[e];
                                        // An Object is chosen when any of its attributes has the
                                        // value idPackageObject. The scan stops at the first such
                                        // Object.
                                        if (_att.InnerText.Equals("idPackageObject"))
                                        {
                                            _signatureFound = true;
                                            _signatureNode = _tagObj;
                                            break;
                                        }
                                    }
                                }
                                if (_signatureFound)
                                {
                                    break;
                                }
                            }

                            if (_signatureFound)
                            {
                                _logger.LogMessage("...... Extracting Signature details ");
                                // Fixed positions are used inside the package Object: child 0 is
                                // the Manifest and child 1 the SignatureProperties. The
                                // DigestMethod of the Manifest's first Reference selects the
                                // algorithm, read as its first attribute.
                                var _signatureProps = _signatureNode.ChildNodes[0];
                                var _signingTime = _signatureNode.ChildNodes[1];
                                var _signaturePropsSubNode = _signatureProps.ChildNodes[0];
                                XmlNode digestMethodtag = null;
                                for (int c = 0; c < _signaturePropsSubNode.ChildNodes.Count; c++)
                                {
                                    if (_signaturePropsSubNode.ChildNodes[c].Name.Equals("DigestMethod"))
                                    {
                                        digestMethodtag = _signaturePropsSubNode.ChildNodes[c];
                                    }
                                }
                                string _preferredHashAlgo = digestMethodtag.Attributes[0].InnerText;
                                HashAlgorithm _hashObject = GetHashAlgo(_preferredHashAlgo);
                                // Only the first signature to reach this point sets the shared
                                // algorithm. A later signature with a different DigestMethod still
                                // hashes its own part with its own algorithm, but the content
                                // parts are hashed with the first algorithm.
                                if (preferredHashAlgoObject == null)
                                {
                                    preferredHashAlgo = _preferredHashAlgo;
                                    preferredHashAlgoObject = _hashObject;
                                }
                                for (int s = 0; s < _signatureProps.ChildNodes.Count; s++)
                                {


                                    var _subNode = _signatureProps.ChildNodes[s];
                                    // The first attribute of each Reference is taken as its URI. A
                                    // URI carrying the signature content type points at another
                                    // signature part and is recorded as a counter-signature.
                                    var subNodeAttrib = _subNode.Attributes[0];
                                    if (
                                            (subNodeAttrib.InnerText.Contains("application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml"))
                                        )
                                    {
                                        string _counterSignUri = _subNode.Attributes[0].Value;
                                        // Strips the ContentType query so the value is a plain
                                        // part path. For example,
                                        // "/_xmlsignatures/sig2.xml?ContentType=…xmlsignature+xml"
                                        // becomes "/_xmlsignatures/sig2.xml", and
                                        // GetXmlPartStreaminString later finds it by substring.
                                        _counterSignUri = _counterSignUri.Replace(
                                        "?ContentType=application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml", "");
                                        _signatureStrcut.CounterSignatures.Add(_counterSignUri);
                                        // partStream is rewound before each read because it may
                                        // already have been read to its end for an earlier
                                        // reference.
                                        _partInfo.partStream.Position = 0;
                                        Byte[] _signatureContent = OfficeSigningSession.ReadStream(_partInfo.partStream);
                                        _signatureStrcut.SignaturePartHash = Convert.ToBase64String(_hashObject.ComputeHash(_signatureContent));
                                        _signatureStrcut.PreferredHashAlgo = _preferredHashAlgo;
                                    }
                                }
                                XmlNodeList signingTimeTags = _signingTime.ChildNodes;
                                XmlNode _signTimetag = signingTimeTags[0];
                                // The first SignatureProperty's InnerText joins the SignatureTime
                                // Format text and Value text. Removing the known format string
                                // leaves only the timestamp value.
                                string _signaturetime = _signTimetag.InnerText;
                                _signatureStrcut.SignatureCreationFormat = "YYYY-MM-DDThh:mm:ssTZD";
                                _signatureStrcut.SignatureCreationTime = _signaturetime.Replace("YYYY-MM-DDThh:mm:ssTZD", "");

                                // A signature with no counter-signature references gets its part
                                // hash here, so SignaturePartHash is set whenever the package
                                // Object was found.
                                if (_signatureStrcut.CounterSignatures.Count == 0)
                                {
                                    _partInfo.partStream.Position = 0;
                                    Byte[] _signatureContent = OfficeSigningSession.ReadStream(_partInfo.partStream);
                                    _signatureStrcut.SignaturePartHash = Convert.ToBase64String(_hashObject.ComputeHash(_signatureContent));
                                    _signatureStrcut.PreferredHashAlgo = _preferredHashAlgo;
                                }


                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogException(ex);
                        }

                        SignatureStructure.Add(_signatureStrcut);
                    }
                }
            }

            _logger.LogMessage("...... Processing Document Content");
            bool processed = ProcessDocumentContent();
            _logger.LogMessage("...... Document Parsing Completed");
            return processed;
        }

        /// <summary>
        /// Reads the Manifest of the idPackageObject Object into a list of relative part URIs with
        /// their recorded digests. Each Reference supplies its first attribute as the URI, keeping
        /// any "?ContentType=" query, and its InnerText as the digest. That text is the DigestValue
        /// when the DigestMethod and Transforms carry no text.
        /// </summary>
        private bool ParsePackageObject(string _sigXml, ref List<DocPartsVerificationDetails> packagepartDetails)
        {
            _logger.LogMessage("===== ParsePackageObject() called =====");
            XmlDocument signatureXML = new XmlDocument();
            signatureXML.XmlResolver = null;
            XmlNode _signatureNode = null;
            bool _signatureFound = false;
            try
            {
                signatureXML.LoadXml(_sigXml);
                var _signiteruRoot = signatureXML.ChildNodes[1];
                for (int f = 0; f < _signiteruRoot.ChildNodes.Count; f++)
                {
                    if (_signiteruRoot.ChildNodes[f].Name.Equals("Object"))
                    {
                        var _tagObj = _signiteruRoot.ChildNodes[f];
                        for (int e = 0; e < _tagObj.Attributes.Count; e++)
                        {
                            var _att = _tagObj.Attributes[e];
                            if (_att.InnerText.Equals("idPackageObject"))
                            {
                                _signatureFound = true;
                                _signatureNode = _tagObj;
                                break;
                            }
                        }
                    }
                    if (_signatureFound)
                    {
                        break;
                    }
                }

                if (!_signatureFound)
                {
                    _logger.LogError("...... Package Object not Found in Signature XML");
                    // On failure the caller's list reference is replaced with null and false is
                    // returned. VerifySignature treats that result as a missing signature.
                    packagepartDetails = null;
                    return false;
                }


                var _signatureProps = _signatureNode.ChildNodes[0];
                for (int t = 0; t < _signatureProps.ChildNodes.Count; t++)
                {
                    var _partProps = _signatureProps.ChildNodes[t];
                    DocPartsVerificationDetails _partInfo = new DocPartsVerificationDetails();
                    // The URI is built as relative, so a value such as
                    // "/word/document.xml?ContentType=…" is kept verbatim.
                    // GetValidationPartRefernce matches it by substring.
                    _partInfo.partUri = new Uri(_partProps.Attributes[0].Value, UriKind.Relative);
                    _partInfo.PartHash = _partProps.InnerText;
                    packagepartDetails.Add(_partInfo);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                packagepartDetails = null;
                return false;
            }
            _logger.LogMessage("...... Pasring Complete");
            return true;
        }

        /// <summary>
        /// Computes the current digest of every part whose URI contains /word/, /_xmlsignatures or
        /// _rels/.rels. Relationship parts are first filtered, rebuilt in sorted order and
        /// canonicalized before hashing. All other parts are hashed as raw bytes. Both use
        /// preferredHashAlgoObject. It returns true when at least one part was hashed and false on
        /// a relationships load error.
        /// </summary>
        private bool ProcessDocumentContent()
        {
            _logger.LogMessage("===== ProcessDocumentContent() called =====");
            foreach (System.IO.Packaging.PackagePart _mainDocPackageParts in _mainOfficePackage.GetParts())
            {
                if (
                    (_mainDocPackageParts.Uri.OriginalString.Contains("/word/")) ||
                    (_mainDocPackageParts.Uri.OriginalString.Contains("/_xmlsignatures")) ||
                    (_mainDocPackageParts.Uri.OriginalString.Contains("_rels/.rels"))
                   )
                {
                    if (_mainDocPackageParts.ContentType.Contains("application/vnd.openxmlformats-package.relationships+xml"))
                    {
                        DocPartsVerificationDetails _partInfo = new DocPartsVerificationDetails();
                        _partInfo.partUri = _mainDocPackageParts.Uri;
                        _partInfo.HashAlgo = preferredHashAlgo;
                        List<string> keptRelIds = new List<string>();
                        bool isDocumentRels = false;
                        bool isPackageRels = false;
                        // document.xml.rels is tested first. The package-level /_rels/.rels is
                        // recognized by the second test. Any other relationships part, such as
                        // origin.sigs.rels, falls through to the branch that keeps every
                        // relationship.
                        if (_mainDocPackageParts.Uri.OriginalString.Contains("document.xml.rels"))
                        {
                            isDocumentRels = true;
                        }
                        else if (_mainDocPackageParts.Uri.OriginalString.Contains("_rels/.rels"))
                        {
                            isPackageRels = true;
                        }
                        XmlDocument relsXmlDoc = new XmlDocument();
                        relsXmlDoc.XmlResolver = null;
                        relsXmlDoc.PreserveWhitespace = false;
                        Stream relsStream = _mainDocPackageParts.GetStream();
                        try
                        {
                            relsXmlDoc.Load(relsStream);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogException(ex);
                            return false;
                        }

                        string _relationID = "";
                        string _relationType = "";
                        string _relationTarget = "";
                        XmlNodeList relationRefTags = relsXmlDoc.DocumentElement.ChildNodes;

                        List<SortXmlNodes> _lstReltatoinsSorted = new List<SortXmlNodes>();
                        XmlElement _relationshipsRoot = relsXmlDoc.DocumentElement;
                        bool ignoreChild = false;
                        // Id, Type and Target are read before the element test, so each child of
                        // the root is expected to carry all three attributes.
                        for (int i = 0; i < relationRefTags.Count; i++)
                        {
                            var relationProps = relationRefTags[i];
                            _relationID = relationProps.Attributes.GetNamedItem("Id").Value;
                            _relationType = relationProps.Attributes.GetNamedItem("Type").Value;
                            _relationTarget = relationProps.Attributes.GetNamedItem("Target").Value;

                            if (isDocumentRels)
                            {

                                if (relationProps.NodeType == System.Xml.XmlNodeType.Element)
                                {
                                    // These relationship types are dropped from document.xml.rels
                                    // before hashing, and every other type is kept.
                                    if (_relationType.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml"))
                                    {
                                        ignoreChild = true;
                                    }
                                    else if (_relationType.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties"))
                                    {
                                        ignoreChild = true;
                                    }
                                    else if (_relationType.Contains("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties"))
                                    {
                                        ignoreChild = true;
                                    }
                                    else if (_relationType.Contains("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin"))
                                    {
                                        ignoreChild = true;
                                    }
                                    else if (_relationType.Contains("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail"))
                                    {
                                        ignoreChild = true;
                                    }
                                    else if (_relationType.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/presProps"))
                                    {
                                        ignoreChild = true;
                                    }
                                    else if (_relationType.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/viewProps"))
                                    {
                                        ignoreChild = true;
                                    }
                                    if (ignoreChild)
                                    {
                                        ignoreChild = false;
                                        _relationshipsRoot.RemoveChild(relationProps);
                                        // ChildNodes is a live list, so removing a node shifts
                                        // later nodes down by one. For example, with nodes [A, B,
                                        // C] where B is removed at i=1, i becomes 0, the loop
                                        // raises it back to 1, and C is read next instead of being
                                        // skipped.
                                        i--;
                                    }
                                    else
                                    {
                                        for (int re = 0; re < _lstSigLines.Count; re++)
                                        {

                                            // Links a signature line's image relationship id to
                                            // its target path.
                                            if (_lstSigLines[re].SigLineImageID.Equals(_relationID))
                                            {
                                                _lstSigLines[re].SigImageUri = _relationTarget;
                                            }
                                        }

                                        SortXmlNodes _reltation = new SortXmlNodes();
                                        _reltation._xmlNodeID = _relationID;
                                        _reltation._xmlNodeTarget = _relationTarget;
                                        _reltation._xmlNodeType = _relationType;
                                        _reltation._xmlNodeStr = relationProps.OuterXml;
                                        _lstReltatoinsSorted.Add(_reltation);
                                        keptRelIds.Add(_relationID);
                                    }
                                }
                            }
                            else if (isPackageRels)
                            {
                                // In the package-level .rels, only the officeDocument relationship
                                // is kept for hashing.
                                if (_relationType.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"))
                                {
                                    SortXmlNodes _reltation = new SortXmlNodes();
                                    _reltation._xmlNodeID = _relationID;
                                    _reltation._xmlNodeTarget = _relationTarget;
                                    _reltation._xmlNodeType = _relationType;
                                    _reltation._xmlNodeStr = relationProps.OuterXml;
                                    _lstReltatoinsSorted.Add(_reltation);
                                    keptRelIds.Add(_relationID);
                                }
                            }
                            else
                            {
                                SortXmlNodes _reltation = new SortXmlNodes();
                                _reltation._xmlNodeID = _relationID;
                                _reltation._xmlNodeTarget = _relationTarget;
                                _reltation._xmlNodeType = _relationType;
                                _reltation._xmlNodeStr = relationProps.OuterXml;
                                _lstReltatoinsSorted.Add(_reltation);
                                keptRelIds.Add(_relationID);
                            }
                        }
                        // Clears the root and rebuilds it from the kept relationships, ordered by
                        // the comparison SortXmlNodes defines. Each relationship is written with
                        // Id, Target, Type and an explicit TargetMode.
                        relsXmlDoc.DocumentElement.RemoveAll();
                        _lstReltatoinsSorted.Sort();
                        for (int s = 0; s < _lstReltatoinsSorted.Count; s++)
                        {
                            XmlElement sortRel = relsXmlDoc.CreateElement("Relationship",
                            "http://schemas.openxmlformats.org/package/2006/relationships");
                            sortRel.SetAttribute("Id", _lstReltatoinsSorted[s]._xmlNodeID);
                            sortRel.SetAttribute("Target", _lstReltatoinsSorted[s]._xmlNodeTarget);
                            sortRel.SetAttribute("Type", _lstReltatoinsSorted[s]._xmlNodeType);
                            // Hyperlink relationships get TargetMode External. Every other
                            // relationship is written as Internal, even when the source omitted
                            // TargetMode.
                            if (_lstReltatoinsSorted[s]._xmlNodeType.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink"))
                            {
                                sortRel.SetAttribute("TargetMode", "External");
                            }
                            else
                                sortRel.SetAttribute("TargetMode", "Internal");
                            relsXmlDoc.DocumentElement.AppendChild(sortRel);
                        }


                        // Canonical XML 1.0 without comments, as defined by the W3C transform. The
                        // digest is taken over the canonical form of the rebuilt document, not
                        // over the stored bytes.
                        XmlDsigC14NTransform _canonicalTransform = new XmlDsigC14NTransform(false);
                        _canonicalTransform.LoadInput(relsXmlDoc);
                        _partInfo.PartHash = Convert.ToBase64String(_canonicalTransform.GetDigestedOutput(preferredHashAlgoObject));
                        _partInfo.HashAlgo = preferredHashAlgo;
                        lstPartsHashINfo.Add(_partInfo);
                    }
                    else
                    {
                        DocPartsVerificationDetails _partInfo = new DocPartsVerificationDetails();
                        _partInfo.partUri = _mainDocPackageParts.Uri;
                        _partInfo.HashAlgo = preferredHashAlgo;
                        Stream _ws = _mainDocPackageParts.GetStream();
                        // Non-relationship parts, including the signature parts themselves, are
                        // hashed over their stored bytes.
                        Byte[] _binData = OfficeSigningSession.ReadStream(_ws);
                        _partInfo.PartHash = Convert.ToBase64String(preferredHashAlgoObject.ComputeHash(_binData));

                        lstPartsHashINfo.Add(_partInfo);
                    }
                }

            }
            _logger.LogMessage("...... Document Parts Hashes has been computed at current time" + DateTime.Now.ToString());

            if (lstPartsHashINfo.Count > 0)
            {
                return true;
            }

            return false;
        }

        private string GetSHAAlgorithm(string algoStr)
        {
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
            else
                //Default is SHA1
                return "SHA1";
        }

        /// <summary>
        /// Only the first signature entry whose XML contains setupID as a substring is checked, and
        /// its result is final. On success SignatureXml receives that XML. On failure SignatureXml
        /// becomes empty and hashMisMatchPart names the part that failed. When no entry matches,
        /// both ref arguments are left unchanged.
        /// </summary>
        public AscOSDKVerifyError Verify(string setupID, ref string SignatureXml, ref string hashMisMatchPart)
        {
            _logger.LogMessage("====== Verify() called with SetupID:" + setupID);
            for (int i = 0; i < this.SignatureStructure.Count; i++)
            {
                string _xml = this.SignatureStructure[i].SignatureXml;
                if (_xml.Contains(setupID))
                {
                    if (VerifySignature(SignatureStructure[i], ref hashMisMatchPart))
                    {
                        _logger.LogMessage("..... Signature has been verified successfully");
                        SignatureXml = _xml;
                        return AscOSDKVerifyError.SUCCESSFULL_VERIFICATION;
                    }
                    else
                    {
                        _logger.LogMessage("..... Signature Invalid,Document has been altered or modified");
                        SignatureXml = "";
                        return AscOSDKVerifyError.DOCUMENT_CORRUPTED;
                    }
                }

            }
            _logger.LogMessage("...... No Signature Found for SetupID:" + setupID);
            return AscOSDKVerifyError.NO_SIGNATURE_FOUND;
        }
        /// <summary>
        /// Returns the re-serialized XML of the first part whose URI contains partUri, with
        /// insignificant whitespace dropped, or null when no part matches. A null result makes
        /// ParsePackageObject fail, and VerifySignature reports that as not found.
        /// </summary>
        private string GetXmlPartStreaminString(string partUri)
        {
            foreach (System.IO.Packaging.PackagePart _mainDocPackageParts in _mainOfficePackage.GetParts())
            {
                if (_mainDocPackageParts.Uri.OriginalString.Contains(partUri))
                {
                    XmlDocument _docXML = new XmlDocument();
                    _docXML.XmlResolver = null;
                    _docXML.PreserveWhitespace = false;
                    Stream _docxStream = _mainDocPackageParts.GetStream();
                    _docXML.Load(_docxStream);
                    return _docXML.OuterXml;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks each counter-signature and then the main signature. Each check confirms that the
        /// XML signature value verifies and that every part digest it records equals the current
        /// digest. The first failure returns false. hashMissMatchPart then names the failing part,
        /// prefixed with "&lt;counter-signature uri&gt;: " for counter-signatures. Success sets it
        /// to empty.
        /// </summary>
        bool VerifySignature(SignatureCompositionDetails signatureObj, ref string hashMissMatchPart)
        {
            _logger.LogMessage("===== VerifySignature() called =====");
            if (signatureObj.CounterSignatureCount() > 0)
            {
                _logger.LogMessage("...... Verifying Counter-Signature:");
                for (int i = 0; i < signatureObj.CounterSignatureCount(); i++)
                {
                    _logger.LogMessage("...... Loading n Parsing " + signatureObj.CounterSignatures[i]);
                    List<DocPartsVerificationDetails> _packageParts = new List<DocPartsVerificationDetails>();
                    string _signatureXML = GetXmlPartStreaminString(signatureObj.CounterSignatures[i]);
                    if (ParsePackageObject(_signatureXML, ref _packageParts))
                    {
                        // The signature value is checked on the raw text kept in lstSignatureXML,
                        // not the re-serialized form. Dropping whitespace would change the
                        // canonical SignedInfo that the signature value covers.
                        string _rawCounterXml = null;
                        for (int k = 0; k < lstSignatureXML.Count; k++)
                        {
                            if (lstSignatureXML[k].partUri.OriginalString.Contains(signatureObj.CounterSignatures[i]))
                            {
                                _rawCounterXml = lstSignatureXML[k].originalXml;
                                break;
                            }
                        }
                        if (!CheckXmlSignature(_rawCounterXml, _logger))
                        {
                            hashMissMatchPart = signatureObj.CounterSignatures[i];
                            _logger.LogError("...... XML Signature value of " + signatureObj.CounterSignatures[i] + " is invalid");
                            return false;
                        }

                        for (int j = 0; j < _packageParts.Count; j++)
                        {
                            DocPartsVerificationDetails _part = _packageParts[j];
                            // A recorded part with no current hash entry fails verification. This
                            // happens when a signed part has been removed or renamed.
                            DocPartsVerificationDetails _currentPart = GetValidationPartRefernce(_part.partUri);
                            if (_currentPart == null)
                            {
                                hashMissMatchPart = signatureObj.CounterSignatures[i] + ": " + _part.partUri.OriginalString;
                                _logger.LogError("...... unable to find following part,Document Corrupted :" + _part.partUri.OriginalString);
                                return false;
                            }
                            // origin.sigs.rels must exist, but its recorded digest is not
                            // compared.
                            if (!_currentPart.partUri.OriginalString.Contains("/_xmlsignatures/_rels/origin.sigs.rels"))
                            {
                                if (!_currentPart.PartHash.Equals(_part.PartHash))
                                {
                                    hashMissMatchPart = signatureObj.CounterSignatures[i] + ": " + _currentPart.partUri.OriginalString;
                                    _logger.LogError("...... Document has been Modified,Hash Mismatch for the Part" + _currentPart.partUri.OriginalString);
                                    return false;
                                }
                            }

                        }
                    }
                    else
                    {
                        hashMissMatchPart = signatureObj.CounterSignatures[i] + " not found";
                        _logger.LogError("...... XML Signature for " + signatureObj.CounterSignatures[i] + "  not found,Document Corrupted");
                        return false;
                    }
                    _logger.LogMessage("...... Signature Successfully Verified");
                    _packageParts.Clear();

                }
            }
            _logger.LogMessage("...... Verifyig Main Signature with SetupID:" + signatureObj.SetupID);
            // The main signature's raw XML is checked after all counter-signatures pass.
            if (!CheckXmlSignature(signatureObj.SignatureXml, _logger))
            {
                hashMissMatchPart = signatureObj.SignatureUri.OriginalString;
                _logger.LogError("...... XML Signature value is invalid for SetupID:" + signatureObj.SetupID);
                return false;
            }
            for (int i = 0; i < signatureObj.lstPackageObject.Count; i++)
            {
                DocPartsVerificationDetails _part = signatureObj.lstPackageObject[i];
                DocPartsVerificationDetails _currentPart = GetValidationPartRefernce(_part.partUri);
                if (_currentPart == null)
                {
                    hashMissMatchPart = _part.partUri.OriginalString;
                    _logger.LogError("...... unable to find following part,Document Corrupted :" + _part.partUri.OriginalString);
                    return false;
                }
                if (!_currentPart.partUri.OriginalString.Contains("/_xmlsignatures/_rels/origin.sigs.rels"))
                {
                    if (!_currentPart.PartHash.Equals(_part.PartHash))
                    {
                        hashMissMatchPart = _currentPart.partUri.OriginalString;
                        _logger.LogError("...... Document has been Modified,Hash Mismatch for the Part" + _currentPart.partUri.OriginalString);
                        return false;
                    }
                }

            }

            hashMissMatchPart = "";
            _logger.LogMessage("...... Signature successfully verified");
            return true;
        }

        /// <summary>
        /// Returns true only when the text parses, contains exactly one ds:Signature element, and
        /// SignedXml.CheckSignature succeeds. That check uses the key carried in the signature's
        /// own KeyInfo. Null or empty input, zero or several Signature elements, and any exception
        /// all give false, and exceptions are logged through the given logger.
        /// </summary>
        internal static bool CheckXmlSignature(string signatureXml, Logger logger)
        {
            if (string.IsNullOrEmpty(signatureXml))
            {
                return false;
            }
            try
            {
                XmlDocument _sigDoc = new XmlDocument();
                _sigDoc.XmlResolver = null;
                // Whitespace is preserved so the signed content canonicalizes exactly as it was
                // signed.
                _sigDoc.PreserveWhitespace = true;
                _sigDoc.LoadXml(signatureXml);
                XmlNodeList _sigNodes = _sigDoc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
                if (_sigNodes.Count != 1)
                {
                    return false;
                }
                SignedXml _signedXml = new SignedXml(_sigDoc);
                _signedXml.LoadXml((XmlElement)_sigNodes[0]);
                return _signedXml.CheckSignature();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the first current hash entry whose URI is a substring of the recorded URI, or
        /// null. For example, the recorded "/word/document.xml?ContentType=…" matches the current
        /// "/word/document.xml". Entries are in package enumeration order, so the first substring
        /// hit wins.
        /// </summary>
        private DocPartsVerificationDetails GetValidationPartRefernce(Uri uri)
        {
            for (int i = 0; i < lstPartsHashINfo.Count; i++)
            {
                if (uri.OriginalString.Contains(lstPartsHashINfo[i].partUri.OriginalString))
                {
                    return lstPartsHashINfo[i];
                }

            }
            return null;
        }

        /// <summary>
        /// Ends the session. _mainOfficePackage is dereferenced directly, so a package must still
        /// be open. The temp file is deleted after the package closes, the shared lists are
        /// emptied, and the logger is closed after its final message.
        /// </summary>
        public void CloseSession()
        {
            _mainOfficePackage.Close();
            _mainOfficePackage = null;
            if (_tempFileName != null)
            {
                System.IO.File.Delete(_tempFileName);
            }
            lstSignatureXML.Clear();
            _lstSigLines.Clear();
            lstPartsHashINfo.Clear();
            lstSignatureXML.Clear();
            SignatureStructure.Clear();
            _logger.LogMessage("Session successfully closed");
            _logger.Close();
        }
    }
}
