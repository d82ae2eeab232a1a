/*
 * A console program that builds one PDF signing request from local files and command-line
 * arguments, sends it to a signing server and saves the signed PDF. The request is filled in by a
 * fixed run of setter calls: input document, profile, hand-signature image, field, hash options,
 * appearance XML, certificate and signature type and mode. Only then is Send called. The reply is
 * saved only when it reports success and carries a null or empty error message; otherwise its code
 * and message are printed. The inner try covers sending and saving, and the outer one covers
 * reading the files and setting up the request.
 */
using System;
using Com.Dallanix.ADSS.Client.API.Signing.PDF;
using System.IO;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF
{
    class Test_Main
    {
        public static void Main(string[] args)
        {
            // Arguments, each optional: input PDF, output PDF, hand-signature image, appearance XML,
            // signer certificate, server URL.
            String strInput = args.Length > 0 ? args[0] : "D:\\Office Work\\Client Support\\SigningHub\\test_input_unsigned.pdf";
            // The output path is used only at the very end, when a signed document is written.
            String strOutput = args.Length > 1 ? args[1] : "D:\\Office Work\\Client Support\\SigningHub\\test_input_signed.pdf";
            // The server URL is the sixth argument, so it can only be given when all five before
            // it are given too; with two arguments, input and output come from them and the URL
            // falls back to the default.
            String strADSSServerURL = args.Length > 5 ? args[5] : "http://localhost:8777/adss/signing/dss";
            // Assigned once the input file has been read; it is used only inside the try.
            PdfSigningRequest objPdfSigReq = null;

            try
            {
                // Prints the start time in a fixed, culture-independent format.
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss zzz", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                {
                    // A missing or unreadable input file throws here and is handled by the outer
                    // catch.
                    byte[] byteDataFile = File.ReadAllBytes(strInput);
                    // The request holds the whole input PDF in memory as bytes.
                    objPdfSigReq = new Signing.PdfSigningRequest("samples_test_client", byteDataFile);
                    // The profile is fixed in code and cannot be changed from the arguments.
                    objPdfSigReq.SetProfileId("adss:signing:profile:005");
                    {
                        // The image is the third argument, read into bytes before it is handed to
                        // the request.
                        byte[] bytHandSignatureImage = File.ReadAllBytes(args.Length > 2 ? args[2] : "D:\\Office Work\\Client Support\\SigningHub\\sample-signature.jpg");
                        objPdfSigReq.SetHandSignature(bytHandSignatureImage);
                        // Unlike the first timestamp, this one uses the machine's current culture
                        // format.
                        Console.WriteLine(DateTime.Now.ToString());
                        objPdfSigReq.SetSigningField("Signature1");
                        // Space reserved in the PDF for the signature; a signature larger than
                        // this does not fit.
                        objPdfSigReq.SetSignatureDictionarySize(40980);
                        // Turns on local hashing, with the digest worked out on the client using
                        // the algorithm set below.
                        objPdfSigReq.SetLocalHash(true);

                        // Both hash settings are given the same algorithm name.
                        objPdfSigReq.SetHashAlgorithm("SHA256");
                        objPdfSigReq.SetLocalDigestAlgorithm("SHA256");
                        {
                            byte[] byteSignElementData = File.ReadAllBytes(args.Length > 3 ? args[3] : "D:\\Office Work\\Client Support\\SigningHub\\appearance.xml");
                            // The appearance XML is passed as raw bytes; parsing happens inside
                            // the request.
                            objPdfSigReq.SetSignatureAppearance(byteSignElementData);
                            // The certificate is passed as a path string, while the other inputs
                            // are read into bytes here.
                            objPdfSigReq.SetSignerCertificate(args.Length > 4 ? args[4] : "D:\\Office Work\\Client Support\\SigningHub\\certificate.cer");

                            // Signature type, signature mode and request mode are all taken from
                            // constants on the request class.
                            objPdfSigReq.SetPadesSignatureType(PdfSigningRequest.PADES_BES);
                            objPdfSigReq.SetPdfSignatureMode(Signing.PdfSigningRequest.SIGNATURE_MODE_DETACHED);
                            objPdfSigReq.SetRequestMode(Signing.PdfSigningRequest.DSS);


                            {
                                {
                                    {
                                        {
                                            {
                                                // Failures in sending or saving are caught here, so
                                                // they never reach the outer catch.
                                                try
                                                {
                                                    // Send returns a general response that is cast to
                                                    // the PDF type; if the object is of another type,
                                                    // the cast throws and the catch below reports it.
                                                    PdfSigningResponse objPdfSigRes = (PdfSigningResponse)objPdfSigReq.Send(strADSSServerURL);
                                                    // A successful reply can still carry an error
                                                    // message, so the message is checked below before
                                                    // the document is saved.
                                                    if (objPdfSigRes.IsSuccessful())
                                                    {
                                                        Console.Out.WriteLine("ADSS Response : ");

                                                        // The code, message and both result values are
                                                        // printed even when the call succeeded.
                                                        int iErrorCode = objPdfSigRes.GetErrorCode();
                                                        Console.Out.WriteLine("\t Error Code : " + iErrorCode);
                                                        String strErrorMsg = objPdfSigRes.GetErrorMessage();
                                                        Console.Out.WriteLine("\t Error Message : " + strErrorMsg);
                                                        String strResultMinor = objPdfSigRes.GetResultMinor();
                                                        Console.Out.WriteLine("\t Result Minor : " + strResultMinor);
                                                        String strResultMajor = objPdfSigRes.GetResultMajor();
                                                        Console.Out.WriteLine("\t Result Major : " + strResultMajor);

                                                        // Only a null or empty message counts as no error.
                                                        if (!String.IsNullOrEmpty(strErrorMsg))
                                                        {
                                                            Console.Out.WriteLine("Failed to  sign document");
                                                        }
                                                        else
                                                        {
                                                            Console.Out.WriteLine("Successfully signed document");
                                                            // WriteAllBytes replaces any file already at the
                                                            // output path.
                                                            File.WriteAllBytes(strOutput, objPdfSigRes.GetDocument());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The failure branch prints only the code and the
                                                        // message, not the result values.
                                                        Console.Out.WriteLine("Failed to  sign document");
                                                        Console.Out.WriteLine("\t Error Code : " + objPdfSigRes.GetErrorCode());
                                                        Console.Out.WriteLine("\t Error Message : " + objPdfSigRes.GetErrorMessage());
                                                    }

                                                    // Waits for a key press so the console output stays
                                                    // visible.
                                                    Console.Read();
                                                }
                                                catch (Exception ex)
                                                {
                                                    // This WriteLine overload treats the first string as
                                                    // a format, and the exception is never inserted, so
                                                    // only the fixed text is printed.
                                                    Console.Out.WriteLine("Failed to sign document", ex);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures from reading the files and building the request, which happen
                // before the inner try starts.
                Console.Out.WriteLine("Failed to sign document", e);
            }
        }
    }
}
