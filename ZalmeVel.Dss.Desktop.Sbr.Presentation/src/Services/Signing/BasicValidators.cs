/*
 * Two first checks on a document file behind one interface: XmlWellFormedValidator reads the whole
 * file, while XbrlBasicValidator reads only as far as the root element and checks its name and
 * namespace. Both turn an XmlException into false; other exceptions, such as a missing file, pass
 * to the caller.
 */
using System.Xml;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    /// <summary>A first check of a document file before it is shown or signed.</summary>
    public interface IBasicValidator
    {
        bool IsValid(string path);
    }

    /// <summary>The file parses as XML.</summary>
    public class XmlWellFormedValidator : IBasicValidator
    {
        public bool IsValid(string path)
        {
            try
            {
                using (var reader = XmlReader.Create(path))
                {
                    // The empty loop reads every node, because a syntax error only surfaces when
                    // the reader reaches it.
                    while (reader.Read())
                    {
                    }
                }
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }

    /// <summary>The root element is an XBRL instance (xbrli:xbrl).</summary>
    public class XbrlBasicValidator : IBasicValidator
    {
        private const string XbrlInstanceNamespace = "http://www.xbrl.org/2003/instance";

        public bool IsValid(string path)
        {
            try
            {
                using (var reader = XmlReader.Create(path))
                {
                    // MoveToContent skips the declaration, comments and whitespace onto the root
                    // element, so errors later in the file go unseen here.
                    reader.MoveToContent();
                    return reader.LocalName == "xbrl" && reader.NamespaceURI == XbrlInstanceNamespace;
                }
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
