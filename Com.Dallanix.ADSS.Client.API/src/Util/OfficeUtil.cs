/*
 * Reads signature lines from Word and Excel Office Open XML packages and works out which of them
 * carry a verified signature. Each entry point detects the document kind from package part names
 * and then hands off to a Word or an Excel routine. Word lines are read through the OpenXml SDK,
 * and Excel lines by scanning numbered VML drawing parts. Both produce SignatureLineContent
 * objects. The verification routines pass each line's setup ID to a verifier for that format and
 * fill in SignatureXml for the lines that pass. GetSetupId uses the same list to find a line by
 * signer email or by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;
using RalleNia;
using System.Xml;
using System.IO.Packaging;

namespace Com.Dallanix.ADSS.Client.API.Util
{
    public class OfficeUtil
    {
        public static string OFFICE_DOCUMENT_WORD = "OFFICE_WORD";
        public static string OFFICE_DOCUMENT_EXCEL = "OFFICE_EXCEL";
        
        /// <summary>
        /// Walks the package parts and returns at the first match: a part path containing "/xl/"
        /// means Excel and "/word/" means Word. An empty string means neither was found, which
        /// makes the dispatching methods below return null.
        /// </summary>
        public static string GetOfficeDocumentType(Byte[] a_byteDoc)
        {
            string strOfficeDocumentType = string.Empty;
            // Package.Open needs a seekable stream, so the bytes are copied into a MemoryStream
            // first.
            MemoryStream streamInput = new MemoryStream();
            streamInput.Write(a_byteDoc, 0, a_byteDoc.Length);
            streamInput.Flush();
            System.IO.Packaging.Package pkgDocument = System.IO.Packaging.Package.Open(streamInput, FileMode.Open, FileAccess.ReadWrite);
            // When both folders are present, part order decides the result, because the first
            // matching part ends the loop.
            foreach (PackagePart relationPart in pkgDocument.GetParts())
            {
                if (relationPart.Uri.OriginalString.Contains("/xl/"))
                {
                    strOfficeDocumentType = OFFICE_DOCUMENT_EXCEL;
                    break;
                }
                else if (relationPart.Uri.OriginalString.Contains("/word/"))
                {
                    strOfficeDocumentType = OFFICE_DOCUMENT_WORD;
                    break;
                }
            }
            return strOfficeDocumentType;
        }

        /// <summary>
        /// Returns null for a package that is neither Word nor Excel. A Word file with no lines
        /// also gives null, while an Excel file with no lines gives an empty list.
        /// </summary>
        public static List<SignatureLineContent> GetSignatureLines(Byte[] a_byteDoc)
        {
            List<SignatureLineContent> signatureLines = null;
            String strDocType = GetOfficeDocumentType(a_byteDoc);
            if (strDocType.Equals(OfficeUtil.OFFICE_DOCUMENT_WORD))
            {
                signatureLines = GetWordSignatureLines(a_byteDoc);
            }
            else if (strDocType.Equals(OfficeUtil.OFFICE_DOCUMENT_EXCEL))
            {
                signatureLines = GetExcelSignatureLines(a_byteDoc);
            }
            return signatureLines;
        }

        public static List<SignatureLineContent> GetWordSignatureLines(Byte[] a_byteDoc)
        {
            List<SignatureLineContent> signatureLines = null;
            MemoryStream streamInput = null;
            try
            {
                streamInput = new MemoryStream();
                streamInput.Write(a_byteDoc, 0, a_byteDoc.Length);
                streamInput.Flush();
                // Opened read-only; the using block disposes the document before the finally block
                // closes the stream.
                using (var mydoc = WordprocessingDocument.Open(streamInput, false))
                {
                    // Searches only the main document body, so signature lines held in other parts
                    // such as headers are not returned.
                    var signatureLinesList = mydoc.MainDocumentPart.Document.Descendants<DocumentFormat.OpenXml.Vml.Office.SignatureLine>().ToList();
                    if (signatureLinesList != null && signatureLinesList.Count > 0)
                    {
                        signatureLines = new List<SignatureLineContent>();
                        SignatureLineContent content = null;
                        foreach (var sigLine in signatureLinesList)
                        {
                            content = new SignatureLineContent();
                            content.SetupID = sigLine.Id;
                            content.SignerName = sigLine.SuggestedSigner;
                            content.SignerEmail = sigLine.SuggestedSignerEmail;
                            // The second suggested-signer attribute is kept as the role.
                            content.SuggestedSignerRole = sigLine.SuggestedSigner2;
                            signatureLines.Add(content);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                if (streamInput != null)
                    streamInput.Close();
            }

            return signatureLines;
        }

        public static List<SignatureLineContent> GetExcelSignatureLines(Byte[] a_byteDoc)
        {
            List<SignatureLineContent> signatureLines = new List<SignatureLineContent>();
            MemoryStream inputStream = new MemoryStream();
            inputStream.Write(a_byteDoc, 0, a_byteDoc.Length);
            inputStream.Flush();
            // Tries /xl/drawings/vmlDrawing1.vml, vmlDrawing2.vml and so on in order, and stops at
            // the first number that is missing. If parts 1 and 3 exist but 2 does not, part 3 is
            // never read.
            Package packageObj = Package.Open(inputStream, FileMode.Open, FileAccess.ReadWrite);
            int iCount = 1;
            while (true)
            {
                Uri relationshipPartUri = new Uri("/xl/drawings/vmlDrawing" + iCount + ".vml", UriKind.Relative);
                // The counter is advanced before the lookup, so the next pass tries the next
                // number whether or not this one exists.
                iCount++;

                PackagePart signatureDrawingPart;
                try
                {
                    signatureDrawingPart = packageObj.GetPart(relationshipPartUri);
                }
                catch (Exception e)
                {
                    // An exception from GetPart, such as for a part that is not in the package,
                    // ends the scan.
                    break;
                }
                // Mono's packaging returns null for a part that does not exist instead of throwing.
                if (signatureDrawingPart == null) break;
                XmlDocument objDrawingOMCXml = new XmlDocument();
                objDrawingOMCXml.Load(signatureDrawingPart.GetStream(System.IO.FileMode.Open, FileAccess.Read));

                // Matches on the literal qualified name, so only signature lines written with the
                // "o" prefix are found.
                XmlNodeList signatureLineNodes = objDrawingOMCXml.GetElementsByTagName("o:signatureline");
                if (signatureLineNodes.Count > 0)
                {
                    for (int iLine = 0; iLine < signatureLineNodes.Count; iLine++)
                    {
                        // Each of these four attributes must be present: for a missing one the
                        // indexer returns null and reading Value throws.
                        String m_strSuggestedSigner = signatureLineNodes[iLine].Attributes["o:suggestedsigner"].Value;
                        String m_strSuggestedSigner2 = signatureLineNodes[iLine].Attributes["o:suggestedsigner2"].Value;
                        String m_strSuggestedSignerEmail = signatureLineNodes[iLine].Attributes["o:suggestedsigneremail"].Value;
                        String m_strLineID = signatureLineNodes[iLine].Attributes["id"].Value;
                        SignatureLineContent sigContent = new SignatureLineContent();
                        sigContent.SetupID = m_strLineID;
                        sigContent.SignerEmail = m_strSuggestedSignerEmail;
                        sigContent.SignerName = m_strSuggestedSigner;
                        sigContent.SuggestedSignerRole = m_strSuggestedSigner2;
                        signatureLines.Add(sigContent);
                    }
                }
            }
            packageObj.Close();
            return signatureLines; ;
        }

        /// <summary>
        /// A match on either the signer email or the setup ID counts, so the caller may pass either
        /// one. Returns the setup ID of the first matching line, or null when nothing matches or
        /// the document type is not recognised.
        /// </summary>
        public static String GetSetupId(String a_strEmail, Byte[] a_byteDoc)
        {
            String m_strSetupId = null;
            List<SignatureLineContent> signatureLines = GetSignatureLines(a_byteDoc);
            if (signatureLines != null && signatureLines.Count > 0)
            {
                foreach (SignatureLineContent sigline in signatureLines)
                {
                    if ((sigline.SignerEmail != null && sigline.SignerEmail.Equals(a_strEmail)) || sigline.SetupID.Equals(a_strEmail))
                    {
                        m_strSetupId = sigline.SetupID;
                        break;
                    }
                }
            }
            return m_strSetupId;
        }

        /// <summary>
        /// Reads the lines and then verifies them; the document type is detected separately in each
        /// of the two steps.
        /// </summary>
        public static List<SignatureLineContent> GetVerifiedOfficeSignatures(Byte[] a_byteDoc)
        {
            List<SignatureLineContent> signatures = null;
            List<SignatureLineContent> signatureLines = GetSignatureLines(a_byteDoc);
            signatures = VerifyOfficeSignaturesManifest(signatureLines, a_byteDoc);
            return signatures;
        }
        
        /// <summary>
        /// Returns null when the package is neither Word nor Excel, matching GetSignatureLines.
        /// </summary>
        public static List<SignatureLineContent> VerifyOfficeSignaturesManifest(List<SignatureLineContent> a_listSigLines, Byte[] a_byteDoc)
        {
            List<SignatureLineContent> verifiedSignatures = null;
            String strDocType = GetOfficeDocumentType(a_byteDoc);
            if (strDocType.Equals(OfficeUtil.OFFICE_DOCUMENT_WORD))
            {
                verifiedSignatures = VerifySignaturesManifestWord(a_listSigLines, a_byteDoc);
            }
            else if (strDocType.Equals(OfficeUtil.OFFICE_DOCUMENT_EXCEL))
            {
                verifiedSignatures = VerifySignaturesManifestExcel(a_listSigLines, a_byteDoc);
            }
            return verifiedSignatures;
        }
        
        /// <summary>
        /// Returns an empty list when no lines are given. ProcessDocument must succeed before any
        /// line is checked, otherwise the whole call throws.
        /// </summary>
        public static List<SignatureLineContent> VerifySignaturesManifestWord(List<SignatureLineContent> a_listSigLines, Byte[] a_byteDoc)
        {
            List<SignatureLineContent> verfiedSignatures = new List<SignatureLineContent>();
            if (a_listSigLines != null && a_listSigLines.Count > 0)
            {
                OfficeSigningWORDVerification wordVerifier = new OfficeSigningWORDVerification();
                OfficeSigningWORDVerification.AscOSDKVerifyError status = 0;
                if (wordVerifier.ProcessDocument(a_byteDoc, ref status))
                {
                    foreach (SignatureLineContent signatureLnContent in a_listSigLines)
                    {
                        string signatureXml = null;
                        string signerName = null;
                        // Lines that are not signed yet report NO_SIGNATURE_FOUND and are skipped.
                        // Any other result stops the call with the signer name the verifier
                        // returned.
                        OfficeSigningWORDVerification.AscOSDKVerifyError verifyError = wordVerifier.Verify(signatureLnContent.SetupID, ref signatureXml, ref signerName);
                        if (verifyError == (OfficeSigningWORDVerification.AscOSDKVerifyError.SUCCESSFULL_VERIFICATION))
                        {
                            // The caller's line objects are changed in place, so entries in the
                            // list passed in also gain SignatureXml.
                            signatureLnContent.SignatureXml = signatureXml;
                            verfiedSignatures.Add(signatureLnContent);
                        }
                        else if (verifyError != OfficeSigningWORDVerification.AscOSDKVerifyError.NO_SIGNATURE_FOUND)
                        {
                            throw new Exception("Failed to verify manifest for '" + signerName + "'");
                        }
                    }
                }
                else
                {
                    throw new Exception("Failed to verify manifest");
                }
            }
            return verfiedSignatures;
        }

        
        /// <summary>
        /// Follows the same flow as the Word routine but uses the Excel verifier: a list with no
        /// lines gives an empty result, and a document that fails processing throws.
        /// </summary>
        public static List<SignatureLineContent> VerifySignaturesManifestExcel(List<SignatureLineContent> a_listSigLines, Byte[] a_byteDoc)
        {
            List<SignatureLineContent> verfiedSignatures = new List<SignatureLineContent>();
            if (a_listSigLines != null && a_listSigLines.Count > 0)
            {
                OfficeSigningExcelVerification excelVerifier = new OfficeSigningExcelVerification();
                OfficeSigningExcelVerification.AscOSDKVerifyError status = 0;

                if (excelVerifier.ProcessDocument(a_byteDoc, ref status))
                {
                    foreach (SignatureLineContent signatureLnContent in a_listSigLines)
                    {
                        string signatureXml = null;
                        string signerName = null;
                        OfficeSigningExcelVerification.AscOSDKVerifyError verifyError = excelVerifier.Verify(signatureLnContent.SetupID, ref signatureXml, ref signerName);
                        if (verifyError == OfficeSigningExcelVerification.AscOSDKVerifyError.SUCCESSFULL_VERIFICATION)
                        {
                            signatureLnContent.SignatureXml = signatureXml;
                            verfiedSignatures.Add(signatureLnContent);
                        }
                        else if (verifyError != OfficeSigningExcelVerification.AscOSDKVerifyError.NO_SIGNATURE_FOUND)
                        {
                            throw new Exception("Failed to verify manifest for '" + signerName + "'");
                        }
                    }
                }
                else
                {
                    throw new Exception("Failed to verify manifest");
                }
            }
            return verfiedSignatures;
        }
    }

    /// <summary>
    /// Plain holder filled by both readers; only the verification routines set SignatureXml.
    /// </summary>
    public class SignatureLineContent
    {
        public string SetupID { get; set; }
        public string SignerEmail { get; set; }
        public string SignerName { get; set; }
        public string SuggestedSignerRole { get; set; }
        public string SignatureXml { get; set; }
    }
}
