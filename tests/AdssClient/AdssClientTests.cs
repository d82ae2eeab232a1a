/*
 * Tests for the ADSS client API that run each request against a real HTTP listener on the loopback
 * address, plus offline round trips of its XML and ASN.1 encodings. Serve picks a free port and
 * answers a fixed number of requests on a background task, calling the test's handler for each
 * one. Write and Soap build the replies. Handlers record what the client sent into captured
 * variables, which the test reads after Send returns. That works because the handler records them
 * before it writes the reply the client is waiting for.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Com.Dallanix.ADSS.Client.API.Certification.CMC;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol;
using Com.Dallanix.ADSS.Client.API.Signature;
using Com.Dallanix.ADSS.Client.API.Signing;
using Com.Dallanix.ADSS.Client.API.SOAP;
using Com.Dallanix.ADSS.Client.API.Transporter;
using Com.Dallanix.ADSS.Client.API.Util;
using Com.Dallanix.ADSS.Client.API.Verification;
using Com.Dallanix.ADSS.Client.API.XKMS;
using Org.BouncyCastle.Cms;
using Xunit;
using BigInteger = Org.BouncyCastle.Math.BigInteger;
using GoSignResponseItem = Com.Dallanix.ADSS.Client.API.GoSign.Protocol.ResponseItem;
using GoSignSignature = Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Signature;

namespace AdssClient.Tests
{
    public class AdssClientTests
    {
        // Answers a_iRequests requests on 127.0.0.1 with the given handler; returns the URL. The
        // listener stays open: stopping it right after the last reply cuts off a chunked body on Mono.
        internal static string Serve(Action<HttpListenerContext> a_reply, int a_iRequests = 1)
        {
            // Binding to port 0 makes the OS choose a free port; the probe is stopped at once so
            // the HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Requests are handled one after another: GetContext blocks until the next request
            // arrives, so a test whose client sends fewer than a_iRequests requests leaves this
            // task waiting.
            Task.Run(() =>
            {
                for (int i = 0; i < a_iRequests; i++)
                {
                    var ctx = listener.GetContext();
                    a_reply(ctx);
                    // Closing the response ends it, so the client stops reading the body; handlers
                    // only fill in status, headers and body.
                    ctx.Response.Close();
                }
            });
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// Reads the whole request body as ASCII; several handlers call it only to take in the
        /// request before replying.
        /// </summary>
        static string Body(HttpListenerContext a_ctx)
        {
            return new StreamReader(a_ctx.Request.InputStream, Encoding.ASCII).ReadToEnd();
        }

        internal static void Write(HttpListenerContext a_ctx, string a_strContentType, string a_strBody)
        {
            // With ContentLength64 set from the byte count the reply is not chunked; any non-ASCII
            // character in a_strBody is encoded as '?'.
            byte[] arrBody = Encoding.ASCII.GetBytes(a_strBody);
            a_ctx.Response.ContentType = a_strContentType;
            a_ctx.Response.ContentLength64 = arrBody.Length;
            a_ctx.Response.OutputStream.Write(arrBody, 0, arrBody.Length);
        }

        /// <summary>
        /// Wraps a payload in a SOAP 1.1 envelope and body, for the DSS and XKMS replies below.
        /// </summary>
        static string Soap(string a_strPayload)
        {
            return "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + a_strPayload + "</soap:Body></soap:Envelope>";
        }

        [Fact]
        public void SignatureVerification_DssReplyBuildsVerificationReport()
        {
            // Filled on the listener task with the raw request body, so the test can check what
            // the client serialised.
            string strSent = null;
            string url = Serve(ctx =>
            {
                strSent = Body(ctx);
                Write(ctx, "text/xml", Soap("<VerifyResponse><Result><ResultMajor>urn:Success</ResultMajor></Result>"
                    + "<OptionalOutputs><VerificationReport><IndividualReport><Details><CertificatePathValidity>"
                    + "<PathValiditySummary><ResultMajor>urn:valid</ResultMajor></PathValiditySummary>"
                    + "</CertificatePathValidity></Details></IndividualReport></VerificationReport></OptionalOutputs></VerifyResponse>"));
            });
            var request = new SignatureVerificationRequest("client", "T-2");
            // In DSS mode the reply is read as a SOAP VerifyResponse, and the path validity
            // summary is taken from its VerificationReport.
            request.SetRequestMode(VerificationRequest.DSS);
            request.AddSignatureInfo(new SignatureInfo("sig-1", new byte[] { 9, 8, 7 }, SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7));

            var response = (VerificationResponse)request.Send(url);

            // The signature bytes must travel Base64-encoded: 9, 8, 7 gives "CQgH".
            Assert.Contains(Convert.ToBase64String(new byte[] { 9, 8, 7 }), strSent);
            var path = (Com.Dallanix.ADSS.Client.API.Verification.Report.CertificatePathValidity)
                response.GetVerificationReport().GetCertificatePathValidity()[0];
            Assert.Equal("urn:valid", path.GetPathValiditySummary().GetResultMajor());
        }

        [Fact]
        public void SignatureVerification_HttpFailureReasonGivesItsErrorCode()
        {
            string url = Serve(ctx =>
            {
                Body(ctx);
                // This failure is reported only in headers, with an empty multipart body holding
                // just the closing boundary; the number after "Error:" in FAILURE_REASON becomes
                // the error code, here 10052.
                ctx.Response.Headers.Add("STATUS", "FAILED");
                ctx.Response.Headers.Add("FAILURE_REASON", "Error: 10052 Unknown verification profile");
                Write(ctx, "multipart/form-data; boundary=b1", "--b1--\r\n");
            });
            // No request mode is set here, so the default mode is used, and the header-based
            // failure above must be read in that mode.
            var request = new SignatureVerificationRequest("client", "T-3");
            request.AddSignatureInfo(new SignatureInfo("sig-1", new byte[] { 9, 8, 7 }, SignatureInfo.SIGNED_DOCUMENT_TYPE_PKCS7));

            var response = (VerificationResponse)request.Send(url);

            Assert.False(response.IsSuccessful());
            Assert.Equal(10052, response.GetErrorCode());
        }

        [Fact]
        public void PdfAndOfficeSigning_DssFailureMessageGivesItsErrorCode()
        {
            string url = Serve(ctx =>
            {
                Body(ctx);
                Write(ctx, "text/xml", Soap("<SignResponse Profile=\"p\" RequestID=\"r\"><Result><ResultMajor>urn:oasis:names:tc:dss:1.0:resultmajor:RequesterError</ResultMajor>"
                    + "<ResultMessage>Error: 10052 Unknown signing profile</ResultMessage></Result></SignResponse>"));
            }, 2);
            // The documents come from helpers in other test classes; each request is switched to
            // DSS so both receive the SOAP RequesterError reply.
            var pdf = new PdfSigningRequest("client", AdssPdf.Tests.PdfLocalSigningTests.MakePdf());
            pdf.SetRequestMode(SigningRequest.DSS);
            var office = new OfficeSigningRequest("client", Security.Tests.RalleNia.OfficeTestDocs.Make(true), OfficeSigningRequest.MIME_TYPE_WORD);
            office.SetSetupId(Security.Tests.RalleNia.OfficeTestDocs.SetupId);
            office.SetRequestMode(SigningRequest.DSS);

            foreach (SigningRequest request in new SigningRequest[] { pdf, office })
            {
                // Both request types must take the code from ResultMessage: "Error: 10052 Unknown
                // signing profile" gives 10052.
                Assert.Equal(10052, request.Send(url).GetErrorCode());
            }
        }

        [Fact]
        public void HttpTransporter_SendsSetHeadersAndWholeChunkedBodiesAgainAndAgain()
        {
            var clients = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // 3 × 1024 × 1024 = 3,145,728 random bytes, with a fixed seed, sent chunked so the
            // body arrives in many pieces and must be read to its end.
            byte[] arrBody = new byte[3 * 1024 * 1024];
            new Random(7).NextBytes(arrBody);
            string url = Serve(ctx =>
            {
                Body(ctx);
                clients.Enqueue(ctx.Request.Headers["X-Client"]);
                // With SendChunked and no content length the client can find the end of the body
                // only from the final chunk.
                ctx.Response.SendChunked = true;
                ctx.Response.OutputStream.Write(arrBody, 0, arrBody.Length);
            }, 2);
            var transporter = new HTTPTransporter(url);
            // Set once, the header must go with every send on this transporter; the queue checks
            // both requests carried it.
            transporter.setRequestHeader("X-Client", "c1");

            // The same transporter sends twice, and each reply must come back whole and equal to
            // the 3 MB body.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(HTTPTransporter.OK, transporter.Send(Encoding.ASCII.GetBytes("ping")));
                Assert.Equal(arrBody, transporter.GetResponseBody());
            }
            // A ConcurrentQueue is used because the listener task adds to it while the test thread
            // reads it.
            Assert.Equal(new[] { "c1", "c1" }, clients);
        }

        [Fact]
        public void HttpTransporter_NonOkRepliesReleaseTheirConnection()
        {
            string url = Serve(ctx =>
            {
                Body(ctx);
                // A 202 status is not OK, so the transporter returns the status code itself
                // instead of HTTPTransporter.OK.
                ctx.Response.StatusCode = 202;
                Write(ctx, "text/plain", "queued");
            }, 4);
            // Four transporters in a row send to one host; each has a short timeout, so a send
            // that had to wait for a connection fails instead of hanging.
            for (int i = 0; i < 4; i++)
            {
                var transporter = new HTTPTransporter(url);
                transporter.SetTimeout(10);
                Assert.Equal(202, transporter.Send(Encoding.ASCII.GetBytes("ping")));
            }
        }

        [Fact]
        public void SoapEnvelope_PublishKeepsHeaderElementsAndAttributes()
        {
            // The same check runs for both SOAP versions the envelope supports.
            foreach (string strVersion in new[] { SOAPEnvelope.SOAP_VERSION_1_1, SOAPEnvelope.SOAP_VERSION_1_2 })
            {
                var parts = new XmlDocument();
                // The Header element carries an Id attribute and a child in its own namespace;
                // Ping becomes the body.
                parts.LoadXml("<parts><Header Id=\"h1\"><wsse:Security xmlns:wsse=\"urn:wsse\"><wsse:Token>t1</wsse:Token></wsse:Security></Header><Ping/></parts>");
                var envelope = new SOAPEnvelope();
                envelope.SetSoapVersion(strVersion);
                envelope.SetHeader(new SOAPHeader((XmlElement)parts.DocumentElement.FirstChild));
                envelope.SetBody(new SOAPBody((XmlElement)parts.DocumentElement.LastChild));
                var ms = new MemoryStream();
                envelope.Publish(ms);
                ms.Position = 0;

                // Parsing the published bytes back must keep the header's attribute, the child's
                // namespace and its text.
                XmlElement header = new SOAPEnvelope(ms).GetHeader().GetHeaderElement();
                Assert.Equal("h1", header.GetAttribute("Id"));
                Assert.Equal("urn:wsse", header.FirstChild.NamespaceURI);
                Assert.Equal("t1", header.FirstChild.InnerText);
            }
        }

        [Fact]
        public void AuthorisationData_Sha224DigestIsTheDeclaredOne()
        {
            // The three ASCII bytes "abc" are hashed with SHA-224; the expected value is that
            // digest in hex, compared after BitConverter's dashes are removed.
            var data = new AuthorisationData("client", Encoding.ASCII.GetBytes("abc"), AuthorisationData.CONTENT_TYPE_DOCUMENT);
            data.SetHashAlgorithm(AuthorisationData.HASH_ALGO_SHA224);
            var xml = new XmlDocument();
            xml.Load(new MemoryStream(data.GetAuthorisationData()));

            Assert.Equal("SHA224", xml.SelectSingleNode("//DigestMethod").InnerText);
            Assert.Equal("23097D223405D8228642A477BDA255B32AADBCE4BDA0B3F7E36C9DA7",
                BitConverter.ToString(Convert.FromBase64String(xml.SelectSingleNode("//DigestValue").InnerText)).Replace("-", ""));
        }

        [Fact]
        public void SignatureAssembly_HttpReplyGivesDocument()
        {
            string strDocumentId = null, strSent = null;
            string url = Serve(ctx =>
            {
                // The document id travels in the DOCUMENT_ID header, and the body is the raw
                // signature bytes with no encoding.
                strDocumentId = ctx.Request.Headers["DOCUMENT_ID"];
                strSent = Body(ctx);
                // Success is signalled by the RESPONSE_STATUS header, and the whole reply body
                // becomes the assembled document.
                ctx.Response.Headers.Add("RESPONSE_STATUS", "SUCCESS");
                Write(ctx, "application/pdf", "assembled");
            });
            var request = new SignatureAssemblyRequest("client", Encoding.ASCII.GetBytes("sig"), "doc-7");

            var response = (SignatureAssemblyResponse)request.Send(url);

            Assert.Equal("doc-7", strDocumentId);
            Assert.Equal("sig", strSent);
            // The client's error message is used as the assertion message, so a failure shows why.
            Assert.True(response.IsSuccessful(), response.GetErrorMessage());
            Assert.Equal("assembled", Encoding.ASCII.GetString(response.GetDocument()));
        }

        [Fact]
        public void GoSignRequest_XmlRoundTrip()
        {
            var request = new GoSignRequest(GoSignRequest.REQUEST_TYPE_SIGNING, "wf-1");
            var parameters = new SigningParameters();
            parameters.SetFieldName("Signature1");
            parameters.SetPageNo(2);
            parameters.SetReason("approve");
            request.SetSigningParameters(parameters);
            var signature = new GoSignSignature();
            signature.SetType("PKCS1");
            signature.SetId("s1");
            signature.AddHashInfo("SHA256", new byte[] { 1, 2 });
            signature.SetSignatureValue(new byte[] { 3, 4 });
            request.AddSignature(signature);

            var parsed = new GoSignRequest();
            // The request is written to XML, encoded as UTF-8 and parsed into an empty request;
            // every field set above must come back.
            parsed.Parse(Encoding.UTF8.GetBytes(request.ToXML().OuterXml));

            Assert.Equal("wf-1", parsed.GetWorkFlowId());
            Assert.Equal("Signature1", parsed.GetSigningParameters().GetFieldName());
            Assert.Equal(2, parsed.GetSigningParameters().GetPageNo());
            Assert.Equal("approve", parsed.GetSigningParameters().GetReason());
            GoSignSignature back = parsed.GetSignatures()[0];
            Assert.Equal("PKCS1", back.GetType());
            Assert.Equal("SHA256", back.GetHashingAlgorithm());
            Assert.Equal(new byte[] { 1, 2 }, back.GetHashValue());
            Assert.Equal(new byte[] { 3, 4 }, back.GetSignatureValue());
        }

        [Fact]
        public void GoSignResponse_ParseReadsWhatToXmlWrites()
        {
            // One item of each of three types; after parsing, the items are looked up by type in a
            // Hashtable, so each type can appear only once.
            var response = new GoSignResponse(GoSignResponse.SUCCESS);
            var hash = new GoSignResponseItem(GoSignResponseItem.HASH);
            hash.SetHash(new byte[] { 5, 6, 7 });
            response.AddResponseItem(hash);
            var keyBag = new GoSignResponseItem(GoSignResponseItem.KEY_BAG);
            keyBag.SetKeyBag(new byte[] { 8 });
            response.AddResponseItem(keyBag);
            var verify = new GoSignResponseItem(GoSignResponseItem.SIGNATURE_VERIFY_INFO);
            var info = new SignatureVerifyInfo("v1");
            info.SetAssertionStatus("VALID");
            verify.AddSignatureVerifyInfo(info);
            response.AddResponseItem(verify);

            // Created without a status; Parse fills the response in from the XML.
            var parsed = new GoSignResponse(null);
            parsed.Parse(Encoding.UTF8.GetBytes(response.ToXML().OuterXml));

            Hashtable items = parsed.GetResponseItems();
            Assert.Equal(new byte[] { 5, 6, 7 }, ((GoSignResponseItem)items[GoSignResponseItem.HASH]).GetHash());
            Assert.Equal(new byte[] { 8 }, ((GoSignResponseItem)items[GoSignResponseItem.KEY_BAG]).GetKeyBag());
            Assert.Equal("VALID", ((GoSignResponseItem)items[GoSignResponseItem.SIGNATURE_VERIFY_INFO])
                .GetSignatureVerifyInfos()[0].GetAssertionStatus());
        }

        [Fact]
        public void XkmsValidate_ReceiverResultIsNotSuccessful()
        {
            string url = Serve(ctx =>
            {
                Body(ctx);
                // An XKMS result whose major code is Receiver and whose minor code is Failure; the
                // error message must begin with the major code and the result must count as
                // unsuccessful.
                Write(ctx, "text/xml", Soap("<ValidateResult xmlns=\"http://www.w3.org/2002/03/xkms#\" "
                    + "ResultMajor=\"http://www.w3.org/2002/03/xkms#Receiver\" ResultMinor=\"http://www.w3.org/2002/03/xkms#Failure\"/>"));
            });
            var request = new ValidateRequest(ValidateRequest.RESPONDWITH_X509CERT);
            request.SetKeyInfo(new byte[] { 1, 2, 3 });

            var result = (ValidateResult)request.Send(url);

            Assert.StartsWith("Major Result: http://www.w3.org/2002/03/xkms#Receiver", result.GetErrorMessage());
            Assert.False(result.IsSuccessful());
        }

        [Fact]
        public void CmcRevocationRequest_EncodedRequestParsesBack()
        {
            // Issuer name, serial number 4096 and a reason are DER-encoded; decoding those bytes
            // must give back each value and classify them as a full revoke request.
            byte[] arrEncoded = new CmcRevocationRequest("CN=Test CA,O=Test", BigInteger.ValueOf(4096), "keyCompromise").GetEncoded();

            var parsed = new CmcRevocationRequest(arrEncoded);

            Assert.Equal("CN=Test CA,O=Test", parsed.GetIssuerDN());
            Assert.Equal(BigInteger.ValueOf(4096), parsed.GetCertificateSerialNumber());
            Assert.Equal("keyCompromise", parsed.GetRevocationReason());
            Assert.Equal(Constant.FULL_REVOKE_REQUEST, CmcUtil.GetRequestType(arrEncoded));
        }

        [Fact]
        public void CmsSignature_LocalSignatureVerifies()
        {
            X509Certificate2 cert = TestCertificate.Create();
            byte[] arrData = Encoding.ASCII.GetBytes("document");
            var cms = new ASC_CmsSignature(arrData);
            cms.SetSignerCertificate(cert);
            cms.SetSignerCertificateChain(new X509Certificate2Collection(cert));

            // Signing is split in two: the CMS object yields the bytes to sign, the private key
            // makes a SHA-256 RSA signature over them, and GetCmsSignature builds the CMS
            // structure around that signature.
            byte[] arrToBeSigned = cms.GetToBeSignedData();
            byte[] arrPkcs1 = ((RSACryptoServiceProvider)cert.PrivateKey).SignData(arrToBeSigned, "SHA256");
            // The content is passed separately, so the signer must verify over the original
            // document bytes.
            var signed = new CmsSignedData(new CmsProcessableByteArray(arrData), cms.GetCmsSignature(arrPkcs1));

            foreach (SignerInformation signer in signed.GetSignerInfos().GetSigners())
            {
                // Each signer is verified against the same certificate, parsed by BouncyCastle
                // from its DER bytes.
                Assert.True(signer.Verify(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData)));
            }
            // Exactly one signer must be present, so the loop above is not passing vacuously.
            Assert.Equal(1, signed.GetSignerInfos().Count);
        }
    }
}
