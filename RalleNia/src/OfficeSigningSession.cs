/*
 * Builds an Office package XML signature and embeds it in steps that share state through the
 * session's fields. SetSigLineSettings must succeed before Start, which reads the package from the
 * constructor bytes, builds the signature document and keeps it with the canonical SignedInfo and
 * the signer certificate. IntegrateSignatureBytes needs that kept document, checks the supplied
 * value against the certificate and returns the finished XML, which IntegrateSignedXML adds to a
 * fresh copy of the original bytes. The constructor bytes are only read, and each step that
 * returns false leaves a text in ErrorDescription.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Numerics;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace RalleNia
{
    /// <summary>
    /// Signs a signature line of a Word or Excel package with a locally computed hash:
    /// Start lays out the signature (_xmlsignatures/sigN.xml: idPackageObject manifest of the part digests and signing time,
    /// idOfficeObject with the signature line setup id, XAdES signed properties) and gives the hash of its SignedInfo,
    /// IntegrateSignatureBytes puts the signature value made by the signer into it and
    /// IntegrateSignedXML writes the signature part into the package.
    /// Parts are digested as OfficeSigningWORDVerification / OfficeSigningExcelVerification recompute them.
    /// </summary>
    public class OfficeSigningSession
    {
        /// <summary>
        /// Each member's numeric value indexes a row of HashAlgos, so the two orders must match:
        /// ASC_die_SHA256 is 1 and picks the SHA256 row.
        /// </summary>
        public enum AscHashingAlgo { ASC_die_SHA1, ASC_die_SHA256, ASC_die_SHA384, ASC_die_SHA512 }

        public enum DocumentFormat { DOCUMENT_WORD, DOCUMENT_EXCEL }

        // hash name, digest method and signature method of each AscHashingAlgo
        private static readonly string[,] HashAlgos = {
            { "SHA1", "http://www.w3.org/2000/09/xmldsig#sha1", "http://www.w3.org/2000/09/xmldsig#rsa-sha1" },
            { "SHA256", "http://www.w3.org/2001/04/xmlenc#sha256", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" },
            { "SHA384", "http://www.w3.org/2001/04/xmldsig-more#sha384", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384" },
            { "SHA512", "http://www.w3.org/2001/04/xmlenc#sha512", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512" } };

        // relationships of the main part that the signature leaves out (the verifiers leave out the same)
        private static readonly string[] ExcludedRelTypes = {
            "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml",
            "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties",
            "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties",
            "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin",
            "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail",
            "http://schemas.openxmlformats.org/officeDocument/2006/relationships/presProps",
            "http://schemas.openxmlformats.org/officeDocument/2006/relationships/viewProps" };

        private const string MDSSI = "http://schemas.openxmlformats.org/package/2006/digital-signature";
        private const string XADES = "http://uri.etsi.org/01903/v1.3.2#";
        /// <summary>
        /// Start matches this type to find existing signatures when countersigning;
        /// IntegrateSignedXML gives it to the new part.
        /// </summary>
        private const string SIGNATURE_CONTENT_TYPE = "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml";
        private const string ORIGIN_REL = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin";

        /// <summary>
        /// The unsigned package as given; Start and IntegrateSignedXML each open their own stream
        /// over it.
        /// </summary>
        private byte[] _docBytes;
        private string _setupId, _signatureText, _signatureComments, _countryName;
        private bool _counterSign;
        private byte[] _signingImage;
        private X509Certificate2 _signerCert;
        /// <summary>
        /// Set only at the end of a successful Start; while it is null, IntegrateSignatureBytes
        /// refuses to run.
        /// </summary>
        private XmlDocument _signatureDoc;
        private byte[] _signedInfoBytes;

        /// <summary>
        /// Set on each false return and never cleared on success, so it is meaningful only right
        /// after a call returns false.
        /// </summary>
        public string ErrorDescription { get; private set; }

        public OfficeSigningSession(byte[] doc)
        {
            _docBytes = doc;
        }

        /// <param name="counterSign">the signature also covers the signatures already in the package</param>
        /// <param name="countryName">signature production place, left out when empty</param>
        public bool SetSigLineSettings(string setupId, string signatureText, string signatureComments, bool counterSign, string countryName)
        {
            // Only the setup id is checked; text and comments may be null and become empty
            // elements, and a null country is left out.
            if (string.IsNullOrEmpty(setupId))
            {
                ErrorDescription = "Setup id is required";
                return false;
            }
            _setupId = setupId;
            _signatureText = signatureText;
            _signatureComments = signatureComments;
            _counterSign = counterSign;
            _countryName = countryName;
            return true;
        }

        public void SetSigningImage(byte[] image)
        {
            _signingImage = image;
        }

        /// <summary>
        /// Lays out the signature of the signature line and gives the digest of its canonical SignedInfo
        /// </summary>
        public bool Start(DocumentFormat format, AscHashingAlgo algo, X509Certificate2 signerCert, out byte[] hash)
        {
            hash = null;
            if (_setupId == null || signerCert == null)
            {
                ErrorDescription = _setupId == null ? "Signature line settings are not set" : "Signer certificate is required";
                return false;
            }
            _signerCert = signerCert;
            int a = (int)algo;
            // Row a of HashAlgos gives the name for HashAlgorithm.Create and, further down, the
            // digest and signature method URIs, so every digest and the final hash use one
            // algorithm.
            HashAlgorithm _hashAlgo = HashAlgorithm.Create(HashAlgos[a, 0]);
            bool _word = format == DocumentFormat.DOCUMENT_WORD;
            string _folder = _word ? "/word/" : "/xl/";
            string _mainRels = _word ? "document.xml.rels" : "workbook.xml.rels";
            // For Excel this is a prefix: any part whose name starts with /xl/drawings/vmlDrawing,
            // such as vmlDrawing1.vml, is searched for the setup id.
            string _sigLinePart = _word ? "/word/document.xml" : "/xl/drawings/vmlDrawing";
            // One UTC time with a Z suffix, written both as mdssi:Value and as xd:SigningTime; the
            // invariant culture keeps the digits and separators fixed.
            string _time = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);

            XmlDocument _doc = new XmlDocument();
            _doc.AppendChild(_doc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            XmlElement _signature = Add(_doc, "Signature");
            _signature.SetAttribute("Id", "idPackageSignature");
            // Empty placeholder that IntegrateSignatureBytes fills; the SignedInfo prepended later
            // goes in front of it.
            Add(_signature, "SignatureValue");
            Add(Add(Add(_signature, "KeyInfo"), "X509Data"), "X509Certificate", Convert.ToBase64String(signerCert.RawData));

            XmlElement _packageObject = Add(_signature, "Object");
            _packageObject.SetAttribute("Id", "idPackageObject");
            XmlElement _manifest = Add(_packageObject, "Manifest");
            bool _sigLineFound = false;
            // Opened read-only over a new stream on the bytes, so the constructor array is not
            // changed here.
            using (Package _package = Package.Open(new MemoryStream(_docBytes), FileMode.Open, FileAccess.Read))
            {
                foreach (PackagePart _part in _package.GetParts())
                {
                    string _uri = _part.Uri.OriginalString;
                    // Checked before the filter below, so a match counts even in a part the
                    // manifest leaves out; the setup id is searched as plain UTF-8 text anywhere
                    // in the part.
                    if (_uri.StartsWith(_sigLinePart) && Encoding.UTF8.GetString(ReadPart(_part)).Contains(_setupId))
                    {
                        _sigLineFound = true;
                    }
                    bool _isSignature = _part.ContentType.Contains(SIGNATURE_CONTENT_TYPE);
                    // Kept are the parts under the format's folder, its own _rels parts included,
                    // the package relationships and, when countersigning, existing signature
                    // parts; a part such as /docProps/core.xml is skipped.
                    if (!(_uri.StartsWith(_folder) || _uri.Equals("/_rels/.rels") || (_counterSign && _isSignature)))
                    {
                        continue;
                    }
                    XmlElement _reference = Add(_manifest, "Reference");
                    _reference.SetAttribute("URI", _uri + "?ContentType=" + _part.ContentType);
                    byte[] _digest;
                    // A relationship part's digest covers its filtered and rebuilt form, not the
                    // stored bytes; the two transforms record how to redo that.
                    if (_part.ContentType.Contains("application/vnd.openxmlformats-package.relationships+xml"))
                    {
                        XmlElement _transforms = Add(_reference, "Transforms");
                        XmlElement _relTransform = Add(_transforms, "Transform");
                        _relTransform.SetAttribute("Algorithm", "http://schemas.openxmlformats.org/package/2006/RelationshipTransform");
                        Add(_transforms, "Transform").SetAttribute("Algorithm", SignedXml.XmlDsigC14NTransformUrl);
                        // The main rels test is a substring test on the URI, matching
                        // /word/_rels/document.xml.rels for Word.
                        _digest = RelationshipsDigest(_part, _uri.Contains(_mainRels), _relTransform, _hashAlgo);
                    }
                    else
                    {
                        // Other parts are hashed byte for byte, so any change to a kept part after
                        // signing breaks its reference.
                        _digest = _hashAlgo.ComputeHash(ReadPart(_part));
                    }
                    Add(_reference, "DigestMethod").SetAttribute("Algorithm", HashAlgos[a, 1]);
                    Add(_reference, "DigestValue", Convert.ToBase64String(_digest));
                }
            }
            // Tested only after every part has been read; on failure hash stays null.
            if (!_sigLineFound)
            {
                ErrorDescription = "Signature line " + _setupId + " not found in the document";
                return false;
            }
            // The time property sits inside idPackageObject, so that object's reference digest
            // covers the signing time.
            XmlElement _timeProperty = Add(Add(_packageObject, "SignatureProperties"), "SignatureProperty");
            _timeProperty.SetAttribute("Id", "idSignatureTime");
            _timeProperty.SetAttribute("Target", "#idPackageSignature");
            XmlElement _signatureTime = Add(_timeProperty, "mdssi:SignatureTime", null, MDSSI);
            Add(_signatureTime, "mdssi:Format", "YYYY-MM-DDThh:mm:ssTZD", MDSSI);
            Add(_signatureTime, "mdssi:Value", _time, MDSSI);

            XmlElement _officeObject = Add(_signature, "Object");
            _officeObject.SetAttribute("Id", "idOfficeObject");
            XmlElement _officeProperty = Add(Add(_officeObject, "SignatureProperties"), "SignatureProperty");
            _officeProperty.SetAttribute("Id", "idOfficeV1Details");
            _officeProperty.SetAttribute("Target", "#idPackageSignature");
            XmlElement _info = Add(_officeProperty, "SignatureInfoV1", null, "http://schemas.microsoft.com/office/2006/digsig");
            // Name and value pairs read two at a time by the loop below; a null value, such as a
            // missing image, gives an empty element, and an odd length would make the loop read
            // past the end.
            string[] _infoValues = { "SetupID", _setupId, "SignatureText", _signatureText, "SignatureImage", _signingImage == null ? null : Convert.ToBase64String(_signingImage),
                "SignatureComments", _signatureComments, "WindowsVersion", "6.1", "OfficeVersion", "16.0", "ApplicationVersion", "16.0", "Monitors", "1",
                "HorizontalResolution", "1920", "VerticalResolution", "1080", "ColorDepth", "32", "SignatureProviderId", "{00000000-0000-0000-0000-000000000000}",
                "SignatureProviderUrl", null, "SignatureProviderDetails", "9", "SignatureType", "2" };
            for (int i = 0; i < _infoValues.Length; i += 2)
            {
                // Every element takes the namespace of SignatureInfoV1 itself, so the names need
                // no prefix.
                Add(_info, _infoValues[i], _infoValues[i + 1], _info.NamespaceURI);
            }

            XmlElement _qualifying = Add(Add(_signature, "Object"), "xd:QualifyingProperties", null, XADES);
            _qualifying.SetAttribute("Target", "#idPackageSignature");
            XmlElement _signedProperties = Add(_qualifying, "xd:SignedProperties", null, XADES);
            _signedProperties.SetAttribute("Id", "idSignedProperties");
            XmlElement _sigProps = Add(_signedProperties, "xd:SignedSignatureProperties", null, XADES);
            Add(_sigProps, "xd:SigningTime", _time, XADES);
            XmlElement _cert = Add(Add(_sigProps, "xd:SigningCertificate", null, XADES), "xd:Cert", null, XADES);
            XmlElement _certDigest = Add(_cert, "xd:CertDigest", null, XADES);
            Add(_certDigest, "DigestMethod").SetAttribute("Algorithm", HashAlgos[a, 1]);
            // CertDigest hashes the DER bytes of the certificate with the same algorithm as the
            // rest.
            Add(_certDigest, "DigestValue", Convert.ToBase64String(_hashAlgo.ComputeHash(signerCert.RawData)));
            XmlElement _issuerSerial = Add(_cert, "xd:IssuerSerial", null, XADES);
            Add(_issuerSerial, "X509IssuerName", signerCert.Issuer);
            byte[] _serial = signerCert.GetSerialNumber(); // little-endian
            // Appends a zero byte so BigInteger, which reads little-endian two's complement, sees
            // a positive value: the single byte 0x80 reads as -128, and with the extra 0x00 as
            // 128.
            Array.Resize(ref _serial, _serial.Length + 1);
            Add(_issuerSerial, "X509SerialNumber", new BigInteger(_serial).ToString());
            Add(Add(_sigProps, "xd:SignaturePolicyIdentifier", null, XADES), "xd:SignaturePolicyImplied", null, XADES);
            if (!string.IsNullOrEmpty(_countryName))
            {
                Add(Add(_sigProps, "xd:SignatureProductionPlace", null, XADES), "xd:CountryName", _countryName, XADES);
            }

            // SignedXml digests the three objects in place; the HMAC only lets it finish, the signature value comes from the signer
            SignedXml _signedXml = new SignedXml(_doc);
            // Only these three objects are referenced from SignedInfo; the package parts are
            // reached through the manifest inside idPackageObject.
            foreach (string _id in new[] { "idPackageObject", "idOfficeObject", "idSignedProperties" })
            {
                Reference _ref = new Reference("#" + _id);
                _ref.DigestMethod = HashAlgos[a, 1];
                if (_id == "idSignedProperties")
                {
                    _ref.Type = "http://uri.etsi.org/01903#SignedProperties";
                    // SignedProperties is canonicalized before its digest is taken; the two Object
                    // references get no transforms.
                    _ref.AddTransform(new XmlDsigC14NTransform());
                }
                else
                {
                    _ref.Type = "http://www.w3.org/2000/09/xmldsig#Object";
                }
                _signedXml.AddReference(_ref);
            }
            // ComputeSignature resolves the Id references within _doc and fills in their
            // DigestValues; the keyed hash value it also computes is never copied into _doc.
            _signedXml.ComputeSignature(new HMACSHA256(new byte[32]));
            // Set after ComputeSignature, which fills in the HMAC method for a keyed hash, so
            // SignedInfo names the RSA method from the chosen row.
            _signedXml.SignedInfo.SignatureMethod = HashAlgos[a, 2];
            // Makes SignedInfo the first child of Signature, which FirstChild below relies on.
            _signature.PrependChild(_doc.ImportNode(_signedXml.SignedInfo.GetXml(), true));

            XmlDocument _signedInfoDoc = new XmlDocument();
            _signedInfoDoc.PreserveWhitespace = true;
            // SignedInfo is reparsed as a document of its own, with whitespace kept, and
            // canonicalized with inclusive C14N without comments; the hash of these bytes is what
            // the signer signs.
            _signedInfoDoc.LoadXml(_signature.FirstChild.OuterXml);
            XmlDsigC14NTransform _c14n = new XmlDsigC14NTransform(false);
            _c14n.LoadInput(_signedInfoDoc);
            _signedInfoBytes = ((MemoryStream)_c14n.GetOutput(typeof(Stream))).ToArray();
            hash = _hashAlgo.ComputeHash(_signedInfoBytes);
            // Stored only once every step has succeeded.
            _signatureDoc = _doc;
            return true;
        }

        /// <summary>
        /// The canonical SignedInfo, for a signer that hashes it itself
        /// </summary>
        public byte[] GetSignedInfoElement()
        {
            return _signedInfoBytes;
        }

        /// <summary>
        /// Puts the signature value into the signature and gives the signature XML; fails when the value does not match the signer certificate
        /// </summary>
        public bool IntegrateSignatureBytes(byte[] signature, ref string xmlSignature)
        {
            if (_signatureDoc == null)
            {
                ErrorDescription = "Start has not been called";
                return false;
            }
            XmlElement _signature = _signatureDoc.DocumentElement;
            // Replaces any earlier value, so a failed check can be retried with new bytes without
            // running Start again.
            _signature["SignatureValue"].InnerText = Convert.ToBase64String(signature);
            SignedXml _signedXml = new SignedXml(_signatureDoc);
            _signedXml.LoadXml(_signature);
            // Passing true checks only the signature value and the references against the
            // certificate's public key; the certificate itself is not validated.
            if (!_signedXml.CheckSignature(_signerCert, true))
            {
                ErrorDescription = "Signature value does not match the signer certificate";
                return false;
            }
            // The whole document, XML declaration included; after a failure the rejected value
            // stays in the session document.
            xmlSignature = _signatureDoc.OuterXml;
            return true;
        }

        /// <summary>
        /// Adds the signature XML to the package as _xmlsignatures/sigN.xml under the digital signature origin
        /// </summary>
        public bool IntegrateSignedXML(string xml, out byte[] signedDoc)
        {
            // An expandable copy: a MemoryStream built directly on the array could not grow when
            // the package adds parts.
            MemoryStream _stream = new MemoryStream();
            _stream.Write(_docBytes, 0, _docBytes.Length);
            using (Package _package = Package.Open(_stream, FileMode.Open, FileAccess.ReadWrite))
            {
                Uri _originUri = new Uri("/_xmlsignatures/origin.sigs", UriKind.Relative);
                // this also loads the package relationships before one is added (Mono would otherwise read the rels part it has just created)
                foreach (PackageRelationship _rel in _package.GetRelationshipsByType(ORIGIN_REL))
                {
                    // The target is resolved against the relationship's source; with several
                    // origin relationships the last one wins.
                    _originUri = PackUriHelper.ResolvePartUri(_rel.SourceUri, _rel.TargetUri);
                }
                // A new origin part also gets the package relationship; an existing one is reused,
                // so signatures share one origin.
                if (!_package.PartExists(_originUri))
                {
                    _package.CreatePart(_originUri, "application/vnd.openxmlformats-package.digital-signature-origin");
                    _package.CreateRelationship(_originUri, TargetMode.Internal, ORIGIN_REL);
                }
                // First free number: with sig1.xml and sig2.xml present, n ends at 3 and sig3.xml
                // is created.
                int n = 1;
                while (_package.PartExists(new Uri("/_xmlsignatures/sig" + n + ".xml", UriKind.Relative)))
                {
                    n++;
                }
                Uri _sigUri = new Uri("/_xmlsignatures/sig" + n + ".xml", UriKind.Relative);
                PackagePart _sigPart = _package.CreatePart(_sigUri, SIGNATURE_CONTENT_TYPE);
                // UTF-8 without a byte order mark, matching the UTF-8 declaration that Start
                // writes.
                byte[] _xmlBytes = new UTF8Encoding(false).GetBytes(xml);
                using (Stream _s = _sigPart.GetStream())
                {
                    _s.Write(_xmlBytes, 0, _xmlBytes.Length);
                }
                // Links the origin part to the new signature part, so the signature can be found
                // from the package relationships.
                _package.GetPart(_originUri).CreateRelationship(_sigUri, TargetMode.Internal,
                    "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
            }
            // Read after the using block, because disposing the package writes its changes into
            // the stream; the method either returns true or throws.
            signedDoc = _stream.ToArray();
            return true;
        }

        /// <summary>
        /// Digest of a relationship part after the relationship transform as the verifiers apply it:
        /// the main part's rels lose the excluded types, the package rels keep only the main part, the rest keep all;
        /// sorted by Id, TargetMode made explicit, canonicalized. The kept Ids go into the manifest transform.
        /// </summary>
        private byte[] RelationshipsDigest(PackagePart part, bool isMainRels, XmlElement relTransform, HashAlgorithm hashAlgo)
        {
            XmlDocument _relsDoc = new XmlDocument();
            // External resolution is off, so loading the part fetches nothing.
            _relsDoc.XmlResolver = null;
            _relsDoc.Load(new MemoryStream(ReadPart(part)));
            // Only the package root rels match, since /word/_rels/document.xml.rels does not
            // contain _rels/.rels.
            bool _isPackageRels = !isMainRels && part.Uri.OriginalString.Contains("_rels/.rels");
            List<SortXmlNodes> _kept = new List<SortXmlNodes>();
            foreach (XmlNode _rel in _relsDoc.DocumentElement.ChildNodes)
            {
                string _type = _rel.Attributes.GetNamedItem("Type").Value;
                // Type tests are substring tests; a relationship missing Type, Id or Target throws
                // here or just below.
                if ((isMainRels && Array.Exists(ExcludedRelTypes, t => _type.Contains(t))) ||
                    (_isPackageRels && !_type.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument")))
                {
                    continue;
                }
                SortXmlNodes _node = new SortXmlNodes();
                _node._xmlNodeID = _rel.Attributes.GetNamedItem("Id").Value;
                _node._xmlNodeTarget = _rel.Attributes.GetNamedItem("Target").Value;
                _node._xmlNodeType = _type;
                _node._xmlNodeStr = _rel.OuterXml;
                _kept.Add(_node);
            }
            // Clears the stored relationships so only the filtered, rebuilt ones are
            // canonicalized.
            _relsDoc.DocumentElement.RemoveAll();
            // Ordered by the SortXmlNodes comparison; the manifest transform lists the Ids in this
            // same order.
            _kept.Sort();
            foreach (SortXmlNodes _node in _kept)
            {
                XmlElement _sortRel = _relsDoc.CreateElement("Relationship", "http://schemas.openxmlformats.org/package/2006/relationships");
                _sortRel.SetAttribute("Id", _node._xmlNodeID);
                _sortRel.SetAttribute("Target", _node._xmlNodeTarget);
                _sortRel.SetAttribute("Type", _node._xmlNodeType);
                // TargetMode comes from the type alone: hyperlink types get External and every
                // other type Internal, whatever the part held.
                _sortRel.SetAttribute("TargetMode", _node._xmlNodeType.Contains("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink") ? "External" : "Internal");
                _relsDoc.DocumentElement.AppendChild(_sortRel);
                Add(relTransform, "mdssi:RelationshipReference", null, MDSSI).SetAttribute("SourceId", _node._xmlNodeID);
            }
            XmlDsigC14NTransform _c14n = new XmlDsigC14NTransform(false);
            _c14n.LoadInput(_relsDoc);
            return _c14n.GetDigestedOutput(hashAlgo);
        }

        private static byte[] ReadPart(PackagePart part)
        {
            using (Stream _s = part.GetStream(FileMode.Open, FileAccess.Read))
            {
                return ReadStream(_s);
            }
        }

        /// <summary>
        /// Reads the stream from its position to the end; a single Read may return fewer bytes,
        /// as deflated package parts do.
        /// </summary>
        internal static byte[] ReadStream(Stream stream)
        {
            MemoryStream _ms = new MemoryStream();
            stream.CopyTo(_ms);
            return _ms.ToArray();
        }

        /// <summary>
        /// Creates the element in ns, the XML signature namespace by default; a prefixed name such
        /// as xd:SigningTime binds that prefix to ns. The parent may be the document or an element,
        /// and null text leaves the element empty.
        /// </summary>
        private static XmlElement Add(XmlNode parent, string name, string text = null, string ns = SignedXml.XmlDsigNamespaceUrl)
        {
            XmlDocument _doc = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement _element = _doc.CreateElement(name, ns);
            if (text != null)
            {
                _element.InnerText = text;
            }
            parent.AppendChild(_element);
            return _element;
        }
    }
}
