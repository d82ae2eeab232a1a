// Part of the ADSS server stand-in (see AdssServer.cs): the time-stamping service (RFC 3161).
// application/timestamp-query in, application/timestamp-reply out, signed with the test CA's TSA
// key; the requested policy and nonce are honoured, the TSA certificate is sent when asked for.
using System;
using System.Collections;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509.Store;

namespace AdssServer
{
    public class TspService
    {
        /// <summary>The policy used when the request names none.</summary>
        public const string DefaultPolicy = "1.3.6.1.4.1.99999.1.1";
        private readonly TestCa m_ca;
        private long m_serial;

        public TspService(TestCa ca) { m_ca = ca; }

        public bool Serve(Exchange ex)
        {
            if (!ex.ContentType.StartsWith("application/timestamp-query", StringComparison.OrdinalIgnoreCase)) return false;
            TimeStampResponseGenerator responder;
            TimeStampRequest request;
            try { request = new TimeStampRequest(ex.Body); }
            catch (Exception e)
            {
                responder = new TimeStampResponseGenerator(new TimeStampTokenGenerator(m_ca.TsaKey.Private, m_ca.TsaCert, TspAlgorithms.Sha256, DefaultPolicy), TspAlgorithms.Allowed);
                ex.ReplyBytes(responder.GenerateFailResponse(Org.BouncyCastle.Asn1.Cmp.PkiStatus.Rejection, Org.BouncyCastle.Asn1.Cmp.PkiFailureInfo.BadDataFormat, e.Message).GetEncoded(), "application/timestamp-reply");
                return true;
            }
            TimeStampTokenGenerator tokens = new TimeStampTokenGenerator(m_ca.TsaKey.Private, m_ca.TsaCert, TspAlgorithms.Sha256, request.ReqPolicy ?? DefaultPolicy);
            tokens.SetCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new ArrayList { m_ca.TsaCert })));
            responder = new TimeStampResponseGenerator(tokens, TspAlgorithms.Allowed);
            TimeStampResponse response = responder.Generate(request, BigInteger.ValueOf(System.Threading.Interlocked.Increment(ref m_serial)), DateTime.UtcNow);
            ex.ReplyBytes(response.GetEncoded(), "application/timestamp-reply");
            return true;
        }
    }
}
