/*
 * Turns one certificate-validity element of a signature verification report into flat fields that
 * callers read through getter methods. The constructor walks the element's children once and
 * dispatches on each node's LocalName through nested switch statements. The top level covers the
 * certificate identifier, subject, chaining, validity-period and extension checks, then
 * certificate content and the certificate's own signature check. A status branch descends into
 * revocation info and into CRL and OCSP evidence. Each ResultMajor/ResultMinor/ResultMessage group
 * is copied into a fresh Result, and extension lists become ArrayLists of Extension objects.
 * Unrecognised elements are ignored, and absent ones leave null, an empty list or
 * DateTime.MinValue for the getters to return.
 */
using System;
using System.Xml;
using System.Collections;

namespace Com.Dallanix.ADSS.Client.API.Verification.Report
{
    /// <summary>
    /// The <c>CertificateValidity</c> class is used to encapsulate information about certificate 
    /// validity from various services of ADSS Server. This class also represents a part of 
    /// SignatureVerificationReport XML which is returned by ADSS Server from where various signature 
    /// details can be retrieved.
    /// </summary>

    public class CertificateValidity
    {
        #region Private Members
        /// <summary>
        /// Holds the element given to the constructor. The getters read only the parsed fields
        /// below, never this node, so edits made to the XML after construction do not show up in
        /// any getter result.
        /// </summary>
        private XmlNode m_xmlNodeCertificateValidity;
        /// <summary>
        /// Verbatim InnerText of CertificateIdentifier/X509IssuerName. Stays null when the report
        /// has no such child, and a repeated CertificateIdentifier overwrites the earlier value
        /// because each occurrence assigns the field again.
        /// </summary>
        private string m_strX509IssuerName;
        /// <summary>
        /// Serial number kept as the raw text with no numeric conversion, so long serials cannot
        /// overflow and keep whatever formatting the report used. It is null when the element is
        /// absent.
        /// </summary>
        private string m_strX509SerialNumber;
        /// <summary>
        /// Filled from the top-level Subject child only. It is separate from m_strCertSubject,
        /// which comes from CertificateContent/Subject, so one may be set while the other stays
        /// null.
        /// </summary>
        private string m_strSubject;

        //chainingOK
        private Result m_objResultChainingOK;

        //ValidityPeriodOK
        private Result m_objResultValidityPeriodOK;

        //ExtensionsOK
        private Result m_objResultExtensionsOK;

        //CertificateValue
        private string m_strCertValue;

        //CertificateContent
        private string m_strCertVersion;
        /// <summary>
        /// Start of the certificate validity window, parsed from
        /// CertificateContent/ValidityPeriod/NotBefore. When that element is absent the field keeps
        /// default(DateTime), which is DateTime.MinValue and cannot be told apart from a parsed
        /// value of that instant.
        /// </summary>
        private DateTime m_dtCertValidityPeriodNotBefore;
        /// <summary>
        /// End of the certificate validity window from ValidityPeriod/NotAfter, with the same
        /// MinValue default. Nothing here compares it with NotBefore, so a report with the two
        /// reversed is stored as given.
        /// </summary>
        private DateTime m_dtCertValidityPeriodNotAfter;
        /// <summary>
        /// Subject text found inside CertificateContent, as distinct from the top-level Subject
        /// child held in m_strSubject.
        /// </summary>
        private string m_strCertSubject;

        //Cert_Extensions
        private ArrayList m_lstCertExtension = new ArrayList();

        //SignatureOK
        private Result m_objResultSigMathOK;
        /// <summary>
        /// Algorithm text for the certificate's own signature, taken from
        /// SignatureOK/SignatureAlgorithm/Algorithm and stored as written.
        /// </summary>
        private string m_strSignatureAlgo;
        /// <summary>
        /// Suitability verdict for the certificate's signature algorithm. It is created only when a
        /// Suitability child appears, so it stays null otherwise.
        /// </summary>
        private Result m_objResultAlgoSuitability;

        //CertificateStatus
        private Result m_objResultIsCertStatusOk;

        //RevocationInfo
        private DateTime m_dtRevocationDate;

        //RevocationReason
        private Result m_objResultRevocationReason;

        //CRLIdentifier
        private string m_strCrlIssuer;

        //URI
        private string m_strCrlURI;

        //IssueTime
        private DateTime m_dtCrlIssueTime;

        //Number
        private string m_strCrlNumber;

        //CRLValue
        private string m_strCrlValue;

        //CRLContent
        private string m_strCrlVersion;

        //Signature
        private Result m_objResultCrlSignature;
        /// <summary>
        /// CRL ThisUpdate from CRLContent. If the evidence holds several CRLValidity blocks, each
        /// one assigns again and the last block wins; if none carries ThisUpdate, the field keeps
        /// DateTime.MinValue.
        /// </summary>
        private DateTime m_dtCrlThisUpdate;
        /// <summary>
        /// CRL NextUpdate, with the same last-wins and MinValue rules as ThisUpdate.
        /// </summary>
        private DateTime m_dtCrlNextUpdate;

        //Crl_Extensions
        private ArrayList m_lstCrlExtension = new ArrayList();

        //SigMathOK
        private Result m_objResultCrlSigMathOK;

        //Suitability
        private string m_strCrlSignatureAlgo;
        /// <summary>
        /// Suitability Result for the CRL signature algorithm, filled only from
        /// CRLValidity/SignatureOK/SignatureAlgorithm/Suitability.
        /// </summary>
        private Result m_objResultCrlSigAlgoSuitability;

        //CertificatePathValidity
        private CertificatePathValidity m_objCrlCertificatePathValidity;

        //OCSPIdentifier
        private DateTime m_dtOcspProducedAt;
        /// <summary>
        /// Text of the first child of OCSPIdentifier/ResponderID rather than the ResponderID
        /// element's whole text. It stays null when no OCSP evidence is present.
        /// </summary>
        private string m_strResponderID;
        /// <summary>
        /// URI string from OCSPIdentifier, stored as written with no parsing into a Uri object.
        /// </summary>
        private string m_strOcspURI;

        //OCSPValue
        private string m_strOcspValue;

        //OCSPContent
        private string m_strOcspVersion;

        //Response
        private string m_strOcspSingleResponseHashAlgorithm;

        //IssuerKeyHash
        private byte[] m_byteArrOcspSingleResponseIssuerKeyHash;

        //IssuerNameHash
        private byte[] m_byteArrOcspSingleResponseIssuerNameHash;

        //SerialNumber
        private string m_strOcspSingleResponseSerialNumber;

        //CertStatus
        private Result m_objResultOcspSingleResponseStatus;

        //NextUpdate
        private DateTime m_dtOcspSingleResponseNextUpdate;

        //ThisUpdate
        private DateTime m_strOcspSingleResponseThisUpdate;

        //ResponseExtensions
        private ArrayList m_lstOcspResponseExtension = new ArrayList();

        //SingleExtensions
        private ArrayList m_lstSignleOcspResponseExtension = new ArrayList();

        //SigMathOK
        private Result m_objResultOcspSigMathOK;

        //Suitability
        private string m_strOcspSignatureAlgo;
        /// <summary>
        /// Suitability Result for the OCSP response's signature algorithm. It is null unless
        /// OCSPValidity/SignatureOK/SignatureAlgorithm/Suitability exists.
        /// </summary>
        private Result m_objResultOcspAlgoSuitability;

        //CertificatePathValidity
        private CertificatePathValidity m_objOcspCertificatePathValidity;
        #endregion

        #region Constructors
        /// <summary>
        /// Does all parsing at construction time. Each direct child is matched by LocalName, which
        /// drops any namespace prefix, so prefix:Subject and Subject reach the same case. A null
        /// argument is stored and then throws NullReferenceException when ChildNodes is read. A
        /// FormatException from a date or boolean conversion propagates out, so no half-parsed
        /// instance reaches the caller.
        /// </summary>
        public CertificateValidity(XmlNode a_xmlNodeCertificateValidity)
        {
            // Stored before parsing begins. If a later conversion throws, the exception leaves the
            // constructor and the instance is discarded anyway.
            m_xmlNodeCertificateValidity = a_xmlNodeCertificateValidity;
            // ChildNodes holds every node type, not just elements. Comment and text nodes report
            // LocalName values such as "#comment" or "#text", match no case, and fall through to
            // the default branch.
            XmlNodeList lstChildNodes = a_xmlNodeCertificateValidity.ChildNodes;
            foreach (XmlNode childNode in lstChildNodes)
            {
                // Each case fills its own group of fields, so the order of sibling elements does
                // not matter. A repeated element wins by being last: scalar fields are
                // overwritten, and Result fields are replaced by a brand-new Result rather than
                // merged.
                switch (childNode.LocalName)
                {
                    // Only X509IssuerName and X509SerialNumber are read from the identifier. Any
                    // other child lands in the default branch and is dropped.
                    case "CertificateIdentifier":
                        {
                            XmlNodeList lstCertIdentifier = childNode.ChildNodes;
                            foreach (XmlNode certIdentifier in lstCertIdentifier)
                            {
                                switch (certIdentifier.LocalName)
                                {
                                    case "X509IssuerName":
                                        {
                                            // InnerText concatenates all descendant text. If the
                                            // issuer element ever held nested elements, their
                                            // texts would be joined with no separator, for example
                                            // "A" and "B" becoming "AB".
                                            m_strX509IssuerName = certIdentifier.InnerText;
                                        }
                                        break;
                                    case "X509SerialNumber":
                                        {
                                            m_strX509SerialNumber = certIdentifier.InnerText;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        break;
                    // The top-level Subject is read as plain text. CertificateContent holds its
                    // own Subject, handled further down into a different field.
                    case "Subject":
                        {
                            m_strSubject = childNode.InnerText;
                        }
                        break;
                    // The Result below is created as soon as the element is seen. An empty
                    // <ChainingOK/> still yields a non-null Result on which no setter was called,
                    // so a null from IsChainingOK means the element was absent, not empty.
                    case "ChainingOK":
                        {
                            // A fresh Result per occurrence means a second ChainingOK element
                            // discards everything the first one set, including parts the second
                            // one lacks.
                            m_objResultChainingOK = new Result();
                            XmlNodeList lstChainingResult = childNode.ChildNodes;
                            foreach (XmlNode objChainingMessage in lstChainingResult)
                            {
                                switch (objChainingMessage.LocalName)
                                {
                                    case "ResultMajor":
                                        {
                                            // The major code is passed on as raw text. Nothing in
                                            // this class checks it against a list of known values.
                                            m_objResultChainingOK.SetResultMajor(objChainingMessage.InnerText);
                                        }
                                        break;
                                    case "ResultMinor":
                                        {
                                            m_objResultChainingOK.SetResultMinor(objChainingMessage.InnerText);
                                        }
                                        break;
                                    case "ResultMessage":
                                        {
                                            m_objResultChainingOK.SetResultMessage(objChainingMessage.InnerText);
                                        }
                                        break;
                                    default:
                                        {
                                            break;
                                        }
                                } //switch ends for messages
                            }//outer foreach ends
                        }
                        break;
                    // Same pattern as ChainingOK: presence of the element alone produces a Result,
                    // and the three known children feed its setters.
                    case "ValidityPeriodOK":
                        {
                            // Replaced wholesale on a repeat, so the Result always reflects only
                            // the last ValidityPeriodOK element seen.
                            m_objResultValidityPeriodOK = new Result();
                            XmlNodeList lstValidityPeriod = childNode.ChildNodes;
                            foreach (XmlNode objValidityMessage in lstValidityPeriod)
                            {
                                switch (objValidityMessage.LocalName)
                                {
                                    case "ResultMajor":
                                        {
                                            m_objResultValidityPeriodOK.SetResultMajor(objValidityMessage.InnerText);
                                        }
                                        break;
                                    case "ResultMinor":
                                        {
                                            m_objResultValidityPeriodOK.SetResultMinor(objValidityMessage.InnerText);
                                        }
                                        break;
                                    case "ResultMessage":
                                        {
                                            m_objResultValidityPeriodOK.SetResultMessage(objValidityMessage.InnerText);
                                        }
                                        break;
                                    default:
                                        {
                                            break;
                                        }
                                } //switch ends for messages
                            }//outer foreach ends
                        }
                        break;
                    // Again the three-part Result pattern, here for the extension check. Unknown
                    // children inside it, such as comments, are skipped by the default case.
                    case "ExtensionsOK":
                        {
                            // Created before its children are read, so even an empty ExtensionsOK
                            // element leaves AreExtensionsOK returning a non-null Result.
                            m_objResultExtensionsOK = new Result();
                            XmlNodeList lstExtensionsOk = childNode.ChildNodes;
                            foreach (XmlNode objExtensionMessage in lstExtensionsOk)
                            {
                                switch (objExtensionMessage.LocalName)
                                {
                                    case "ResultMajor":
                                        {
                                            m_objResultExtensionsOK.SetResultMajor(objExtensionMessage.InnerText);
                                        }
                                        break;
                                    case "ResultMinor":
                                        {
                                            m_objResultExtensionsOK.SetResultMinor(objExtensionMessage.InnerText);
                                        }
                                        break;
                                    case "ResultMessage":
                                        {
                                            m_objResultExtensionsOK.SetResultMessage(objExtensionMessage.InnerText);
                                        }
                                        break;
                                    default:
                                        {
                                            break;
                                        }
                                } //switch ends for messages
                            }//outer foreach ends
                        }
                        break;
                    // The certificate value is kept exactly as the element's text, with no
                    // decoding. Callers get whatever textual encoding the report used.
                    case "CertificateValue":
                        {
                            m_strCertValue = childNode.InnerText;
                        }
                        break;
                    // CertificateContent carries the decoded view of the certificate: version,
                    // validity window, subject and extensions. Each part is handled by the inner
                    // switch, and anything else is ignored.
                    case "CertificateContent":
                        {
                            XmlNodeList lstCertContent = childNode.ChildNodes;
                            foreach (XmlNode objContentNode in lstCertContent)
                            {
                                switch (objContentNode.LocalName)
                                {
                                    case "Version":
                                        {
                                            // Version is stored as text, so a value like "3" or
                                            // "V3" is not normalised or checked here.
                                            m_strCertVersion = objContentNode.InnerText;
                                        }
                                        break;
                                    // ValidityPeriod is itself a container. Only its NotBefore and
                                    // NotAfter children are converted, and anything else inside is
                                    // skipped.
                                    case "ValidityPeriod":
                                        {
                                            XmlNodeList lstValidityPeriodMessages = objContentNode.ChildNodes;
                                            foreach (XmlNode objValidityPeriodMessage in lstValidityPeriodMessages)
                                            {
                                                switch (objValidityPeriodMessage.LocalName)
                                                {
                                                    case "NotBefore":
                                                        {
                                                            // Convert.ToDateTime uses DateTime.Parse with the
                                                            // current culture. A string carrying a UTC
                                                            // designator or an offset is converted to local
                                                            // time, and an empty element gives an empty string,
                                                            // which throws FormatException out of the
                                                            // constructor.
                                                            m_dtCertValidityPeriodNotBefore = Convert.ToDateTime(objValidityPeriodMessage.InnerText);
                                                        }
                                                        break;
                                                    case "NotAfter":
                                                        {
                                                            // Parsed the same way as NotBefore and assigned
                                                            // independently, so a report that carries only
                                                            // NotAfter leaves NotBefore at DateTime.MinValue.
                                                            m_dtCertValidityPeriodNotAfter = Convert.ToDateTime(objValidityPeriodMessage.InnerText);
                                                        }
                                                        break;
                                                    default:
                                                        {
                                                            break;
                                                        }
                                                } //switch ends for validity period messages

                                            }// inner foreach ends for validity period
                                        }
                                        break;
                                    case "Subject":
                                        {
                                            // This subject comes from inside CertificateContent
                                            // and is returned by GetCertSubject, while GetSubject
                                            // returns the top-level one.
                                            m_strCertSubject = objContentNode.InnerText;
                                        }
                                        break;
                                    // Every child node of Extensions becomes one Extension,
                                    // whatever its name. For example, an XML comment between two
                                    // extension elements would also add an Extension with nothing
                                    // set.
                                    case "Extensions":
                                        {
                                            XmlNodeList lstCertExtensMessages = objContentNode.ChildNodes;
                                            foreach (XmlNode objExtensionMessage in lstCertExtensMessages)
                                            {
                                                // A new Extension per child keeps values from
                                                // leaking between entries. An entry lacking ExtnId
                                                // or Critical simply keeps whatever that property
                                                // defaults to in Extension.
                                                Extension oCertExtension = new Extension();
                                                XmlNodeList lstCertExtensSubMessages = objExtensionMessage.ChildNodes;
                                                foreach (XmlNode objSubExtensMessage in lstCertExtensSubMessages)
                                                {
                                                    switch (objSubExtensMessage.LocalName)
                                                    {
                                                        case "ExtnId":
                                                            {
                                                                // The id is taken from FirstChild.InnerText. When
                                                                // ExtnId holds only text, FirstChild is that text
                                                                // node, so <ExtnId>1.2.3</ExtnId> gives "1.2.3". An
                                                                // empty ExtnId has no FirstChild and throws
                                                                // NullReferenceException.
                                                                oCertExtension.SetExtensionId(objSubExtensMessage.FirstChild.InnerText);
                                                            }
                                                            break;
                                                        case "ExtnValue":
                                                            {
                                                                // Some extensions are reported without a value (e.g. <ExtnValue />); skip them.
                                                                if (objSubExtensMessage.FirstChild == null) { continue; }
                                                                // The continue above only jumps to the next child of
                                                                // this extension, not past the extension. An
                                                                // extension whose ExtnValue is empty is still added
                                                                // to the list below, just without a value.
                                                                oCertExtension.SetExtensionValue(objSubExtensMessage.FirstChild.InnerText);
                                                            }
                                                            break;
                                                        case "Critical":
                                                            {
                                                                // Convert.ToBoolean accepts "true" or "false" in any
                                                                // letter case, ignoring surrounding whitespace. A
                                                                // value such as "1" or "yes" throws FormatException
                                                                // and aborts construction.
                                                                oCertExtension.SetCritical(Convert.ToBoolean(objSubExtensMessage.InnerText));
                                                            }
                                                            break;
                                                        default:
                                                            {
                                                                break;
                                                            }
                                                    } //switch ends for validity extension messages
                                                } // inner foreach ends for validity extension messages
                                                // Added after all its children are processed, even
                                                // when none matched. Repeated Extensions or
                                                // CertificateContent elements keep appending to the
                                                // same list rather than replacing it.
                                                m_lstCertExtension.Add(oCertExtension);
                                            }// foreach ends for extension sent in report
                                        }
                                        break;
                                    default:
                                        {
                                            break;
                                        }
                                } //switch ends for cert content messages
                            }// foreach ends for cert content
                        }
                        break;
                    // The certificate's own signature check has two parts: the mathematical
                    // verification result and the algorithm with its suitability. Each part is
                    // parsed into separate fields.
                    case "SignatureOK":
                        {
                            XmlNodeList lstSignatureMessages = childNode.ChildNodes;
                            foreach (XmlNode objSignMessage in lstSignatureMessages)
                            {
                                switch (objSignMessage.LocalName)
                                {
                                    case "SigMathOK":
                                        {
                                            // Created on sight of SigMathOK and replaced on any
                                            // repeat, following the same Result pattern as the
                                            // top-level checks.
                                            m_objResultSigMathOK = new Result();
                                            XmlNodeList lstSigMathMessages = objSignMessage.ChildNodes;
                                            foreach (XmlNode objSigMathMessage in lstSigMathMessages)
                                            {
                                                switch (objSigMathMessage.LocalName)
                                                {
                                                    case "ResultMajor":
                                                        {
                                                            m_objResultSigMathOK.SetResultMajor(objSigMathMessage.InnerText);
                                                        }
                                                        break;
                                                    case "ResultMinor":
                                                        {
                                                            m_objResultSigMathOK.SetResultMinor(objSigMathMessage.InnerText);
                                                        }
                                                        break;
                                                    case "ResultMessage":
                                                        {
                                                            m_objResultSigMathOK.SetResultMessage(objSigMathMessage.InnerText);
                                                        }
                                                        break;
                                                    default:
                                                        {
                                                            break;
                                                        }
                                                } //switch ends for messages
                                            } // inner foreach ends
                                        }
                                        break;
                                    // SignatureAlgorithm mixes a plain-text Algorithm child with a
                                    // Suitability child that has the three-part Result shape.
                                    case "SignatureAlgorithm":
                                        {
                                            XmlNodeList lstSignatureAlgoMessages = objSignMessage.ChildNodes;
                                            foreach (XmlNode objAlgoMessage in lstSignatureAlgoMessages)
                                            {
                                                switch (objAlgoMessage.LocalName)
                                                {
                                                    case "Algorithm":
                                                        {
                                                            // Algorithm text is stored raw. Nothing here maps it
                                                            // to a known algorithm name or object identifier.
                                                            m_strSignatureAlgo = objAlgoMessage.InnerText;
                                                        }
                                                        break;
                                                    case "Suitability":
                                                        {
                                                            // Presence of Suitability alone makes
                                                            // GetSignatureAlgorithmSuitability non-null, even if
                                                            // the element has no ResultMajor.
                                                            m_objResultAlgoSuitability = new Result();
                                                            XmlNodeList lstAlgoSuitabilityResultMessages = objAlgoMessage.ChildNodes;
                                                            foreach (XmlNode objAlgoSuitabilityResultMessage in lstAlgoSuitabilityResultMessages)
                                                            {
                                                                switch (objAlgoSuitabilityResultMessage.LocalName)
                                                                {
                                                                    case "ResultMajor":
                                                                        {
                                                                            m_objResultAlgoSuitability.SetResultMajor(objAlgoSuitabilityResultMessage.InnerText);
                                                                        }
                                                                        break;
                                                                    case "ResultMinor":
                                                                        {
                                                                            m_objResultAlgoSuitability.SetResultMinor(objAlgoSuitabilityResultMessage.InnerText);
                                                                        }
                                                                        break;
                                                                    case "ResultMessage":
                                                                        {
                                                                            m_objResultAlgoSuitability.SetResultMessage(objAlgoSuitabilityResultMessage.InnerText);
                                                                        }
                                                                        break;
                                                                    default:
                                                                        {
                                                                            break;
                                                                        }
                                                                } //switch ends for messages
                                                            } // inner foreach ends for algo suitability result messages
                                                        }
                                                        break;
                                                    // Children other than Algorithm and Suitability are
                                                    // dropped without error.
                                                    default:
                                                        {
                                                        }
                                                        break;
                                                } //switch ends for messages
                                            } // inner foreach ends for algorithm messages
                                        }
                                        break;
                                    // Children of SignatureOK other than SigMathOK and
                                    // SignatureAlgorithm are ignored.
                                    default:
                                        {

                                        }
                                        break;
                                } // switch ends for signature messages
                            }// foreach ends for cert signature 
                        }
                        break;
                    // CertificateStatus branches three ways: the overall status verdict,
                    // revocation details, and the evidence (CRL and/or OCSP) that the verdict
                    // rests on.
                    case "CertificateStatus":
                        {
                            XmlNodeList lstCertStatusMessages = childNode.ChildNodes;
                            foreach (XmlNode objCertStatusMessage in lstCertStatusMessages)
                            {
                                switch (objCertStatusMessage.LocalName)
                                {
                                    case "CertStatusOK":
                                        {
                                            // The status verdict uses the same Result pattern.
                                            // IsCertStatusOK stays null when the report has no
                                            // CertStatusOK element.
                                            m_objResultIsCertStatusOk = new Result();
                                            XmlNodeList lstCertStatusOkMethodMessages = objCertStatusMessage.ChildNodes;
                                            foreach (XmlNode objCertStatusOkMethodMessage in lstCertStatusOkMethodMessages)
                                            {
                                                switch (objCertStatusOkMethodMessage.LocalName)
                                                {
                                                    case "ResultMajor":
                                                        {
                                                            m_objResultIsCertStatusOk.SetResultMajor(objCertStatusOkMethodMessage.InnerText);
                                                        }
                                                        break;
                                                    case "ResultMinor":
                                                        {
                                                            m_objResultIsCertStatusOk.SetResultMinor(objCertStatusOkMethodMessage.InnerText);
                                                        }
                                                        break;
                                                    case "ResultMessage":
                                                        {
                                                            m_objResultIsCertStatusOk.SetResultMessage(objCertStatusOkMethodMessage.InnerText);
                                                        }
                                                        break;
                                                    default:
                                                        {
                                                        }
                                                        break;
                                                } //switch ends for messages
                                            } // inner foreach ends for cert status method messages
                                        }
                                        break;
                                    // RevocationInfo supplies a date and a reason. Either may be
                                    // absent, leaving DateTime.MinValue or null respectively.
                                    case "RevocationInfo":
                                        {
                                            XmlNodeList lstRevocationInfoMessages = objCertStatusMessage.ChildNodes;
                                            foreach (XmlNode objRevocationInfoMessage in lstRevocationInfoMessages)
                                            {
                                                switch (objRevocationInfoMessage.LocalName)
                                                {
                                                    case "RevocationDate":
                                                        {
                                                            // Converted with the same culture-dependent parsing
                                                            // as the other timestamps. A certificate reported
                                                            // without RevocationInfo keeps DateTime.MinValue
                                                            // here.
                                                            m_dtRevocationDate = Convert.ToDateTime(objRevocationInfoMessage.InnerText);
                                                        }
                                                        break;
                                                    case "RevocationReason":
                                                        {
                                                            // The reason is stored in Result form (major, minor,
                                                            // message), not as a plain code. Callers read the
                                                            // reason text through the Result getters.
                                                            m_objResultRevocationReason = new Result();
                                                            XmlNodeList lstRevocationReasonMessages = objRevocationInfoMessage.ChildNodes;
                                                            foreach (XmlNode objRevocationReasonMessage in lstRevocationReasonMessages)
                                                            {
                                                                switch (objRevocationReasonMessage.LocalName)
                                                                {
                                                                    case "ResultMajor":
                                                                        {
                                                                            m_objResultRevocationReason.SetResultMajor(objRevocationReasonMessage.InnerText);
                                                                        }
                                                                        break;
                                                                    case "ResultMinor":
                                                                        {
                                                                            m_objResultRevocationReason.SetResultMinor(objRevocationReasonMessage.InnerText);
                                                                        }
                                                                        break;
                                                                    case "ResultMessage":
                                                                        {
                                                                            m_objResultRevocationReason.SetResultMessage(objRevocationReasonMessage.InnerText);
                                                                        }
                                                                        break;
                                                                    default:
                                                                        {
                                                                        }
                                                                        break;
                                                                } //switch ends for messages
                                                            }// inner foreach ends for revocation reason messages
                                                        }
                                                        break;
                                                    default:
                                                        {
                                                        }
                                                        break;
                                                } //switch ends for messages
                                            } // inner foreach ends for revocation info messages
                                        }
                                        break;
                                    // RevocationEvidence may hold a CRLValidity, an OCSPValidity,
                                    // or both. Each is parsed into its own set of fields, so
                                    // having one does not clear the other.
                                    case "RevocationEvidence":
                                        {
                                            XmlNodeList lstRevocationStatusMessages = objCertStatusMessage.ChildNodes;
                                            foreach (XmlNode objRevocationStatusMessage in lstRevocationStatusMessages)
                                            {
                                                switch (objRevocationStatusMessage.LocalName)
                                                {
                                                    // When several CRLValidity blocks appear, the scalar
                                                    // CRL fields describe only the last one. CRL
                                                    // extensions, however, accumulate in one list across
                                                    // all blocks, so the two can refer to different
                                                    // CRLs.
                                                    case "CRLValidity":
                                                        {
                                                            XmlNodeList lstCrlValidityMessages = objRevocationStatusMessage.ChildNodes;
                                                            foreach (XmlNode objCrlValidityMessage in lstCrlValidityMessages)
                                                            {
                                                                switch (objCrlValidityMessage.LocalName)
                                                                {
                                                                    // The CRL identifier children are read as flat
                                                                    // values. Issuer, URI and Number stay text, and only
                                                                    // IssueTime is converted.
                                                                    case "CRLIdentifier":
                                                                        {
                                                                            XmlNodeList lstCrlValidityIdentifierMessages = objCrlValidityMessage.ChildNodes;
                                                                            foreach (XmlNode objCrlIdentifierMessage in lstCrlValidityIdentifierMessages)
                                                                            {
                                                                                switch (objCrlIdentifierMessage.LocalName)
                                                                                {
                                                                                    case "Issuer":
                                                                                        {
                                                                                            m_strCrlIssuer = objCrlIdentifierMessage.InnerText;
                                                                                        }
                                                                                        break;
                                                                                    case "URI":
                                                                                        {
                                                                                            m_strCrlURI = objCrlIdentifierMessage.InnerText;
                                                                                        }
                                                                                        break;
                                                                                    case "IssueTime":
                                                                                        {
                                                                                            // Same Convert.ToDateTime behaviour as elsewhere:
                                                                                            // culture-dependent, converting offsets to local
                                                                                            // time, and throwing FormatException on an empty or
                                                                                            // unparseable string.
                                                                                            m_dtCrlIssueTime = Convert.ToDateTime(objCrlIdentifierMessage.InnerText);
                                                                                        }
                                                                                        break;
                                                                                    case "Number":
                                                                                        {
                                                                                            // The CRL number stays text, so no numeric range
                                                                                            // limit applies to it.
                                                                                            m_strCrlNumber = objCrlIdentifierMessage.InnerText;
                                                                                        }
                                                                                        break;
                                                                                    default:
                                                                                        {
                                                                                        }
                                                                                        break;
                                                                                } //switch for inner foreach ends for crl identifier messages
                                                                            }//inner foreach ends for crl identifier messages
                                                                        }
                                                                        break;
                                                                    case "CRLValue":
                                                                        {
                                                                            // Raw CRL text is kept untouched, mirroring how
                                                                            // CertificateValue is handled for the certificate.
                                                                            m_strCrlValue = objCrlValidityMessage.InnerText;
                                                                        }
                                                                        break;
                                                                    case "CRLContent":
                                                                        {
                                                                            // CRLContent gives the decoded CRL: version, a
                                                                            // signature verdict, the update times and
                                                                            // extensions. Other children fall to the default
                                                                            // case.
                                                                            XmlNodeList lstCrlContentMessages = objCrlValidityMessage.ChildNodes;
                                                                            foreach (XmlNode objCrlContentMessage in lstCrlContentMessages)
                                                                            {
                                                                                switch (objCrlContentMessage.LocalName)
                                                                                {
                                                                                    case "Version":
                                                                                        {
                                                                                            m_strCrlVersion = objCrlContentMessage.InnerText;
                                                                                        }
                                                                                        break;
                                                                                    case "Signature":
                                                                                        {
                                                                                            // This Signature verdict lives inside CRLContent and
                                                                                            // is separate from the SigMathOK parsed under
                                                                                            // CRLValidity/SignatureOK. The report can populate
                                                                                            // either or both.
                                                                                            m_objResultCrlSignature = new Result();
                                                                                            XmlNodeList lstCrlSignatureMessages = objCrlContentMessage.ChildNodes;
                                                                                            foreach (XmlNode objCrlSignatureMessage in lstCrlSignatureMessages)
                                                                                            {
                                                                                                switch (objCrlSignatureMessage.LocalName)
                                                                                                {
                                                                                                    case "ResultMajor":
                                                                                                        {
                                                                                                            m_objResultCrlSignature.SetResultMajor(objCrlSignatureMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    case "ResultMinor":
                                                                                                        {
                                                                                                            m_objResultCrlSignature.SetResultMinor(objCrlSignatureMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    case "ResultMessage":
                                                                                                        {
                                                                                                            m_objResultCrlSignature.SetResultMessage(objCrlSignatureMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    default:
                                                                                                        {
                                                                                                        }
                                                                                                        break;
                                                                                                } //switch ends for messages
                                                                                            }// inner foreach ends for crl signature messages
                                                                                        }//case Crl Signature ends
                                                                                        break;
                                                                                    case "ThisUpdate":
                                                                                        {
                                                                                            // ThisUpdate for the CRL, overwritten by each
                                                                                            // CRLContent that carries one.
                                                                                            m_dtCrlThisUpdate = Convert.ToDateTime(objCrlContentMessage.InnerText);
                                                                                        }
                                                                                        break;
                                                                                    case "NextUpdate":
                                                                                        {
                                                                                            // NextUpdate for the CRL. An absent element leaves
                                                                                            // DateTime.MinValue, which callers should not
                                                                                            // mistake for an expired CRL.
                                                                                            m_dtCrlNextUpdate = Convert.ToDateTime(objCrlContentMessage.InnerText);
                                                                                        }
                                                                                        break;
                                                                                    case "CrlExtensions":
                                                                                        {
                                                                                            XmlNodeList lstCrlExtensionMessages = objCrlContentMessage.ChildNodes;
                                                                                            // Declared once but reassigned at the top of each
                                                                                            // iteration, so each child of CrlExtensions still
                                                                                            // gets its own Extension object.
                                                                                            Extension oCrlExtension = null;
                                                                                            foreach (XmlNode objCrlExtensionMessage in lstCrlExtensionMessages)
                                                                                            {
                                                                                                oCrlExtension = new Extension();
                                                                                                XmlNodeList lstCrlExtensSubMessages = objCrlExtensionMessage.ChildNodes;
                                                                                                foreach (XmlNode objSubCrlExtensMessage in lstCrlExtensSubMessages)
                                                                                                {
                                                                                                    switch (objSubCrlExtensMessage.LocalName)
                                                                                                    {
                                                                                                        case "ExtnId":
                                                                                                            {
                                                                                                                // As in the certificate branch, the id comes from
                                                                                                                // FirstChild.InnerText, and an empty ExtnId throws
                                                                                                                // NullReferenceException.
                                                                                                                oCrlExtension.SetExtensionId(objSubCrlExtensMessage.FirstChild.InnerText);
                                                                                                            }
                                                                                                            break;
                                                                                                        case "ExtnValue":
                                                                                                            {
                                                                                                                // FirstChild is dereferenced here without the null
                                                                                                                // test used for certificate extensions. An empty
                                                                                                                // ExtnValue element therefore throws
                                                                                                                // NullReferenceException out of the constructor
                                                                                                                // instead of leaving the value unset.
                                                                                                                oCrlExtension.SetExtensionValue(objSubCrlExtensMessage.FirstChild.InnerText);
                                                                                                            }
                                                                                                            break;
                                                                                                        case "Critical":
                                                                                                            {
                                                                                                                // Same boolean rules as for certificate extensions:
                                                                                                                // "true" or "false" in any case parses, and anything
                                                                                                                // else throws FormatException.
                                                                                                                oCrlExtension.SetCritical(Convert.ToBoolean(objSubCrlExtensMessage.InnerText));
                                                                                                            }
                                                                                                            break;
                                                                                                        default:
                                                                                                            {
                                                                                                            }
                                                                                                            break;
                                                                                                    } //switch ends for validity extension messages
                                                                                                } // inner foreach ends for validity extension messages
                                                                                                // Appended to the shared CRL list, which is never
                                                                                                // cleared. Extensions from every CrlExtensions
                                                                                                // element in the report end up together.
                                                                                                m_lstCrlExtension.Add(oCrlExtension);
                                                                                            }// foreach ends for Crl extension sent in report
                                                                                        }
                                                                                        break;
                                                                                    default:
                                                                                        {
                                                                                        }
                                                                                        break;
                                                                                } //switch ends for crl content messages
                                                                            } //inner foreach ends for crl content messages
                                                                        }
                                                                        break;
                                                                    case "SignatureOK":
                                                                        {
                                                                            // Children of the CRL's SignatureOK are handled
                                                                            // exactly like the certificate's SignatureOK, but
                                                                            // into the CRL-specific fields.
                                                                            XmlNodeList lstSignatureOkMessages = objCrlValidityMessage.ChildNodes;
                                                                            foreach (XmlNode objSignatureOkMessage in lstSignatureOkMessages)
                                                                            {
                                                                                switch (objSignatureOkMessage.LocalName)
                                                                                {
                                                                                    case "SigMathOK":
                                                                                        {
                                                                                            // Replaced on each SigMathOK occurrence, so with
                                                                                            // several CRLValidity blocks the getter reports only
                                                                                            // the last block's verdict.
                                                                                            m_objResultCrlSigMathOK = new Result();
                                                                                            XmlNodeList lstCrlSigMathMessages = objSignatureOkMessage.ChildNodes;
                                                                                            foreach (XmlNode objSigMathMessage in lstCrlSigMathMessages)
                                                                                            {
                                                                                                switch (objSigMathMessage.LocalName)
                                                                                                {
                                                                                                    case "ResultMajor":
                                                                                                        {
                                                                                                            m_objResultCrlSigMathOK.SetResultMajor(objSigMathMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    case "ResultMinor":
                                                                                                        {
                                                                                                            m_objResultCrlSigMathOK.SetResultMinor(objSigMathMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    case "ResultMessage":
                                                                                                        {
                                                                                                            m_objResultCrlSigMathOK.SetResultMessage(objSigMathMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    default:
                                                                                                        {
                                                                                                        }
                                                                                                        break;
                                                                                                } //switch ends for messages
                                                                                            }// inner foreach ends for crl sigmath messages
                                                                                        }
                                                                                        break;
                                                                                    case "SignatureAlgorithm":
                                                                                        {
                                                                                            // Splits into the plain Algorithm text and a
                                                                                            // Suitability verdict, as for the certificate
                                                                                            // signature.
                                                                                            XmlNodeList lstCrlSignatureAlgoMessages = objSignatureOkMessage.ChildNodes;
                                                                                            foreach (XmlNode objCrlAlgoMessage in lstCrlSignatureAlgoMessages)
                                                                                            {
                                                                                                switch (objCrlAlgoMessage.LocalName)
                                                                                                {
                                                                                                    case "Algorithm":
                                                                                                        {
                                                                                                            // The CRL signing algorithm text, stored without
                                                                                                            // interpretation.
                                                                                                            m_strCrlSignatureAlgo = objCrlAlgoMessage.InnerText;
                                                                                                        }
                                                                                                        break;
                                                                                                    case "Suitability":
                                                                                                        {
                                                                                                            // Created only when Suitability appears. A CRL block
                                                                                                            // without it leaves the getter returning null, or
                                                                                                            // the value from an earlier block if one had it.
                                                                                                            m_objResultCrlSigAlgoSuitability = new Result();
                                                                                                            XmlNodeList lstCrlAlgoSuitabilityResultMessages = objCrlAlgoMessage.ChildNodes;
                                                                                                            foreach (XmlNode objCrlAlgoSuitabilityResultMessage in lstCrlAlgoSuitabilityResultMessages)
                                                                                                            {
                                                                                                                switch (objCrlAlgoSuitabilityResultMessage.LocalName)
                                                                                                                {
                                                                                                                    case "ResultMajor":
                                                                                                                        {
                                                                                                                            m_objResultCrlSigAlgoSuitability.SetResultMajor(objCrlAlgoSuitabilityResultMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "ResultMinor":
                                                                                                                        {
                                                                                                                            m_objResultCrlSigAlgoSuitability.SetResultMinor(objCrlAlgoSuitabilityResultMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "ResultMessage":
                                                                                                                        {
                                                                                                                            m_objResultCrlSigAlgoSuitability.SetResultMessage(objCrlAlgoSuitabilityResultMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    default:
                                                                                                                        {
                                                                                                                        }
                                                                                                                        break;
                                                                                                                } //switch ends for messages
                                                                                                            } // inner foreach ends for crl algo suitability result messages
                                                                                                        }
                                                                                                        break;
                                                                                                    default:
                                                                                                        {
                                                                                                        }
                                                                                                        break;
                                                                                                } //switch ends for messages
                                                                                            } // inner foreach ends for crl algorithm messages
                                                                                        }
                                                                                        break;
                                                                                    default:
                                                                                        {

                                                                                        }
                                                                                        break;
                                                                                } // inner foreach ends for crl signature messages
                                                                            }// inner foreach ends for crl signature messages
                                                                        }
                                                                        break;
                                                                    case "CertificatePathValidity":
                                                                        {
                                                                            // Parsing of the path-validity element is handed
                                                                            // entirely to CertificatePathValidity's constructor,
                                                                            // which receives the node itself. A repeated element
                                                                            // replaces the earlier object.
                                                                            m_objCrlCertificatePathValidity = new CertificatePathValidity(objCrlValidityMessage);
                                                                        }
                                                                        break;
                                                                    default:
                                                                        {
                                                                        }
                                                                        break;
                                                                } // case for switch: inner foreach ends for crl validity messages
                                                            }// inner foreach ends for crl validity messages
                                                        }//case Crl Validity messages ends
                                                        break;
                                                    case "OCSPValidity":
                                                        {
                                                            // OCSP evidence follows the same layout as CRL
                                                            // evidence (identifier, raw value, decoded content,
                                                            // signature check, path validity) but fills its own
                                                            // separate fields.
                                                            XmlNodeList lstOcspValidityMessages = objRevocationStatusMessage.ChildNodes;
                                                            foreach (XmlNode objOcspValidityMessage in lstOcspValidityMessages)
                                                            {
                                                                switch (objOcspValidityMessage.LocalName)
                                                                {
                                                                    case "OCSPIdentifier":
                                                                        {
                                                                            // Only ProducedAt, ResponderID and URI are read from
                                                                            // the identifier, and other children are ignored.
                                                                            XmlNodeList lstOcspValidityIdentifierMessages = objOcspValidityMessage.ChildNodes;
                                                                            foreach (XmlNode objOcspIdentifierMessage in lstOcspValidityIdentifierMessages)
                                                                            {
                                                                                switch (objOcspIdentifierMessage.LocalName)
                                                                                {
                                                                                    case "ProducedAt":
                                                                                        {
                                                                                            // ProducedAt is converted with Convert.ToDateTime,
                                                                                            // so an empty element throws FormatException and an
                                                                                            // offset is shifted into local time.
                                                                                            m_dtOcspProducedAt = Convert.ToDateTime(objOcspIdentifierMessage.InnerText);
                                                                                        }
                                                                                        break;
                                                                                    case "ResponderID":
                                                                                        {
                                                                                            // Reads the text of ResponderID's first child. If
                                                                                            // ResponderID is an empty element, FirstChild is
                                                                                            // null and NullReferenceException escapes the
                                                                                            // constructor.
                                                                                            m_strResponderID = objOcspIdentifierMessage.FirstChild.InnerText;
                                                                                        }
                                                                                        break;
                                                                                    case "URI":
                                                                                        {
                                                                                            // The responder URI is kept as text.
                                                                                            m_strOcspURI = objOcspIdentifierMessage.InnerText;
                                                                                        }
                                                                                        break;
                                                                                    default:
                                                                                        {
                                                                                        }
                                                                                        break;
                                                                                } //switch for inner foreach ends for OCSP identifier messages
                                                                            }//inner foreach ends for crl identifier messages
                                                                        }
                                                                        break;
                                                                    case "OCSPValue":
                                                                        {
                                                                            // The raw OCSP response text is stored without
                                                                            // decoding, like CRLValue and CertificateValue.
                                                                            m_strOcspValue = objOcspValidityMessage.InnerText;
                                                                        }
                                                                        break;
                                                                    case "OCSPContent":
                                                                        {
                                                                            // OCSPContent holds the version, the responses and
                                                                            // response-level extensions. Its children are
                                                                            // dispatched independently, so their order does not
                                                                            // matter.
                                                                            XmlNodeList lstOcspContentMessages = objOcspValidityMessage.ChildNodes;
                                                                            foreach (XmlNode objOcspContentMessage in lstOcspContentMessages)
                                                                            {
                                                                                switch (objOcspContentMessage.LocalName)
                                                                                {
                                                                                    case "Version":
                                                                                        {
                                                                                            // Version kept as text with no normalisation.
                                                                                            m_strOcspVersion = objOcspContentMessage.InnerText;
                                                                                        }
                                                                                        break;
                                                                                    case "Responses":
                                                                                        {
                                                                                            // Only the first child of Responses is walked. If
                                                                                            // Responses holds entries A and B, only A's CertID,
                                                                                            // CertStatus and times reach the fields and B is
                                                                                            // ignored. An empty Responses element makes
                                                                                            // FirstChild null and throws NullReferenceException.
                                                                                            XmlNodeList lstOcspResponses = objOcspContentMessage.FirstChild.ChildNodes;
                                                                                            foreach (XmlNode objOcspResponse in lstOcspResponses)
                                                                                            {
                                                                                                switch (objOcspResponse.LocalName)
                                                                                                {
                                                                                                    case "CertID":
                                                                                                        {
                                                                                                            // CertID carries the hash algorithm, the two issuer
                                                                                                            // hashes and the serial number for the single
                                                                                                            // response.
                                                                                                            XmlNodeList lstOcspSingleResponseCertIdMessages = objOcspResponse.ChildNodes;
                                                                                                            foreach (XmlNode objOcspSingleResponseCertIdMessage in lstOcspSingleResponseCertIdMessages)
                                                                                                            {
                                                                                                                switch (objOcspSingleResponseCertIdMessage.LocalName)
                                                                                                                {
                                                                                                                    case "HashAlgorithm":
                                                                                                                        {
                                                                                                                            // Hash algorithm name or identifier stored as raw
                                                                                                                            // text.
                                                                                                                            m_strOcspSingleResponseHashAlgorithm = objOcspSingleResponseCertIdMessage.InnerText;
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "IssuerNameHash":
                                                                                                                        {
                                                                                                                            // The text is converted by StrToByteArray, which
                                                                                                                            // returns the ASCII codes of its characters rather
                                                                                                                            // than decoding it. For example, the text "AB"
                                                                                                                            // becomes the bytes 65 and 66.
                                                                                                                            m_byteArrOcspSingleResponseIssuerNameHash = StrToByteArray(objOcspSingleResponseCertIdMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "IssuerKeyHash":
                                                                                                                        {
                                                                                                                            // Converted the same way as IssuerNameHash, so the
                                                                                                                            // array holds character codes of the element text,
                                                                                                                            // one byte per character.
                                                                                                                            m_byteArrOcspSingleResponseIssuerKeyHash = StrToByteArray(objOcspSingleResponseCertIdMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "SerialNumber":
                                                                                                                        {
                                                                                                                            // Serial number of the response's CertID kept as
                                                                                                                            // text, parallel to m_strX509SerialNumber for the
                                                                                                                            // certificate itself.
                                                                                                                            m_strOcspSingleResponseSerialNumber = objOcspSingleResponseCertIdMessage.InnerText;
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    default:
                                                                                                                        {
                                                                                                                        }
                                                                                                                        break;
                                                                                                                } //switch ends for messages
                                                                                                            }// inner foreach ends for ocsp single response certid
                                                                                                        }
                                                                                                        break;
                                                                                                    case "CertStatus":
                                                                                                        {
                                                                                                            // The single response's status is held in Result
                                                                                                            // form. It exists only if the first response entry
                                                                                                            // has a CertStatus child.
                                                                                                            m_objResultOcspSingleResponseStatus = new Result();
                                                                                                            XmlNodeList lstOcspSingleResponseStatusMessages = objOcspResponse.ChildNodes;
                                                                                                            foreach (XmlNode objOcspSingleResponseCertIdMessage in lstOcspSingleResponseStatusMessages)
                                                                                                            {
                                                                                                                switch (objOcspSingleResponseCertIdMessage.LocalName)
                                                                                                                {
                                                                                                                    case "ResultMajor":
                                                                                                                        {
                                                                                                                            m_objResultOcspSingleResponseStatus.SetResultMajor(objOcspSingleResponseCertIdMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "ResultMinor":
                                                                                                                        {
                                                                                                                            m_objResultOcspSingleResponseStatus.SetResultMinor(objOcspSingleResponseCertIdMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "ResultMessage":
                                                                                                                        {
                                                                                                                            m_objResultOcspSingleResponseStatus.SetResultMessage(objOcspSingleResponseCertIdMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    default:
                                                                                                                        {
                                                                                                                        }
                                                                                                                        break;
                                                                                                                } //switch ends for messages
                                                                                                            }// inner foreach ends for ocsp single response status
                                                                                                        }
                                                                                                        break;
                                                                                                    case "NextUpdate":
                                                                                                        {
                                                                                                            // Unlike most timestamps, this one is read from the
                                                                                                            // response entry's own InnerText because NextUpdate
                                                                                                            // sits directly inside that entry. It keeps
                                                                                                            // DateTime.MinValue when absent.
                                                                                                            m_dtOcspSingleResponseNextUpdate = Convert.ToDateTime(objOcspResponse.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    case "ThisUpdate":
                                                                                                        {
                                                                                                            // Converted like NextUpdate. The field it lands in
                                                                                                            // is declared DateTime, so the getter hands back a
                                                                                                            // DateTime.
                                                                                                            m_strOcspSingleResponseThisUpdate = Convert.ToDateTime(objOcspResponse.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    case "SingleExtensions":
                                                                                                        {
                                                                                                            // SingleExtensions belong to the one processed
                                                                                                            // response entry and go into their own list,
                                                                                                            // separate from the response-level extensions below.
                                                                                                            XmlNodeList lstOcspSingleResponseExtensionMessages = objOcspResponse.ChildNodes;
                                                                                                            Extension oSingleOcspResponseExtension = null;
                                                                                                            foreach (XmlNode objOcspSingleResponseExtensionMessage in lstOcspSingleResponseExtensionMessages)
                                                                                                            {
                                                                                                                oSingleOcspResponseExtension = new Extension();
                                                                                                                XmlNodeList lstOcspSingleResponseExtensSubMessages = objOcspSingleResponseExtensionMessage.ChildNodes;
                                                                                                                foreach (XmlNode objSubOcspSingleResponseExtensMessage in lstOcspSingleResponseExtensSubMessages)
                                                                                                                {
                                                                                                                    switch (objSubOcspSingleResponseExtensMessage.LocalName)
                                                                                                                    {
                                                                                                                        case "ExtnId":
                                                                                                                            {
                                                                                                                                // Id from FirstChild.InnerText, so an empty ExtnId
                                                                                                                                // throws NullReferenceException, as in the other
                                                                                                                                // extension branches.
                                                                                                                                oSingleOcspResponseExtension.SetExtensionId(objSubOcspSingleResponseExtensMessage.FirstChild.InnerText);
                                                                                                                            }
                                                                                                                            break;
                                                                                                                        case "ExtnValue":
                                                                                                                            {
                                                                                                                                // No null test on FirstChild here, so an empty
                                                                                                                                // ExtnValue throws NullReferenceException rather
                                                                                                                                // than leaving the value unset.
                                                                                                                                oSingleOcspResponseExtension.SetExtensionValue(objSubOcspSingleResponseExtensMessage.FirstChild.InnerText);
                                                                                                                            }
                                                                                                                            break;
                                                                                                                        case "Critical":
                                                                                                                            {
                                                                                                                                // Parsed with Convert.ToBoolean, which accepts only
                                                                                                                                // true or false in any case and throws
                                                                                                                                // FormatException otherwise.
                                                                                                                                oSingleOcspResponseExtension.SetCritical(Convert.ToBoolean(objSubOcspSingleResponseExtensMessage.InnerText));
                                                                                                                            }
                                                                                                                            break;
                                                                                                                        default:
                                                                                                                            {
                                                                                                                            }
                                                                                                                            break;
                                                                                                                    } //switch ends for validity extension messages
                                                                                                                } // inner foreach ends for ocsp response extension messages
                                                                                                                // Appended once per child of SingleExtensions,
                                                                                                                // including non-element children, because nothing
                                                                                                                // filters by node name before the Extension is
                                                                                                                // created.
                                                                                                                m_lstSignleOcspResponseExtension.Add(oSingleOcspResponseExtension);
                                                                                                            }// foreach ends for ocsp response extension sent in report
                                                                                                        }
                                                                                                        break;
                                                                                                    default:
                                                                                                        {
                                                                                                        }
                                                                                                        break;
                                                                                                }// switch ends for ocsp response messages
                                                                                            }// inner foreach ends for ocsp response messages
                                                                                        }
                                                                                        break;
                                                                                    case "ResponseExtensions":
                                                                                        {
                                                                                            // ResponseExtensions sits beside Responses under
                                                                                            // OCSPContent and applies to the whole OCSP
                                                                                            // response. Its entries go into
                                                                                            // m_lstOcspResponseExtension, not the
                                                                                            // single-response list.
                                                                                            XmlNodeList lstOcspResponseExtensionMessages = objOcspContentMessage.ChildNodes;
                                                                                            Extension oOcspResponseExtension = null;
                                                                                            foreach (XmlNode objOcspResponseExtensionMessage in lstOcspResponseExtensionMessages)
                                                                                            {
                                                                                                oOcspResponseExtension = new Extension();
                                                                                                XmlNodeList lstOcspResponseExtensSubMessages = objOcspResponseExtensionMessage.ChildNodes;
                                                                                                foreach (XmlNode objSubOcspResponseExtensMessage in lstOcspResponseExtensSubMessages)
                                                                                                {
                                                                                                    switch (objSubOcspResponseExtensMessage.LocalName)
                                                                                                    {
                                                                                                        case "ExtnId":
                                                                                                            {
                                                                                                                // Same FirstChild reading as the other extension
                                                                                                                // ids: <ExtnId>1.2.3</ExtnId> gives "1.2.3", and an
                                                                                                                // empty element throws.
                                                                                                                oOcspResponseExtension.SetExtensionId(objSubOcspResponseExtensMessage.FirstChild.InnerText);
                                                                                                            }
                                                                                                            break;
                                                                                                        case "ExtnValue":
                                                                                                            {
                                                                                                                // FirstChild must exist here as well. An empty
                                                                                                                // ExtnValue throws NullReferenceException out of the
                                                                                                                // constructor.
                                                                                                                oOcspResponseExtension.SetExtensionValue(objSubOcspResponseExtensMessage.FirstChild.InnerText);
                                                                                                            }
                                                                                                            break;
                                                                                                        case "Critical":
                                                                                                            {
                                                                                                                // Boolean conversion with the usual
                                                                                                                // Convert.ToBoolean rules.
                                                                                                                oOcspResponseExtension.SetCritical(Convert.ToBoolean(objSubOcspResponseExtensMessage.InnerText));
                                                                                                            }
                                                                                                            break;
                                                                                                        default:
                                                                                                            {
                                                                                                            }
                                                                                                            break;
                                                                                                    } //switch ends for validity extension messages
                                                                                                } // inner foreach ends for ocsp response extension messages
                                                                                                // The response-level list only grows. A second
                                                                                                // ResponseExtensions or OCSPContent element appends
                                                                                                // rather than replaces.
                                                                                                m_lstOcspResponseExtension.Add(oOcspResponseExtension);
                                                                                            }// foreach ends for ocsp response extension sent in report
                                                                                        }
                                                                                        break;
                                                                                    default:
                                                                                        {
                                                                                        }
                                                                                        break;
                                                                                } //switch ends for ocsp content messages
                                                                            } // inner foreach ends for ocsp content messages
                                                                        }
                                                                        break;
                                                                    case "SignatureOK":
                                                                        {
                                                                            // The OCSP response's signature check is parsed with
                                                                            // the same two-part layout as the certificate and
                                                                            // CRL checks, into the OCSP-specific fields.
                                                                            XmlNodeList lstSignatureOkMessages = objOcspValidityMessage.ChildNodes;
                                                                            foreach (XmlNode objSignatureOkMessage in lstSignatureOkMessages)
                                                                            {
                                                                                switch (objSignatureOkMessage.LocalName)
                                                                                {
                                                                                    case "SigMathOK":
                                                                                        {
                                                                                            // A fresh Result per SigMathOK occurrence, so the
                                                                                            // getter reflects only the last one seen.
                                                                                            m_objResultOcspSigMathOK = new Result();
                                                                                            XmlNodeList lstOcspSigMathMessages = objSignatureOkMessage.ChildNodes;
                                                                                            foreach (XmlNode objSigMathMessage in lstOcspSigMathMessages)
                                                                                            {
                                                                                                switch (objSigMathMessage.LocalName)
                                                                                                {
                                                                                                    case "ResultMajor":
                                                                                                        {
                                                                                                            m_objResultOcspSigMathOK.SetResultMajor(objSigMathMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    case "ResultMinor":
                                                                                                        {
                                                                                                            m_objResultOcspSigMathOK.SetResultMinor(objSigMathMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    case "ResultMessage":
                                                                                                        {
                                                                                                            m_objResultOcspSigMathOK.SetResultMessage(objSigMathMessage.InnerText);
                                                                                                        }
                                                                                                        break;
                                                                                                    default:
                                                                                                        {
                                                                                                        }
                                                                                                        break;
                                                                                                } //switch ends for messages
                                                                                            }// inner foreach ends for ocsp sigmath messages
                                                                                        }
                                                                                        break;
                                                                                    case "SignatureAlgorithm":
                                                                                        {
                                                                                            // Reads the OCSP signing algorithm text and its
                                                                                            // Suitability verdict. Other children are ignored.
                                                                                            XmlNodeList lstOcspSignatureAlgoMessages = objSignatureOkMessage.ChildNodes;
                                                                                            foreach (XmlNode objOcspAlgoMessage in lstOcspSignatureAlgoMessages)
                                                                                            {
                                                                                                switch (objOcspAlgoMessage.LocalName)
                                                                                                {
                                                                                                    case "Algorithm":
                                                                                                        {
                                                                                                            // Stored as written, with no mapping to an algorithm
                                                                                                            // object.
                                                                                                            m_strOcspSignatureAlgo = objOcspAlgoMessage.InnerText;
                                                                                                        }
                                                                                                        break;
                                                                                                    case "Suitability":
                                                                                                        {
                                                                                                            // Non-null only if a Suitability child was present
                                                                                                            // under the OCSP SignatureAlgorithm.
                                                                                                            m_objResultOcspAlgoSuitability = new Result();
                                                                                                            XmlNodeList lstOcspAlgoSuitabilityResultMessages = objOcspAlgoMessage.ChildNodes;
                                                                                                            foreach (XmlNode objOcspAlgoSuitabilityResultMessage in lstOcspAlgoSuitabilityResultMessages)
                                                                                                            {
                                                                                                                switch (objOcspAlgoSuitabilityResultMessage.LocalName)
                                                                                                                {
                                                                                                                    case "ResultMajor":
                                                                                                                        {
                                                                                                                            m_objResultOcspAlgoSuitability.SetResultMajor(objOcspAlgoSuitabilityResultMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "ResultMinor":
                                                                                                                        {
                                                                                                                            m_objResultOcspAlgoSuitability.SetResultMinor(objOcspAlgoSuitabilityResultMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    case "ResultMessage":
                                                                                                                        {
                                                                                                                            m_objResultOcspAlgoSuitability.SetResultMessage(objOcspAlgoSuitabilityResultMessage.InnerText);
                                                                                                                        }
                                                                                                                        break;
                                                                                                                    default:
                                                                                                                        {
                                                                                                                        }
                                                                                                                        break;
                                                                                                                } //switch ends for messages
                                                                                                            } // inner foreach ends for ocsp algo suitability result messages
                                                                                                        }
                                                                                                        break;
                                                                                                    default:
                                                                                                        {
                                                                                                        }
                                                                                                        break;
                                                                                                } //switch ends for messages
                                                                                            } // inner foreach ends for ocsp algorithm messages
                                                                                        }
                                                                                        break;
                                                                                    default:
                                                                                        {

                                                                                        }
                                                                                        break;
                                                                                } // inner foreach ends for ocsp signature messages
                                                                            }// inner foreach ends for ocsp signature messages
                                                                        }
                                                                        break;
                                                                    case "CertificatePathValidity":
                                                                        {
                                                                            // The OCSP responder's path validity is parsed by
                                                                            // CertificatePathValidity from this node,
                                                                            // independently of the CRL one. Both getters can
                                                                            // return objects when both evidences are present.
                                                                            m_objOcspCertificatePathValidity = new CertificatePathValidity(objOcspValidityMessage);
                                                                        }
                                                                        break;
                                                                    default:
                                                                        {
                                                                        }
                                                                        break;
                                                                } // case for switch: inner foreach ends for ocsp validity messages
                                                            }// inner foreach ends for ocsp validity messages
                                                        }//case Ocsp Validity messages ends
                                                        break;
                                                    // Evidence kinds other than CRLValidity and
                                                    // OCSPValidity are skipped silently.
                                                    default:
                                                        {
                                                        }
                                                        break;
                                                } // case for switch: inner foreach ends for revocation status messages
                                            }// inner foreach ends for revocation status messages
                                        }//case Revocation status messages ends
                                        break;
                                    // Children of CertificateStatus other than the three handled
                                    // kinds are ignored.
                                    default:
                                        {
                                        }
                                        break;
                                } // case for switch: inner foreach ends for certificate status messages
                            }// inner foreach ends for certificate status messages
                        }//case Certificate Status messages ends
                        break;
                    // Top-level children with names not listed above are dropped, so new report
                    // elements do not break parsing, but their data is lost.
                    default:
                        break;
                }//outer switch successfully ends
            }//outer foreach successfully ends
        } //constructor ends successfully

        #endregion

        #region helper method
        /// <summary>
        /// Turns a string into bytes by ASCII-encoding each character, not by decoding hex or
        /// base64. For example, "AB" becomes the bytes 65 and 66, an empty string gives an empty
        /// array, and a null argument throws ArgumentNullException.
        /// </summary>
        private byte[] StrToByteArray(string str)
        {
            // ASCIIEncoding's default fallback replaces any character above 0x7F with '?', byte
            // 63. Non-ASCII text therefore cannot be recovered from the result.
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // The returned array has one byte per char of the input, so its length equals
            // str.Length.
            return encoding.GetBytes(str);
        }
        #endregion

        #region Getter Methods
        /// <summary>
        /// Returns the X509IssuerName text captured during construction, or null if the report
        /// lacked it.
        /// </summary>
        public string GetCertIssuerName()
        {
            return m_strX509IssuerName;
        }
        /// <summary>
        /// Returns the serial-number text, or null when CertificateIdentifier had no
        /// X509SerialNumber.
        /// </summary>
        public string GetCertIssuerSerialNo()
        {
            return m_strX509SerialNumber;
        }
        /// <summary>
        /// Returns the top-level Subject text only. GetCertSubject gives the one from
        /// CertificateContent.
        /// </summary>
        public string GetSubject()
        {
            return m_strSubject;
        }
        /// <summary>
        /// Null means no ChainingOK element was present. A non-null Result may still be empty when
        /// the element had no recognised children.
        /// </summary>
        public Result IsChainingOK() { return m_objResultChainingOK; }
        /// <summary>
        /// Same null-versus-empty rule as IsChainingOK, applied to the ValidityPeriodOK element.
        /// </summary>
        public Result IsValidityPeriodOK() { return m_objResultValidityPeriodOK; }
        /// <summary>
        /// Null when the report carried no ExtensionsOK element. Otherwise returns the Result built
        /// from its last occurrence.
        /// </summary>
        public Result AreExtensionsOK() { return m_objResultExtensionsOK; }
        /// <summary>
        /// Raw CertificateValue text exactly as it appeared in the report, or null.
        /// </summary>
        public string GetCertValue() { return m_strCertValue; }
        public string GetCertVersion() { return m_strCertVersion; }
        /// <summary>
        /// DateTime.MinValue signals that NotBefore was not in the report.
        /// </summary>
        public DateTime GetCertValidityPeriodNotBefore() { return m_dtCertValidityPeriodNotBefore; }
        /// <summary>
        /// DateTime.MinValue signals that NotAfter was not in the report, and no ordering against
        /// NotBefore is guaranteed.
        /// </summary>
        public DateTime GetCertValidityPeriodNotAfter() { return m_dtCertValidityPeriodNotAfter; }
        public string GetCertSubject() { return m_strCertSubject; }
        /// <summary>
        /// Returns the internal ArrayList itself, not a copy, so it is never null. It holds
        /// Extension objects, and changes a caller makes to it are seen by every later caller.
        /// </summary>
        public ArrayList GetCertExtension() { return m_lstCertExtension; }
        /// <summary>
        /// Verdict on the certificate's signature mathematics, or null when SignatureOK lacked
        /// SigMathOK.
        /// </summary>
        public Result IsSigMathOK() { return m_objResultSigMathOK; }
        public string GetSignatureAlgorithm() { return m_strSignatureAlgo; }
        /// <summary>
        /// Null unless SignatureAlgorithm contained a Suitability child.
        /// </summary>
        public Result GetSignatureAlgorithmSuitability() { return m_objResultAlgoSuitability; }
        /// <summary>
        /// Returns the status verdict Result, or null when CertificateStatus had no CertStatusOK.
        /// </summary>
        public Result IsCertStatusOK() { return m_objResultIsCertStatusOk; }
        /// <summary>
        /// DateTime.MinValue when no RevocationInfo/RevocationDate was reported, which is also the
        /// case for a certificate not reported as revoked.
        /// </summary>
        public DateTime GetRevocationDate() { return m_dtRevocationDate; }
        /// <summary>
        /// Reason in Result form, or null when RevocationInfo had no RevocationReason child.
        /// </summary>
        public Result GetRevocationReason() { return m_objResultRevocationReason; }
        public string GetCrlIssuer() { return m_strCrlIssuer; }
        /// <summary>
        /// The shared CRL extension list, possibly mixing entries from several CRLValidity blocks.
        /// It is the same instance on every call.
        /// </summary>
        public ArrayList GetCrlExtensions() { return m_lstCrlExtension; }
        public string GetCrlURI() { return m_strCrlURI; }
        /// <summary>
        /// IssueTime from CRLIdentifier, or DateTime.MinValue when absent.
        /// </summary>
        public DateTime GetCrlIssueTime() { return m_dtCrlIssueTime; }
        public string GetCrlNumber() { return m_strCrlNumber; }
        public string GetCrlValue() { return m_strCrlValue; }
        public string GetCrlVersion() { return m_strCrlVersion; }
        /// <summary>
        /// The Signature verdict from CRLContent, which is separate from IsCrlSigMathOK's verdict
        /// under SignatureOK.
        /// </summary>
        public Result GetCrlSignature() { return m_objResultCrlSignature; }
        public DateTime GetCrlThisUpdate() { return m_dtCrlThisUpdate; }
        /// <summary>
        /// DateTime.MinValue here means the report gave no NextUpdate, not that the CRL is expired.
        /// </summary>
        public DateTime GetCrlNextUpdate() { return m_dtCrlNextUpdate; }
        public Result IsCrlSigMathOK() { return m_objResultCrlSigMathOK; }
        public string GetCrlSignatureAlgorithm() { return m_strCrlSignatureAlgo; }
        public Result GetCrlSignatureAlgorithmSuitability() { return m_objResultCrlSigAlgoSuitability; }
        /// <summary>
        /// Object built by CertificatePathValidity from the CRL branch's element, or null when the
        /// CRL evidence carried none.
        /// </summary>
        public CertificatePathValidity GetCrlCertificatePathValidity() { return m_objCrlCertificatePathValidity; }
        /// <summary>
        /// ProducedAt of the OCSP response, or DateTime.MinValue when no OCSPIdentifier supplied
        /// it.
        /// </summary>
        public DateTime GetOcspProducedAt() { return m_dtOcspProducedAt; }
        /// <summary>
        /// Text of ResponderID's first child, or null when no OCSP identifier was present.
        /// </summary>
        public string GetOcspResponderId() { return m_strResponderID; }
        public string GetOcspURI() { return m_strOcspURI; }
        public string GetOcspValue() { return m_strOcspValue; }
        public string GetOcspVersion() { return m_strOcspVersion; }
        /// <summary>
        /// Response-level OCSP extensions as the internal, never-null list. It is separate from the
        /// single-response list returned by the next getter.
        /// </summary>
        public ArrayList GetOcspResponseExtensions() { return m_lstOcspResponseExtension; }
        /// <summary>
        /// Extensions of the one processed response entry, that is, the first child of Responses.
        /// It is the internal list, not a copy.
        /// </summary>
        public ArrayList GetSingleOcspResponseExtensions() { return m_lstSignleOcspResponseExtension; }
        public string GetOcspSingleResponseHashAlgorithm() { return m_strOcspSingleResponseHashAlgorithm; }
        /// <summary>
        /// Returns the stored array itself. Its bytes are ASCII codes of the report text, and it is
        /// null when CertID had no IssuerKeyHash.
        /// </summary>
        public byte[] GetOcspSingleResponseIssuerKeyHash() { return m_byteArrOcspSingleResponseIssuerKeyHash; }
        /// <summary>
        /// Same as the key-hash getter: the stored array, holding character codes of the
        /// IssuerNameHash text, or null.
        /// </summary>
        public byte[] GetOcspSingleResponseIssuerNameHash() { return m_byteArrOcspSingleResponseIssuerNameHash; }
        /// <summary>
        /// Serial number text from the first response entry's CertID, or null.
        /// </summary>
        public string GetOcspSingleResponseSerialNumber() { return m_strOcspSingleResponseSerialNumber; }
        /// <summary>
        /// Status Result of the first response entry only. Other entries under Responses are never
        /// parsed.
        /// </summary>
        public Result GetOcspSingleResponseStatus() { return m_objResultOcspSingleResponseStatus; }
        public DateTime GetOcspSingleResponseNextUpdate() { return m_dtOcspSingleResponseNextUpdate; }
        /// <summary>
        /// Returns the DateTime parsed from the first response entry's ThisUpdate, or
        /// DateTime.MinValue when absent.
        /// </summary>
        public DateTime GetOcspSingleResponseThisUpdate() { return m_strOcspSingleResponseThisUpdate; }
        /// <summary>
        /// Verdict on the OCSP response signature mathematics, or null when absent.
        /// </summary>
        public Result IsOcspSigMathOK() { return m_objResultOcspSigMathOK; }
        public string GetOcspSignatureAlgorithm() { return m_strOcspSignatureAlgo; }
        /// <summary>
        /// Suitability of the OCSP signing algorithm, null unless reported.
        /// </summary>
        public Result GetOcspSignatureAlgorithmSuitability() { return m_objResultOcspAlgoSuitability; }
        /// <summary>
        /// Path-validity object from the OCSP branch, independent of the CRL one, or null when the
        /// OCSP evidence carried none.
        /// </summary>
        public CertificatePathValidity GetOcspCertificatePathValidity() { return m_objOcspCertificatePathValidity; }
        #endregion
    }
}
