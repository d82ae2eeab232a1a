/*
 * Holds the values of one item of a GoSign response. The id, fixed at construction and normally
 * one of the constants below, tells which setters carry meaning; the values never set stay null.
 * Setters store the given references without copying, so later changes to a list or array show
 * through the getters. Two getters convert: the certificate chain and the verify infos come back
 * as typed arrays built anew on each call.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
	/// <summary>
	/// One item of a GoSign response, keyed by its id; the id tells which of the values it holds.
	/// </summary>
	public class ResponseItem
	{
		/// <summary>
		/// The item ids; the constructor does not check that the id it gets is one of them.
		/// </summary>
		public static readonly String REVOCATION_INFO = "RevocationInfo";
		public static readonly String CERTIFICATE_CHAIN = "CertificateChain";
		public static readonly String HASH = "Hash";
		public static readonly String SIGNATURE_VERIFY_INFO = "SignatureVerifyInfo";
		public static readonly String SIGNATURE_APPEARANCE = "SignatureAppearance";
		public static readonly String CONTACTS = "Contacts";
		public static readonly String KEY_BAG = "KeyBag";
		public static readonly String WRAPPING_XML = "WrappingXML";

		private String m_strId;
		private ArrayList m_lstCRLs;
		private ArrayList m_lstOcspResponses;
		private ArrayList m_lstCertificateChain;
		private String m_strSignatureType;
		private byte[] m_byteArrSignature;
		private byte[] m_byteArrHash;
		/// <summary>
		/// Only this list starts initialised, so GetSignatureVerifyInfos gives an empty array, not
		/// null, when nothing was added.
		/// </summary>
		private ArrayList m_lstSignatureVerifyInfos = new ArrayList();
		private byte[] m_byteArrSignatureAppearance;
		private byte[] m_byteArrContactsXML;
		private byte[] m_byteArrKeyBag;
		private byte[] m_byteArrWrappingXML;

		public ResponseItem(String a_strId)
		{
			m_strId = a_strId;
		}

		public String GetId() { return m_strId; }

		/// <summary>
		/// The CRLs as byte arrays.
		/// </summary>
		public void SetCRLs(ArrayList a_lstCRLs) { m_lstCRLs = a_lstCRLs; }
		/// <summary>
		/// Returns the same list that was set, or null when none was.
		/// </summary>
		public ArrayList GetCRLs() { return m_lstCRLs; }

		/// <summary>
		/// The OCSP responses as byte arrays.
		/// </summary>
		public void SetOcspResponses(ArrayList a_lstOcspResponses) { m_lstOcspResponses = a_lstOcspResponses; }
		public ArrayList GetOcspResponses() { return m_lstOcspResponses; }

		/// <summary>
		/// The chain as X509Certificate objects.
		/// </summary>
		public void SetCertificateChain(ArrayList a_lstCertificateChain) { m_lstCertificateChain = a_lstCertificateChain; }
		public X509Certificate[] GetCertificateChain()
		{
			// Null when no chain was set; ToArray(typeof) throws InvalidCastException if any
			// element is not an X509Certificate.
			return m_lstCertificateChain == null ? null
				: (X509Certificate[])m_lstCertificateChain.ToArray(typeof(X509Certificate));
		}

		public void SetSignaureType(String a_strSignatureType) { m_strSignatureType = a_strSignatureType; }
		public String GetSignaureType() { return m_strSignatureType; }

		public void SetSignature(byte[] a_byteArrSignature) { m_byteArrSignature = a_byteArrSignature; }
		public byte[] GetSignature() { return m_byteArrSignature; }

		public void SetHash(byte[] a_byteArrHash) { m_byteArrHash = a_byteArrHash; }
		public byte[] GetHash() { return m_byteArrHash; }

		/// <summary>
		/// Infos are kept in insertion order; a duplicate is added again.
		/// </summary>
		public void AddSignatureVerifyInfo(SignatureVerifyInfo a_objSignatureVerifyInfo) { m_lstSignatureVerifyInfos.Add(a_objSignatureVerifyInfo); }
		public SignatureVerifyInfo[] GetSignatureVerifyInfos()
		{
			// A new array on each call, in the order the infos were added.
			return (SignatureVerifyInfo[])m_lstSignatureVerifyInfos.ToArray(typeof(SignatureVerifyInfo));
		}

		public void SetSignatureAppearance(byte[] a_byteArrSignatureAppearance) { m_byteArrSignatureAppearance = a_byteArrSignatureAppearance; }
		public byte[] GetSignatureAppearance() { return m_byteArrSignatureAppearance; }

		public void SetContactsXML(byte[] a_byteArrContactsXML) { m_byteArrContactsXML = a_byteArrContactsXML; }
		public byte[] GetContactsXML() { return m_byteArrContactsXML; }

		public void SetKeyBag(byte[] a_byteArrKeyBag) { m_byteArrKeyBag = a_byteArrKeyBag; }
		public byte[] GetKeyBag() { return m_byteArrKeyBag; }

		public void SetWrappingXML(byte[] a_byteArrWrappingXML) { m_byteArrWrappingXML = a_byteArrWrappingXML; }
		public byte[] GetWrappingXML() { return m_byteArrWrappingXML; }
	}
}
