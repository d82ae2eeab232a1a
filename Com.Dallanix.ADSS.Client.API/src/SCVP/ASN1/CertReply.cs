/*
 * Holds one certificate reply of an SCVP response, encodes it to DER with BouncyCastle and decodes
 * it back. A reply is built either with the default constructor and the setters followed by
 * ToAsn1Object, or by passing an already parsed sequence to the other constructor, which fills the
 * fields through ParseReply. During encoding, CreateWantBacks turns each requested want-back OID
 * into an OID and octet-string pair. It draws on the chain and revocation data passed to
 * SetTargetCertChain and SetRevocationInfos, so those must be set before ToAsn1Object. During
 * decoding, ParseWantBacks reverses this and stores each decoded object in its own field, which
 * the GetWantBack getters return.
 */
using Org.BouncyCastle.Asn1;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Cms;

namespace Com.Dallanix.ADSS.Client.API.SCVP.ASN1
{
    public class CertReply
    {
		/// <summary>
		/// Key used in a revocation Hashtable for OCSP response bytes; CreateRevInfoWantBack writes
		/// these under tag [2].
		/// </summary>
		public static readonly String REVOCATION_TYPE_OCSP = "ocsp";
		/// <summary>
		/// Key used in a revocation Hashtable for CRL bytes. When encoding, any key other than the
		/// OCSP one is written as a CRL under tag [0].
		/// </summary>
		public static readonly String REVOCATION_TYPE_CRL = "crl";

        /// <summary>
        /// -1 means not set, and ToAsn1Object throws while it is still -1.
        /// </summary>
        private int m_iReplyStatus = -1;
        /// <summary>
        /// 1900-01-01 means not set. Here it makes ToAsn1Object throw; for m_dtNextUpdate it only
        /// makes the field be left out.
        /// </summary>
        private DateTime m_dtReplyValidationTime = new DateTime(1900, 1, 1);
        private X509Certificate m_objValidatedCertificate = null;
        private string m_strReplyCheckOID;
        private int m_iReplyCheckStatus = -1;
        /// <summary>
        /// Want-back OIDs in the order they were added; CreateWantBacks writes one OID and
        /// octet-string pair for each.
        /// </summary>
        private List<String> m_lstReplyWantBacks;
        private DateTime m_dtNextUpdate = new DateTime(1900, 1, 1);
        private List<String> m_listValidationErrors;
		/// <summary>
		/// Element 0 is treated as the target certificate for the cert and public-key want-backs;
		/// the whole list forms the cert bundle for the path want-backs.
		/// </summary>
		private List<X509Certificate> m_lstTargetCertChain;
        /// <summary>
        /// Each Hashtable holds one entry, keyed "ocsp" or "crl", that maps to DER bytes. Element 0
        /// serves the end-entity want-back and elements 1 onward serve the CAs want-back.
        /// </summary>
        private List<Hashtable> m_lstRevocationInfos;

        /// <summary>
        /// This field and those below are set only by ParseWantBacks. They stay null when their
        /// want-back is absent or its payload does not decode as a DER sequence.
        /// </summary>
        private List<X509Certificate> m_lstBestPath;
        private List<Hashtable> m_lstPkcRevocationInfos;
        private byte[] m_byteWantBackPublicKey;
        private X509Certificate m_objWantBackCertificate;
        private List<X509Certificate> m_lstAllCertPaths;
        private List<Hashtable> m_lstEERevocationInfo;
        private List<Hashtable> m_lstCAsRevocationInfo;

		/// <summary>
		/// Only this constructor creates both lists up front, so AddWantBack and AddValidationError
		/// can be called right away.
		/// </summary>
		public CertReply()
        {
			m_listValidationErrors = new List<string>();
            m_lstReplyWantBacks = new List<string>();
        }

		/// <summary>
		/// The lists are not created here. ParseReply always creates the want-back list but creates
		/// the error list only when a tagged [0] errors element is present. Without it,
		/// GetValidationErrors returns null and AddValidationError throws NullReferenceException.
		/// </summary>
		public CertReply(Asn1Object a_asn1Object)
        {
            ParseReply(a_asn1Object);
        }

		public void SetTargetCertChain(List<X509Certificate> a_lstTargetCertChain)
        {
            m_lstTargetCertChain = a_lstTargetCertChain;
        }
        public void SetRevocationInfos(List<Hashtable> a_lstRevocationInfos)
        {
            m_lstRevocationInfos = a_lstRevocationInfos;
        }

        public X509Certificate GetWantBackCert()
        {
            return m_objWantBackCertificate;
        }

        public List<X509Certificate> GetWantBackBestCertPath()
        {
            return m_lstBestPath;
        }

        public List<Hashtable> GetWantBackRevocationInfo()
        {
            return m_lstPkcRevocationInfos;
        }

        public byte[] GetWantBackPublicKeyInfo()
        {
            return m_byteWantBackPublicKey;
        }

        public List<X509Certificate> GetWantBackAllCertPaths()
        {
            return m_lstAllCertPaths;
        }

        public List<Hashtable> GetWantBackEndEntityRevocationInfo()
        {
            return m_lstEERevocationInfo;
        }

        public List<Hashtable> GetWantBackCAsRevocationInfo()
        {
            return m_lstCAsRevocationInfo;
        }

		public void SetCertificate(X509Certificate a_objValidatedCertificate)
        {
            m_objValidatedCertificate = a_objValidatedCertificate;
        }

		public X509Certificate GetCertificate()
        {
            return m_objValidatedCertificate;
        }

		public void SetReplyStatus(int a_iReplyStatus)
        {
            m_iReplyStatus = a_iReplyStatus;
        }

		public int GetReplyStatus()
        {
            return m_iReplyStatus;
        }

		public void SetReplyValidationTime(DateTime a_dtReplyValidationTime)
        {
            m_dtReplyValidationTime = a_dtReplyValidationTime;
        }

		public DateTime GetReplyValidationTime()
        {
            return m_dtReplyValidationTime;
        }

		public void SetReplyCheckOID(string a_strReplyCheckOID)
        {
            m_strReplyCheckOID = a_strReplyCheckOID;
        }

		public string GetReplyCheckOID()
        {
            return m_strReplyCheckOID;
        }

		public void SetReplyCheckStatus(int a_iReplyCheckStatus)
        {
            m_iReplyCheckStatus = a_iReplyCheckStatus;
        }

		public int GetReplyCheckStatus()
        {
            return m_iReplyCheckStatus;
        }

        public void AddWantBack(string a_strOid)
        {
            m_lstReplyWantBacks.Add(a_strOid);
        }

        public List<String> GetWantBacks()
        {
            return m_lstReplyWantBacks;
        }

		public void SetNextUpdate(DateTime a_dtNextUpdate)
        {
            m_dtNextUpdate = a_dtNextUpdate;
        }

		public DateTime GetNextUpdate()
        {
            return m_dtNextUpdate;
        }

        public void AddValidationError(String a_strValidationError)
        {
            m_listValidationErrors.Add(a_strValidationError);
        }

        public List<string> GetValidationErrors()
        {
            return m_listValidationErrors;
        }

        /// <summary>
        /// Writes the fields as one DER sequence in the fixed order that ParseReply reads: cert
        /// reference, status, validation time, checks, want-backs, then the optional errors and
        /// next update. Each required field that is still at its sentinel raises an Exception
        /// naming it.
        /// </summary>
        public Asn1Object ToAsn1Object()
        {
            DerSequence derSequence = null;
			Asn1EncodableVector seqRetVec = new Asn1EncodableVector();

			try
			{
                if (m_objValidatedCertificate != null)
                {
                    // CertReference
                    Asn1InputStream asnCertData = new Asn1InputStream(new MemoryStream(m_objValidatedCertificate.GetRawCertData()));
					// Re-reads the raw certificate bytes as an ASN.1 sequence so it can be
					// embedded as a structure and not as an opaque octet string.
					Asn1Sequence certde = (Asn1Sequence)asnCertData.ReadObject();
					asnCertData.Close();
					// An implicit [0] replaces the certificate's SEQUENCE tag; ParseReply undoes
					// this with Asn1Sequence.GetInstance(tagged, false).
					seqRetVec.Add(new DerTaggedObject(false, 0, certde));
				}
				else
				{
					throw new Exception("CertReferences missing");
				}

                // Any value of 0 or more is written as an ENUMERATED; no upper bound is checked.
                if (m_iReplyStatus > -1)
                {
                    DerEnumerated replyStatus = new DerEnumerated(m_iReplyStatus);
                    seqRetVec.Add(replyStatus);
                }
                else
                {
                    throw new Exception("ReplyStatus missing");
                }

				if (!m_dtReplyValidationTime.Equals(new DateTime(1900, 1, 1)))
				{
                    // ReplyValTime
                    DerGeneralizedTime replyValTime = new DerGeneralizedTime(m_dtReplyValidationTime.ToUniversalTime());
                    seqRetVec.Add(replyValTime);
				}
				else
				{
					throw new Exception("ReplyValTime missing");
				}

                // Only a single check is written. Both the OID and the status must be set, or the
                // reply is rejected.
                if ((m_strReplyCheckOID != null) && (m_iReplyCheckStatus > -1))
                {
                    // ReplyChecks
                    DerSequence replyChecksSeq = null;
                    Asn1EncodableVector replyChecksVec = new Asn1EncodableVector();
					Asn1EncodableVector replyCheckSeqVec = new Asn1EncodableVector();

                    DerObjectIdentifier checkIdOid = new DerObjectIdentifier(m_strReplyCheckOID);

                    // The check status goes out as an INTEGER, while the reply status above goes
                    // out as an ENUMERATED; ParseReply casts each to the matching type.
                    DerInteger checkStatus = new DerInteger(m_iReplyCheckStatus);

					replyCheckSeqVec.Add(checkIdOid);
					replyCheckSeqVec.Add(checkStatus);

					DerSequence replyCheckSeq = new DerSequence(replyCheckSeqVec);
                    replyChecksVec.Add(replyCheckSeq);

					replyChecksSeq = new DerSequence(replyChecksVec);
                    seqRetVec.Add(replyChecksSeq);
                }
                else
                {
                    throw new Exception("ReplyChecks missing");
                }
                
                // ReplyWantBacks
                DerSequence seqReplyWantBacks = CreateWantBacks();
                // CreateWantBacks returns null when no want-back OID was added, so every encodable
                // reply needs at least one AddWantBack call.
                if (seqReplyWantBacks != null)
                {
                    seqRetVec.Add(seqReplyWantBacks);
                }
                else
                {
                    throw new Exception("ReplyWantBacks missing");
				}
				
                // Written only when at least one error exists. Each string must be a dotted OID,
                // or the DerObjectIdentifier constructor throws.
                if (m_listValidationErrors != null && m_listValidationErrors.Count > 0)
                {
					Asn1EncodableVector validationErrorsVec = new Asn1EncodableVector();
					IEnumerator<string> ptr = m_listValidationErrors.GetEnumerator();
					while (ptr.MoveNext())
					{
						string errorId = ptr.Current;
						DerObjectIdentifier errorOid = new DerObjectIdentifier(errorId);
						validationErrorsVec.Add(errorOid);
					}
					// Implicit tag [0] separates this optional element from the optional next
					// update, which uses [1].
					seqRetVec.Add(new DerTaggedObject(false, 0, new DerSequence(validationErrorsVec)));
                }

                // Optional; the sentinel date leaves it out without any error.
                if (!m_dtNextUpdate.Equals(new DateTime(1900, 1, 1)))
				{
                    // NextUpdate
                    DerGeneralizedTime nextUpdate = new DerGeneralizedTime(m_dtNextUpdate.ToUniversalTime());
					seqRetVec.Add(new DerTaggedObject(false, 1, nextUpdate));
                }

                // Create certification reply sequence
                derSequence = new DerSequence(seqRetVec);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
            return derSequence;
        }

		/// <summary>
		/// Walks the sequence with a running index over the five required elements, then checks the
		/// two optional tagged ones. Any unexpected element type or a short sequence ends in an
		/// InvalidCastException or index error, which is rethrown.
		/// </summary>
		private void ParseReply(Asn1Object a_asn1Object)
        {
            try
            {
                int nIndex = 0;
				DerSequence repSeq = (DerSequence) a_asn1Object;
				int nSeqSize = repSeq.Count;

				// CertReference
				DerTaggedObject taggedCertRefSeq = (DerTaggedObject) repSeq[nIndex];
				DerSequence certSeq = (DerSequence) Asn1Sequence.GetInstance(taggedCertRefSeq, false);
				// Re-encodes the untagged certificate sequence so the .NET certificate class can
				// load it from DER bytes.
				m_objValidatedCertificate = new X509Certificate(certSeq.GetEncoded());
                
				nIndex++;
				// ReplyStatus
				DerEnumerated replyStatus = (DerEnumerated) repSeq[nIndex];
				m_iReplyStatus = replyStatus.Value.IntValue;

                nIndex++;
                // ReplyValTime
                DerGeneralizedTime replyValTime = (DerGeneralizedTime)repSeq[nIndex];
				m_dtReplyValidationTime = replyValTime.ToDateTime().ToLocalTime();
				
				nIndex++;
				// ReplyChecks
				DerSequence replyChkSeq = (DerSequence) repSeq[nIndex];
				// Only the first check in ReplyChecks is read; any further checks are ignored.
				DerSequence checkSeq = (DerSequence) replyChkSeq[0];
				DerObjectIdentifier checkIdOid = (DerObjectIdentifier) checkSeq[0];
				m_strReplyCheckOID = checkIdOid.Id;
				DerInteger checkStatus = (DerInteger) checkSeq[1];
				m_iReplyCheckStatus = checkStatus.Value.IntValue;

				nIndex++;
				// Want-backs are required here, so this index is always read even if the sequence
				// is shorter.
				DerSequence seqReplyWantBacks = (DerSequence) repSeq[nIndex];
                ParseWantBacks(seqReplyWantBacks);

                nIndex++;

				// X509SCVPReplyValidationErrors OPTIONAL 
				if (nIndex < nSeqSize &&
					repSeq[nIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
				{
					// An element is considered only if its runtime type name is exactly
					// DerTaggedObject.
					DerTaggedObject s = (DerTaggedObject)repSeq[nIndex];
					// Tag numbers tell the optional elements apart. If a reply has a next update
					// but no errors, its sixth element carries tag 1, so this branch is skipped,
					// the index is not advanced, and the next block reads that same element.
					if (s.TagNo == 0)
                    {
                        if (m_listValidationErrors == null)
                        {
							m_listValidationErrors = new List<string>();
                        }
						DerSequence seqErrorsOids = (DerSequence)Asn1Sequence.GetInstance(s, false);
						IEnumerator ptr = seqErrorsOids.GetEnumerator();
						while (ptr.MoveNext())
						{
							DerObjectIdentifier errorOid = (DerObjectIdentifier)ptr.Current;
							string strErrorId = errorOid.Id;
							m_listValidationErrors.Add(strErrorId);
						}
						nIndex++;
					}
				}
				
				if (nIndex < nSeqSize &&
					repSeq[nIndex].GetType().FullName.Equals("Org.BouncyCastle.Asn1.DerTaggedObject"))
				{
					// NextUpdate
					DerTaggedObject s = (DerTaggedObject)repSeq[nIndex];
                    // Any other tag number is left unread and the parse still succeeds.
                    if (s.TagNo == 1)
                    {
						DerGeneralizedTime nextUpdate = DerGeneralizedTime.GetInstance(s, false);
						m_dtNextUpdate = nextUpdate.ToDateTime().ToLocalTime();
                        nIndex++;
                    }
				}
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a sequence of (OID, octet string) pairs, one per requested want-back. The octet
        /// string holds DER from the target chain or revocation infos, or the ASCII text "N/A" when
        /// that data is missing or the OID is not one handled below. Returns null when the list is
        /// empty.
        /// </summary>
        private DerSequence CreateWantBacks()
        {
            DerSequence derSequence = null;
			Asn1EncodableVector replyWantBackSeqVec = new Asn1EncodableVector();
            try
            {
				//ReplyWantBacks
				if (m_lstReplyWantBacks != null && m_lstReplyWantBacks.Count > 0)
				{
					Asn1EncodableVector replyWantBacksVec = new Asn1EncodableVector();
					IEnumerator ptr = m_lstReplyWantBacks.GetEnumerator();
					while (ptr.MoveNext())
					{
						string wantBackOidF = (string)ptr.Current;
						Asn1EncodableVector wantBackSeqVec = new Asn1EncodableVector();
						DerObjectIdentifier wantBackOid = new DerObjectIdentifier(wantBackOidF);
                        // Default payload, kept for any OID that matches none of the branches
                        // below.
                        DerOctetString replyObjects = new DerOctetString(System.Text.Encoding.ASCII.GetBytes("N/A"));
						//switch wantback	and create replyObject accordingly
						if (wantBackOidF.Equals(Constants.id_swb_pkc_cert))
						{
							if (m_lstTargetCertChain != null && m_lstTargetCertChain.Count > 0)
							{
								// The raw DER of the first chain certificate is wrapped as-is.
								replyObjects = new DerOctetString(m_lstTargetCertChain[0].GetRawCertData());
							}
							else
							{
								replyObjects = new DerOctetString(System.Text.Encoding.ASCII.GetBytes("N/A"));
							}
						}
						else if (wantBackOidF.Equals(Constants.id_swb_pkc_best_cert_path))
						{
							if (m_lstTargetCertChain != null && m_lstTargetCertChain.Count > 0)
							{
								// The whole chain goes into one bundle, in list order.
								DerSequence seqCertBundle = CreateCertBundle(m_lstTargetCertChain);
								replyObjects = new DerOctetString(seqCertBundle.GetEncoded());
							}
							else
							{
								replyObjects = new DerOctetString(System.Text.Encoding.ASCII.GetBytes("N/A"));
							}
						}
						else if (wantBackOidF.Equals(Constants.id_swb_pkc_revocation_info))
						{
							if (m_lstRevocationInfos != null && m_lstRevocationInfos.Count > 0)
							{
								// All revocation entries are included, in list order.
								DerSequence seqPkcRev = CreateRevInfoWantBack(m_lstRevocationInfos);
								replyObjects = new DerOctetString(seqPkcRev.GetEncoded());
							}
							else
							{
								replyObjects = new DerOctetString(System.Text.Encoding.ASCII.GetBytes("N/A"));
							}
						}
						else if (wantBackOidF.Equals(Constants.id_swb_pkc_public_key_info))
						{
							if (m_lstTargetCertChain != null && m_lstTargetCertChain.Count > 0)
							{
								// Only the SubjectPublicKeyInfo sequence of the first chain
								// certificate is encoded.
								DerSequence seqSubjectPublicKey = CreateSubjectPublicKey(m_lstTargetCertChain[0]);
								replyObjects = new DerOctetString(seqSubjectPublicKey.GetEncoded());
							}
							else
							{
								replyObjects = new DerOctetString(System.Text.Encoding.ASCII.GetBytes("N/A"));
							}
						}
						else if (wantBackOidF.Equals(Constants.id_swb_pkc_all_cert_paths))
						{
							if (m_lstTargetCertChain != null && m_lstTargetCertChain.Count > 0)
							{
								DerSequence seqPkcCertPaths = null;
								Asn1EncodableVector seqPkcCertPathsVec = new Asn1EncodableVector();
								// The same single bundle as the best path is wrapped in an extra
								// sequence, giving a list that holds exactly one path;
								// ParseWantBacks reads only element 0 of it.
								DerSequence seqCertBundle = CreateCertBundle(m_lstTargetCertChain);
								seqPkcCertPathsVec.Add(seqCertBundle);
								seqPkcCertPaths = new DerSequence(seqPkcCertPathsVec);
								replyObjects = new DerOctetString(seqPkcCertPaths.GetEncoded());
							}
							else
							{
								replyObjects = new DerOctetString(System.Text.Encoding.ASCII.GetBytes("N/A"));
							}
						}
						else if (wantBackOidF.Equals(Constants.id_swb_pkc_ee_revocation_info))
						{
							if (m_lstRevocationInfos != null && m_lstRevocationInfos.Count > 0)
							{
								List<Hashtable> lstPkcRevInfo = new List<Hashtable>();
								// Only the first revocation entry is sent as the end-entity data.
								lstPkcRevInfo.Add(m_lstRevocationInfos[0]);
								DerSequence seqPkcRev = CreateRevInfoWantBack(lstPkcRevInfo);
								replyObjects = new DerOctetString(seqPkcRev.GetEncoded());
							}
							else
							{
								replyObjects = new DerOctetString(System.Text.Encoding.ASCII.GetBytes("N/A"));
							}
						}
						else if (wantBackOidF.Equals(Constants.id_swb_pkc_CAs_revocation_info))
						{
							// At least two entries are needed, because entry 0 is skipped. With
							// three entries, for example, indices 1 and 2 are sent; with one entry
							// the payload is "N/A".
							if (m_lstRevocationInfos != null && m_lstRevocationInfos.Count > 1)
							{
								List<Hashtable> lstPkcRevInfo = new List<Hashtable>();
								int count = m_lstRevocationInfos.Count;
								for (int i = 1; i < count; i++)
								{
									lstPkcRevInfo.Add(m_lstRevocationInfos[i]);
								}
								DerSequence seqPkcRev = CreateRevInfoWantBack(lstPkcRevInfo);
								replyObjects = new DerOctetString(seqPkcRev.GetEncoded());
							}
							else
							{
								replyObjects = new DerOctetString(System.Text.Encoding.ASCII.GetBytes("N/A"));
							}
						}

						wantBackSeqVec.Add(wantBackOid);
						wantBackSeqVec.Add(replyObjects);

						replyWantBacksVec.Add(new DerSequence(wantBackSeqVec));
					}
					derSequence = new DerSequence(replyWantBacksVec);
				}
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return derSequence;
        }

        /// <summary>
        /// Records every want-back OID and decodes the payloads of the known ones into their
        /// fields. For each OID it reads element [1] as an octet string and parses its bytes with
        /// GetDerSequence, so an "N/A" payload or any other non-sequence payload leaves the field
        /// unchanged. Unknown OIDs are recorded but their payload is ignored.
        /// </summary>
        private void ParseWantBacks(DerSequence a_seqWantBacks)
        {
            try
            {
                if (m_lstReplyWantBacks == null)
                {
                    m_lstReplyWantBacks = new List<string>();
                }
                IEnumerator ptr = a_seqWantBacks.GetEnumerator();
                while (ptr.MoveNext())
                {
                    DerSequence wantBackseqC = (DerSequence)ptr.Current;
                    DerObjectIdentifier wantBackOid = (DerObjectIdentifier)wantBackseqC[0];
                    
					string wantBackOidF = wantBackOid.Id;
                    m_lstReplyWantBacks.Add(wantBackOidF);
                    // Each pair is cast to a sequence with OID first and octet string second;
                    // another layout throws, and the exception is rethrown.
                    if (wantBackOidF.Equals(Constants.id_swb_pkc_best_cert_path))
                    {
                        DerOctetString opArray = (DerOctetString)wantBackseqC[1];
                        byte[] byteArray = opArray.GetOctets();
                        DerSequence derSequence = GetDerSequence(byteArray);
						if (derSequence != null)
						{
							m_lstBestPath = ParseCertBundle(derSequence);
						}
                    }
                    else if (wantBackOidF.Equals(Constants.id_swb_pkc_revocation_info))
                    {
                        DerOctetString opArray = (DerOctetString)wantBackseqC[1];
                        byte[] byteArray = opArray.GetOctets();
                        DerSequence derSequence = GetDerSequence(byteArray);
						if (derSequence != null)
						{
							m_lstPkcRevocationInfos = ParseRevInfoWantBack(derSequence);
						}
                    }
                    else if (wantBackOidF.Equals(Constants.id_swb_pkc_public_key_info))
                    {
                        DerOctetString opArray = (DerOctetString)wantBackseqC[1];
                        byte[] byteArray = opArray.GetOctets();

                        DerSequence derSequence = GetDerSequence(byteArray);
						if (derSequence != null)
						{
							m_byteWantBackPublicKey = ParseSubjectPublicKey(derSequence);
						}
                    }
                    else if (wantBackOidF.Equals(Constants.id_swb_pkc_cert))
                    {
                        DerOctetString opArray = (DerOctetString)wantBackseqC[1];
                        byte[] byteArray = opArray.GetOctets();

						DerSequence derSequence = GetDerSequence(byteArray);
						if (derSequence != null)
						{
							// The sequence check only confirms that the bytes are DER; the
							// certificate is then loaded from the full octet content.
							m_objWantBackCertificate = new X509Certificate(byteArray);
						}
					}
                    else if (wantBackOidF.Equals(Constants.id_swb_pkc_all_cert_paths))
                    {
                        DerOctetString opArray = (DerOctetString)wantBackseqC[1];
						byte[] byteArray = opArray.GetOctets();
						DerSequence allPaths = GetDerSequence(byteArray);
						if (allPaths != null)
						{
							// Only the first path in the list is kept, matching the single path
							// that CreateWantBacks writes.
							DerSequence seqTargetCerts = (DerSequence)allPaths[0];
							m_lstAllCertPaths = ParseCertBundle(seqTargetCerts);
						}
                    }
                    else if (wantBackOidF.Equals(Constants.id_swb_pkc_ee_revocation_info))
                    {
                        DerOctetString opArray = (DerOctetString)wantBackseqC[1];
                        byte[] byteArray = opArray.GetOctets();
                        DerSequence derSequence = GetDerSequence(byteArray);
						if (derSequence != null)
						{
							m_lstEERevocationInfo = ParseRevInfoWantBack(derSequence);
						}
                    }
                    else if (wantBackOidF.Equals(Constants.id_swb_pkc_CAs_revocation_info))
                    {
                        DerOctetString opArray = (DerOctetString)wantBackseqC[1];
                        byte[] byteArray = opArray.GetOctets();
                        DerSequence derSequence = GetDerSequence(byteArray);
						if (derSequence != null)
						{
							m_lstCAsRevocationInfo = ParseRevInfoWantBack(derSequence);
						}
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Re-reads each certificate's raw DER as an ASN.1 sequence and places them in one SEQUENCE
        /// in list order; ParseCertBundle reverses this.
        /// </summary>
        private DerSequence CreateCertBundle(List<X509Certificate> a_lstTargetCerts)
        {
            DerSequence derSequence = null;
			Asn1EncodableVector targetCertsVec = new Asn1EncodableVector();
            try
            {
                IEnumerator<X509Certificate> ptr = a_lstTargetCerts.GetEnumerator();
                while (ptr.MoveNext())
                {
                    X509Certificate cert = ptr.Current;
                    Asn1InputStream asnCertData = new Asn1InputStream(new MemoryStream(cert.GetRawCertData()));
                    Asn1Sequence certde = (Asn1Sequence)asnCertData.ReadObject();
                    asnCertData.Close();
					targetCertsVec.Add(certde);
				}

				// Create Target CertBundle
				derSequence = new DerSequence(targetCertsVec);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return derSequence;
        }

        /// <summary>
        /// Produces SEQUENCE { SEQUENCE { [0] CRL or [2] OCSP, ... } }. The outer layer always
        /// holds exactly one inner sequence, which ParseRevInfoWantBack reads back as element 0.
        /// </summary>
        private DerSequence CreateRevInfoWantBack(List<Hashtable> a_lstRevInfoWantBack)
        {
            DerSequence derSequence = null;
			Asn1EncodableVector seqRetVec = new Asn1EncodableVector();

			DerSequence derSeqRevInfo = null;
			Asn1EncodableVector seqRevInfoVec = new Asn1EncodableVector();

			try
			{
				IEnumerator<Hashtable> ptr = a_lstRevInfoWantBack.GetEnumerator();
				while (ptr.MoveNext())
				{
					Hashtable htable = ptr.Current;

					//get revocation bytes
					IEnumerator ptrKeys = htable.Keys.GetEnumerator();
					// Only the first key of each Hashtable is read, so each table is expected to
					// hold a single entry; an empty table gives a null key, and the Equals call
					// below then throws.
					ptrKeys.MoveNext();
					string type = (string)ptrKeys.Current;
					byte[] byteRevInfo = (byte[])htable[type];

					// Only the exact string "ocsp" picks the OCSP tag; every other key is encoded
					// as a CRL.
					if (type.Equals(REVOCATION_TYPE_OCSP))
					{
						Asn1InputStream asnOcspRevObject = new Asn1InputStream(byteRevInfo);
						DerSequence derOcspRevObject = (DerSequence)asnOcspRevObject.ReadObject();
						asnOcspRevObject.Close();
						// The stored bytes must decode to a SEQUENCE, or the cast throws, and the
						// exception is rethrown out of ToAsn1Object.
						seqRevInfoVec.Add(new DerTaggedObject(false, 2, derOcspRevObject));
                    }
                    else
                    {
                        Asn1InputStream asnCrlRevObject = new Asn1InputStream(new MemoryStream(byteRevInfo));
						DerSequence derCrlRevObject = (DerSequence)asnCrlRevObject.ReadObject();
						asnCrlRevObject.Close();
						seqRevInfoVec.Add(new DerTaggedObject(false, 0, derCrlRevObject));
					}
				}

				derSeqRevInfo = new DerSequence(seqRevInfoVec);
				seqRetVec.Add(derSeqRevInfo);

				//Create Pkc RevInfos
				derSequence = new DerSequence(seqRetVec);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return derSequence;
        }

        /// <summary>
        /// Returns the subjectPublicKeyInfo sequence of the certificate, which
        /// ParseSubjectPublicKey reads on the receiving side.
        /// </summary>
        private DerSequence CreateSubjectPublicKey(X509Certificate a_objTargetCert)
        {
            try
            {
                Asn1InputStream asn1InCert = new Asn1InputStream(new MemoryStream(a_objTargetCert.GetRawCertData()));

                Asn1Sequence asn1Cert = (Asn1Sequence)asn1InCert.ReadObject();
                asn1InCert.Close();

                // Element 0 of a certificate is the TBSCertificate. When its explicit version is
                // present, the elements are version, serial, signature, issuer, validity, subject
                // and subjectPublicKeyInfo, so index 6 is the key info; without it, index 5.
                DerSequence derSeqCert = (DerSequence)asn1Cert[0];
                int iKeyIndex = (derSeqCert[0] is Asn1TaggedObject) ? 6 : 5;
                DerSequence derSeqSubjectPublicKey = (DerSequence)derSeqCert[iKeyIndex];

                return derSeqSubjectPublicKey;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns null, without throwing, for bytes that are not a DER sequence, such as the "N/A"
        /// placeholder. The stream is closed whether the read succeeds or fails.
        /// </summary>
        private DerSequence GetDerSequence(byte[] a_seqData)
        {
            Asn1InputStream ptr = null;
            DerSequence wantBackseqC;
            try
            {
                try
                {
                    ptr = new Asn1InputStream(new MemoryStream(a_seqData));
                    wantBackseqC = (DerSequence)ptr.ReadObject();
                }
                catch (Exception)
                {
                    wantBackseqC = null;
                }
            }
            finally
            {
                if (ptr != null)
                {
                    ptr.Close();
                }
            }
            return wantBackseqC;
        }

        /// <summary>
        /// Reverses CreateRevInfoWantBack. It unwraps element 0 and turns each implicit tag into a
        /// one-entry Hashtable: tag 0 becomes "crl" and tag 2 becomes "ocsp". Any other tag number
        /// adds a null entry to the list. Any decoding failure returns null for the whole list.
        /// </summary>
        private List<Hashtable> ParseRevInfoWantBack(DerSequence a_seqRevInfos)
        {
            try
            {
                DerSequence infos = (DerSequence)a_seqRevInfos[0];
                List<Hashtable> revInfos = new List<Hashtable>();
                for (int index = 0; index < infos.Count; index++)
                {
                    Hashtable hashRevocation = null;
                    DerTaggedObject taggedRep = (DerTaggedObject)infos[index];
                    // Removes the implicit tag so the bytes stored are the plain DER SEQUENCE, the
                    // same form CreateRevInfoWantBack reads back in.
                    DerSequence derRev = (DerSequence)Asn1Sequence.GetInstance(taggedRep, false);
                    byte[] derRevBytes = derRev.GetEncoded();
                    if (taggedRep.TagNo == 0)
                    {
                        hashRevocation = new Hashtable();
						hashRevocation.Add(REVOCATION_TYPE_CRL, derRevBytes);
					}
                    else if (taggedRep.TagNo == 2)
                    {
                        hashRevocation = new Hashtable();
						hashRevocation.Add(REVOCATION_TYPE_OCSP, derRevBytes);
					}
                    revInfos.Add(hashRevocation);
                }
                return revInfos;
            }
            catch (Exception)
            {
                return null;
            }
        }

		/// <summary>
		/// Loads each SEQUENCE element as a certificate, keeping bundle order. If any element
		/// fails, the whole result is null, not a partial list.
		/// </summary>
		private List<X509Certificate> ParseCertBundle(DerSequence a_seqTargetCerts)
        {
            try
            {
                List<X509Certificate> targetCerts = new List<X509Certificate>();
                for (int index = 0; index < a_seqTargetCerts.Count; index++)
                {
                    DerSequence certData = (DerSequence)a_seqTargetCerts[index];
                    X509Certificate cert = new X509Certificate(certData.GetEncoded());
                    targetCerts.Add(cert);
                }
                return targetCerts;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Element 1 of SubjectPublicKeyInfo is the subjectPublicKey BIT STRING, after the
        /// algorithm identifier. Only its content bytes are returned, without the algorithm.
        /// Returns null if the layout differs.
        /// </summary>
        private byte[] ParseSubjectPublicKey(DerSequence a_seqSubjectPublicKey)
        {
            try
            {
                DerBitString subjectPublicKey = (DerBitString)a_seqSubjectPublicKey[1];
                return subjectPublicKey.GetBytes();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
