using System;
using System.Collections;
using System.Xml;

namespace Com.Dallanix.ADSS.Client.API.Verification.Report
{
    /// <summary>
    /// Reads a VerificationReport element: every CertificatePathValidity and every
    /// CertificateValidity found under it (outside another of these two) is built in document
    /// order. Elements are matched by local name, so any namespace prefix is accepted.
    /// </summary>
    public class VerificationReport
    {
        private ArrayList m_lstCertificatePathValidity = new ArrayList();
        private ArrayList m_lstCertificateValidity = new ArrayList();

        public VerificationReport(XmlNode a_xmlNodeVerificationReport)
        {
            Read(a_xmlNodeVerificationReport);
        }

        private void Read(XmlNode a_xmlNode)
        {
            foreach (XmlNode objNode in a_xmlNode.ChildNodes)
            {
                switch (objNode.LocalName)
                {
                    case "CertificatePathValidity":
                        m_lstCertificatePathValidity.Add(new CertificatePathValidity(objNode));
                        break;
                    case "CertificateValidity":
                        m_lstCertificateValidity.Add(new CertificateValidity(objNode));
                        break;
                    default:
                        Read(objNode);
                        break;
                }
            }
        }

        public ArrayList GetCertificatePathValidity()
        {
            return m_lstCertificatePathValidity;
        }

        public ArrayList GetCertificateValidity()
        {
            return m_lstCertificateValidity;
        }
    }
}
