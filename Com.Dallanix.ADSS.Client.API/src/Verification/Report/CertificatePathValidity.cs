/*
 * Reads one certificate path validity node from a verification report into plain values when the
 * object is constructed. The constructor walks only the direct children and matches them by local
 * name, so any namespace prefix is accepted. PathValiditySummary fills a Result,
 * CertificateIdentifier supplies the issuer name and serial number, and each CertificateValidity
 * under PathValidityDetail becomes a CertificateValidity object. Other children are ignored, and
 * the getters return what parsing stored.
 */
using System;
using System.Collections;
using System.Xml;
using System.Runtime;

namespace Com.Dallanix.ADSS.Client.API.Verification.Report
{
    public class CertificatePathValidity
    {
        /// <summary>
        /// Keeps the node passed in; parsing happens once in the constructor, so later edits to the
        /// node are not picked up.
        /// </summary>
        private XmlNode m_xmlNodeCertificatePathValidity;

        private ArrayList m_lstCertificateValidity = new ArrayList();

        /// <summary>
        /// Stays null unless a PathValiditySummary element has at least one child node.
        /// </summary>
        private Result m_objResultPathValiditySummary = null;

        private String m_strX509IssuerName;
        private String m_strX509SerialNumber;

        public CertificatePathValidity(XmlNode a_xmlNodeCertificatePathValidity)
        {
            m_xmlNodeCertificatePathValidity = a_xmlNodeCertificatePathValidity;

            XmlNodeList lstNodes = a_xmlNodeCertificatePathValidity.ChildNodes;
            foreach (XmlNode objNode in lstNodes)
            {
                switch (objNode.LocalName)
                {
                    case "PathValiditySummary":
                        XmlNodeList lstValidityNode = objNode.ChildNodes;
                        if (lstValidityNode != null)
                        {
                            foreach (XmlNode objChild in lstValidityNode)
                            {
                                // The Result is created on the first child of any name, even one
                                // matching no case, so such a summary still yields an empty
                                // Result; a second PathValiditySummary reuses it, and later values
                                // overwrite earlier ones.
                                if(m_objResultPathValiditySummary == null)
                                {
                                    m_objResultPathValiditySummary = new Result();
                                }

                                switch (objChild.LocalName)
                                {
                                    case "ResultMajor":
                                        m_objResultPathValiditySummary.SetResultMajor(objChild.InnerText);
                                        break;
                                    case "ResultMinor":
                                        m_objResultPathValiditySummary.SetResultMinor(objChild.InnerText);
                                        break;
                                    case "ResultMessage":
                                        m_objResultPathValiditySummary.SetResultMessage(objChild.InnerText);
                                        break;
                                }
                            }
                        }
                        break;

                    case "CertificateIdentifier":
                        XmlNodeList lstIdentifierNode = objNode.ChildNodes;
                        if (lstIdentifierNode != null)
                        {
                            foreach (XmlNode objChild in lstIdentifierNode)
                            {
                                // If identifier children repeat, the last value read wins.
                                switch (objChild.LocalName)
                                {
                                    case "X509IssuerName":
                                        m_strX509IssuerName = objChild.InnerText;
                                        break;
                                    case "X509SerialNumber":
                                        m_strX509SerialNumber = objChild.InnerText;
                                        break;
                                }
                            }
                        }
                        break;

                    case "PathValidityDetail":
                        XmlNodeList lstNodesValidityDetail = objNode.ChildNodes;

                        CertificateValidity objCertificateValidity = null;
                        // Every CertificateValidity child is parsed by its own constructor and
                        // appended in document order; several PathValidityDetail elements add to
                        // the same list.
                        foreach (XmlNode objXmlNodeValidity in lstNodesValidityDetail)
                        {
                            if (objXmlNodeValidity.LocalName.Equals("CertificateValidity"))
                            {
                                objCertificateValidity = new CertificateValidity(objXmlNodeValidity);
                                m_lstCertificateValidity.Add(objCertificateValidity);
                            }
                        }
                        break;
                }
            }
        }

        public Result GetPathValiditySummary()
        {
            return m_objResultPathValiditySummary;
        }

        /// <summary>
        /// Returns the X509IssuerName text from CertificateIdentifier, or null if none was present.
        /// </summary>
        public String GetSignerCertIssureName()
        {
            return m_strX509IssuerName;
        }

        public String GetSignerCertSerialNo()
        {
            return m_strX509SerialNumber;
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by the caller alter this object; it is
        /// empty, not null, when no detail was present.
        /// </summary>
        public ArrayList GetCertValidity()
        {
            return m_lstCertificateValidity;
        }
    }
}
