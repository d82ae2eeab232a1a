using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using iTextSharp.text.pdf;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    /// <summary>
    /// Collects certificates, CRLs and OCSP responses and the signatures they validate, and writes
    /// them as the /DSS dictionary of the catalog: /Certs, /CRLs and /OCSPs arrays of streams and a
    /// /VRI entry per signature, keyed by the uppercase hex SHA-1 of the signature. Register*
    /// returns the index of the data in its array; equal data is registered once.
    /// </summary>
    public class PdfDocumentSecurityStore
    {
        private readonly List<byte[]> m_listCerts = new List<byte[]>();
        private readonly List<byte[]> m_listCrls = new List<byte[]>();
        private readonly List<byte[]> m_listOcspResps = new List<byte[]>();
        private readonly List<Tuple<byte[], int?[], int?[], int?[]>> m_listSignatures = new List<Tuple<byte[], int?[], int?[], int?[]>>();

        public int RegisterCertificate(byte[] a_byteArrCert) { return Register(m_listCerts, a_byteArrCert); }

        public int RegisterCrl(byte[] a_byteArrCrl) { return Register(m_listCrls, a_byteArrCrl); }

        public int RegisterOcspResp(byte[] a_byteArrOcspResp) { return Register(m_listOcspResps, a_byteArrOcspResp); }

        public void RegisterSignature(byte[] a_byteArrSignature, int?[] a_iArrCerts, int?[] a_iArrOcspResps, int?[] a_iArrCrls)
        {
            m_listSignatures.Add(Tuple.Create(a_byteArrSignature, a_iArrCerts, a_iArrOcspResps, a_iArrCrls));
        }

        /// <summary>
        /// Adds the store to the document of an append-mode stamper and writes the catalog again
        /// under its own object number, since only changed objects go into the new revision.
        /// </summary>
        public void WriteTo(PdfStamper a_objStamper)
        {
            PdfWriter writer = a_objStamper.Writer;
            PdfIndirectReference[] certs = AddStreams(writer, m_listCerts);
            PdfIndirectReference[] crls = AddStreams(writer, m_listCrls);
            PdfIndirectReference[] ocsps = AddStreams(writer, m_listOcspResps);

            PdfDictionary vri = new PdfDictionary();
            foreach (Tuple<byte[], int?[], int?[], int?[]> sig in m_listSignatures)
            {
                PdfDictionary entry = new PdfDictionary();
                PutArray(writer, entry, "Cert", certs, sig.Item2);
                PutArray(writer, entry, "OCSP", ocsps, sig.Item3);
                PutArray(writer, entry, "CRL", crls, sig.Item4);
                String key = BitConverter.ToString(SHA1.Create().ComputeHash(sig.Item1)).Replace("-", "");
                vri.Put(new PdfName(key), writer.AddToBody(entry).IndirectReference);
            }

            PdfDictionary dss = new PdfDictionary();
            PutArray(writer, dss, "Certs", certs, null);
            PutArray(writer, dss, "OCSPs", ocsps, null);
            PutArray(writer, dss, "CRLs", crls, null);
            dss.Put(new PdfName("VRI"), writer.AddToBody(vri).IndirectReference);

            PdfReader reader = a_objStamper.Reader;
            reader.Catalog.Put(new PdfName("DSS"), writer.AddToBody(dss).IndirectReference);
            writer.AddToBody(reader.Catalog, ((PdfIndirectReference)reader.Trailer.Get(PdfName.Root)).Number);
        }

        private static int Register(List<byte[]> a_list, byte[] a_byteArrData)
        {
            int index = a_list.FindIndex(x => x.SequenceEqual(a_byteArrData));
            if (index < 0)
            {
                a_list.Add(a_byteArrData);
                index = a_list.Count - 1;
            }
            return index;
        }

        private static PdfIndirectReference[] AddStreams(PdfWriter a_writer, List<byte[]> a_list)
        {
            return a_list.Select(data =>
            {
                PdfStream stream = new PdfStream(data);
                stream.FlateCompress();
                return a_writer.AddToBody(stream).IndirectReference;
            }).ToArray();
        }

        // Puts an indirect array of the given references (all of them when a_iArrIndexes is null);
        // nothing is put when there are none.
        private static void PutArray(PdfWriter a_writer, PdfDictionary a_dict, String a_strKey, PdfIndirectReference[] a_refs, int?[] a_iArrIndexes)
        {
            IEnumerable<PdfIndirectReference> refs = a_iArrIndexes == null ? a_refs
                : a_iArrIndexes.Where(i => i.HasValue).Select(i => a_refs[i.Value]);
            PdfArray array = new PdfArray(refs.Cast<PdfObject>().ToList());
            if (array.Size > 0)
            {
                a_dict.Put(new PdfName(a_strKey), a_writer.AddToBody(array).IndirectReference);
            }
        }
    }
}
