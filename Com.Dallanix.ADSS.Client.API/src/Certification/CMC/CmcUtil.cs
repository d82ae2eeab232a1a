/*
 * Builds and reads CMS ContentInfo wrappers around CMC request data, and maps CRL reason names to
 * codes and back. AddPkiDataInCmc puts a DER sequence inside a signedData structure that has no
 * digest algorithms and no signer infos. GetEncapsulatedContentFromCms walks the same layout in
 * reverse to recover that sequence. GetRequestType builds on that reader and classifies a request
 * by which of the first two elements of the recovered sequence is non-empty. The two CRL reason
 * methods are inverses for the ten codes they list, and apart from the static SIGNED_DATA_OID
 * field no state is held.
 */
using Org.BouncyCastle.Asn1;
using System.IO;
namespace Com.Dallanix.ADSS.Client.API.Certification.CMC
{
	public class CmcUtil
	{
		/// <summary>
		/// The PKCS #7 / CMS signedData content type OID. GetRequestType compares element 0 of the
		/// parsed ContentInfo against it.
		/// </summary>
		private static string SIGNED_DATA_OID = "1.2.840.113549.1.7.2";
		public static void main(string[] args)
		{
			new CmcUtil();
		}
		/// <summary>
		/// Returns the DER bytes of ContentInfo { signedData OID, [0] SignedData { version 1, empty
		/// SET, EncapsulatedContentInfo { a_strOID, [0] OCTET STRING }, empty SET } }, where the
		/// OCTET STRING holds the DER of a_seqPkiData. No certificates, CRLs or signatures are
		/// added, so the data is carried unsigned.
		/// </summary>
		public static byte[] AddPkiDataInCmc(DerSequence a_seqPkiData, string a_strOID)
		{
			// Wrapping an ASN.1 object in DerOctetString stores its DER encoding as the octets,
			// and GetEncapsulatedContentFromCms parses those octets again later.
			DerOctetString pkiData = new DerOctetString(a_seqPkiData);
			Asn1EncodableVector contentTypeSeq = new Asn1EncodableVector(new Asn1Encodable[0]);
			DerObjectIdentifier dataOID = new DerObjectIdentifier(a_strOID);
			contentTypeSeq.Add(new Asn1Encodable[]
			{
				dataOID
			});
			// In CMS, eContent is [0] EXPLICIT, and this BouncyCastle constructor marks the tag
			// explicit.
			DerTaggedObject content = new DerTaggedObject(0, pkiData);
			contentTypeSeq.Add(new Asn1Encodable[]
			{
				content
			});
			DerSequence encapContentInfo = new DerSequence(contentTypeSeq);
			// The four elements are added in SignedData field order: version, digestAlgorithms,
			// encapContentInfo, signerInfos. GetEncapsulatedContentFromCms reads encapContentInfo
			// at index 2 and relies on this order.
			Asn1EncodableVector v3 = new Asn1EncodableVector(new Asn1Encodable[0]);
			DerInteger version = new DerInteger(1);
			v3.Add(new Asn1Encodable[]
			{
				version
			});
			DerSet dSet = new DerSet();
			v3.Add(new Asn1Encodable[]
			{
				dSet
			});
			v3.Add(new Asn1Encodable[]
			{
				encapContentInfo
			});
			// Empty signerInfos set; no signature is computed anywhere in this method.
			DerSet dSet2 = new DerSet();
			v3.Add(new Asn1Encodable[]
			{
				dSet2
			});
			DerSequence signedDataSeq = new DerSequence(v3);
			DerTaggedObject content2 = new DerTaggedObject(0, signedDataSeq);
			Asn1EncodableVector cmsSeq = new Asn1EncodableVector(new Asn1Encodable[0]);
			// Same value as SIGNED_DATA_OID, written here as a literal.
			DerObjectIdentifier signedDataOID = new DerObjectIdentifier("1.2.840.113549.1.7.2");
			cmsSeq.Add(new Asn1Encodable[]
			{
				signedDataOID
			});
			cmsSeq.Add(new Asn1Encodable[]
			{
				content2
			});
			DerSequence cmc = new DerSequence(cmsSeq);
			// The DER output goes to an in-memory stream, and its whole buffer is returned.
			MemoryStream out_Renamed = new MemoryStream();
			DerOutputStream os = new DerOutputStream(out_Renamed);
			os.WriteObject(cmc);
			return out_Renamed.ToArray();
		}
		/// <summary>
		/// Reverses AddPkiDataInCmc: ContentInfo, then [0] SignedData, then element 2
		/// (encapContentInfo), then the [0] OCTET STRING, whose octets are parsed as a sequence.
		/// Each step is a hard cast, so input with another layout ends in InvalidCastException.
		/// Only the objects at the expected positions are read, and no signature is checked.
		/// </summary>
		public static DerSequence GetEncapsulatedContentFromCms(byte[] a_byteCmcRequestStructure)
		{
			Asn1InputStream asn1In = new Asn1InputStream(a_byteCmcRequestStructure);
			DerSequence signedData = (DerSequence)asn1In.ReadObject();
			DerObjectIdentifier doi = (DerObjectIdentifier)signedData.GetObjectAt(0);
			DerTaggedObject derTaggedObject = (DerTaggedObject)signedData.GetObjectAt(1);
			DerSequence derSequence = (DerSequence)derTaggedObject.GetObject();
			DerInteger di = (DerInteger)derSequence.GetObjectAt(0);
			// Index 2 assumes version at 0 and the digestAlgorithms set at 1, as AddPkiDataInCmc
			// writes them.
			DerSequence derSequence2 = (DerSequence)derSequence.GetObjectAt(2);
			doi = (DerObjectIdentifier)derSequence2.GetObjectAt(0);
			// eContent is optional, so an encapContentInfo that holds only its content type yields
			// null instead of a sequence.
			if (derSequence2.Count < 2)
			{
				return null;
			}
			DerTaggedObject derTaggedObject2 = (DerTaggedObject)derSequence2.GetObjectAt(1);
			DerOctetString derOctetString = (DerOctetString)derTaggedObject2.GetObject();
			// The octets are the DER of the original sequence, so reading one object restores it.
			// For bytes made by AddPkiDataInCmc the result equals a_seqPkiData.
			byte[] pkiBytes = derOctetString.GetOctets();
			Asn1InputStream asn1In2 = new Asn1InputStream(pkiBytes);
			DerSequence pki = (DerSequence)asn1In2.ReadObject();
			return pki;
		}
		/// <summary>
		/// A ContentInfo whose first element is the signedData OID is decoded with
		/// GetEncapsulatedContentFromCms and inspected. A non-empty element 0 gives
		/// FULL_REVOKE_REQUEST; otherwise a non-empty element 1 gives FULL_ENROLLMENT_REQUEST; if
		/// both are empty the result is null. Example: element 0 an empty SEQUENCE and element 1
		/// holding one entry returns FULL_ENROLLMENT_REQUEST.
		/// </summary>
		public static string GetRequestType(byte[] a_objByteArrCMCRequest)
		{
			Asn1InputStream asn1In = new Asn1InputStream(a_objByteArrCMCRequest);
			DerSequence contentInfoSeq = (DerSequence)asn1In.ReadObject();
			if (((DerObjectIdentifier)contentInfoSeq.GetObjectAt(0)).GetType().IsInstanceOfType(new DerObjectIdentifier(CmcUtil.SIGNED_DATA_OID)))
			{
				DerObjectIdentifier doi = (DerObjectIdentifier)contentInfoSeq.GetObjectAt(0);
				// Any other OID passes the type test above but fails this comparison, so it
				// reaches the final return null.
				if (doi.Id.Equals(CmcUtil.SIGNED_DATA_OID))
				{
					DerSequence encSeq = CmcUtil.GetEncapsulatedContentFromCms(a_objByteArrCMCRequest);
					// Element 0 is checked first, so when both sequences are non-empty the revoke
					// result wins.
					DerSequence reqs = (DerSequence)encSeq.GetObjectAt(0);
					DerSequence controlsSeq = (DerSequence)encSeq.GetObjectAt(1);
					if (reqs.Count > 0)
					{
						return Constant.FULL_REVOKE_REQUEST;
					}
					if (controlsSeq.Count > 0)
					{
						return Constant.FULL_ENROLLMENT_REQUEST;
					}
				}
			}
			else
			{
				return Constant.SIMPLE_ENROLLMENT_REQUEST;
			}
			return null;
		}
		/// <summary>
		/// Lowercases the name and compares it with each known CRLReason name, e.g. "KeyCompromise"
		/// becomes "keycompromise" and gives 1. An unlisted name keeps the initial 0, the same code
		/// as "unspecified". A null argument throws NullReferenceException at the first ToLower
		/// call.
		/// </summary>
		public static int GetCrlReasonCode(string a_strCrlReasonValue)
		{
			int a_iCrlReasonCode = 0;
			if (a_strCrlReasonValue.ToLower().Equals("unspecified"))
			{
				a_iCrlReasonCode = 0;
			}
			else
			{
				if (a_strCrlReasonValue.ToLower().Equals("keycompromise"))
				{
					a_iCrlReasonCode = 1;
				}
				else
				{
					if (a_strCrlReasonValue.ToLower().Equals("cacompromise"))
					{
						a_iCrlReasonCode = 2;
					}
					else
					{
						if (a_strCrlReasonValue.ToLower().Equals("affiliationchanged"))
						{
							a_iCrlReasonCode = 3;
						}
						else
						{
							if (a_strCrlReasonValue.ToLower().Equals("superseded"))
							{
								a_iCrlReasonCode = 4;
							}
							else
							{
								if (a_strCrlReasonValue.ToLower().Equals("cessationofoperation"))
								{
									a_iCrlReasonCode = 5;
								}
								else
								{
									if (a_strCrlReasonValue.ToLower().Equals("certificatehold"))
									{
										a_iCrlReasonCode = 6;
									}
									else
									{
										// Code 7 is skipped because RFC 5280 leaves that value
										// unassigned in CRLReason.
										if (a_strCrlReasonValue.ToLower().Equals("removefromcrl"))
										{
											a_iCrlReasonCode = 8;
										}
										else
										{
											if (a_strCrlReasonValue.ToLower().Equals("privilegewithdrawn"))
											{
												a_iCrlReasonCode = 9;
											}
											else
											{
												if (a_strCrlReasonValue.ToLower().Equals("aacompromise"))
												{
													a_iCrlReasonCode = 10;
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
			return a_iCrlReasonCode;
		}
		/// <summary>
		/// Inverse of GetCrlReasonCode using camelCase names; lowercasing a returned name and
		/// passing it back gives the same code for 0–6 and 8–10. Any other value, such as 7 or a
		/// negative number, maps to "unspecified", so that round trip turns it into 0.
		/// </summary>
		public static string GetCrlReasonValue(int a_iCrlReasonCode)
		{
			string strReasonvalue = null;
			if (a_iCrlReasonCode == 0)
			{
				strReasonvalue = "unspecified";
			}
			else
			{
				if (a_iCrlReasonCode == 1)
				{
					strReasonvalue = "keyCompromise";
				}
				else
				{
					if (a_iCrlReasonCode == 2)
					{
						strReasonvalue = "cACompromise";
					}
					else
					{
						if (a_iCrlReasonCode == 3)
						{
							strReasonvalue = "affiliationChanged";
						}
						else
						{
							if (a_iCrlReasonCode == 4)
							{
								strReasonvalue = "superseded";
							}
							else
							{
								if (a_iCrlReasonCode == 5)
								{
									strReasonvalue = "cessationOfOperation";
								}
								else
								{
									if (a_iCrlReasonCode == 6)
									{
										strReasonvalue = "certificateHold";
									}
									else
									{
										if (a_iCrlReasonCode == 8)
										{
											strReasonvalue = "removeFromCRL";
										}
										else
										{
											if (a_iCrlReasonCode == 9)
											{
												strReasonvalue = "privilegeWithdrawn";
											}
											else
											{
												if (a_iCrlReasonCode == 10)
												{
													strReasonvalue = "aACompromise";
												}
												else
												{
													strReasonvalue = "unspecified";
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
			return strReasonvalue;
		}
	}
}
