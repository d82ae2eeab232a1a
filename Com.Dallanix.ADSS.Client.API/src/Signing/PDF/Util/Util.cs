/*
 * Static helpers used by the PDF signing code. They read streams into byte arrays, format a date
 * by a named mode, and pick or reorder attributes of a certificate subject string. They also
 * convert rectangles between top-left screen space and bottom-left PDF space, check fonts against
 * a PDFParser's embedded-font table, and choose hash algorithms. The rest compute a SHA-1 hex
 * fingerprint, detect image formats, wrap Base64 and find Arabic text. The class keeps no mutable
 * state, so the methods can be called in any order; the only internal call is CreateSubjectAlias
 * relying on GetSubjectAttributeValue.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Collections;
using System.Text;

using iTextSharp.text;
using iTextSharp.text.pdf;

using System.Drawing;
using System.Drawing.Imaging;

namespace Com.Dallanix.ADSS.Client.API.Signing.PDF.Util
{
	/// <summary>
	/// Stateless holder of static methods; its only field is the BUFFER_SIZE constant used by
	/// ReadFully.
	/// </summary>
	public class Util
	{
		/// <summary>
		/// Copies the stream from its current position to its end into a new array, 16 KB per Read;
		/// it neither rewinds nor closes the stream, and a stream already at its end yields an
		/// empty array.
		/// </summary>
		public static byte[] ReadStreamBytes(Stream a_stream)
	    {
			byte[] arrBuff = new byte[16 * 1024];
			
			using (MemoryStream ms = new MemoryStream())
	        {
	            int read;
	            // Read returns 0 only at end of stream, so short reads just loop again and only
	            // the bytes actually read are written.
	            while ((read = a_stream.Read(arrBuff, 0, arrBuff.Length)) > 0)
	            {
	                ms.Write(arrBuff, 0, read);
	            }
	            return ms.ToArray();
	        }
	    }

		/// <summary>
		/// Chunk size for ReadFully; ReadStreamBytes uses its own 16 KB buffer instead.
		/// </summary>
		private const int BUFFER_SIZE = 32 * 1024; // 32KB

		/// <summary>
		/// Same result as ReadStreamBytes with a 32 KB buffer: it reads from the current position
		/// until Read returns zero or less. It leaves the stream open and not rewound, and returns
		/// an empty array for a drained stream.
		/// </summary>
		public static byte[] ReadFully(Stream stream)
	    {
			byte[] buffer = new byte[BUFFER_SIZE];
	        using (MemoryStream ms = new MemoryStream())
	        {
	            while (true)
	            {
	                int read = stream.Read(buffer, 0, buffer.Length);
	                if (read <= 0) return ms.ToArray();
	                ms.Write(buffer, 0, read);
	            }
	        }
	    }

		/// <summary>
		/// Maps a mode name to a fixed custom pattern formatted with the invariant culture, so
		/// month and day names are always English whatever the thread culture. In the patterns
		/// 'GMT' is literal text, and zzz appends the UTC offset as sign, hours and minutes, such
		/// as +05:30.
		/// </summary>
		public static String SelectDateType(DateTime a_objDateTime, String a_strDateType)
		{
			String l_strTime = null;
			// The text is built from the given date and time. Mode strings are matched
			// exactly and case-sensitively, and a null mode throws.
			DateTime l_objDateTime = a_objDateTime;
			if (a_strDateType.Equals("SHORT"))
			{
				l_strTime = l_objDateTime.ToString("dd/MM/yyyy", DateTimeFormatInfo.InvariantInfo);
			}
			else if (a_strDateType.Equals("FULL"))
			{
				// Here hh is the 12-hour clock and the pattern has no AM/PM field; the US, EU and
				// ISO 8601 modes use HH, the 24-hour clock.
				l_strTime = l_objDateTime.ToString("ddd, dd MMM yyyy hh:mm:ss 'GMT' zzz", DateTimeFormatInfo.InvariantInfo);
			}
			else if (a_strDateType.Equals("US"))
			{
				l_strTime = l_objDateTime.ToString("MM/dd/yyyy HH:mm:ss 'GMT' zzz", DateTimeFormatInfo.InvariantInfo);
			}
			else if (a_strDateType.Equals("EU"))
			{
				l_strTime = l_objDateTime.ToString("dd/MM/yyyy HH:mm:ss 'GMT' zzz", DateTimeFormatInfo.InvariantInfo);
			}
			else if (a_strDateType.Equals("LONG"))
			{
				l_strTime = l_objDateTime.ToString("dddd, MMMM dd, yyyy", DateTimeFormatInfo.InvariantInfo);
			}
			else if (a_strDateType.Equals("SHORT US"))
			{
				l_strTime = l_objDateTime.ToString("MM/dd/yyyy", DateTimeFormatInfo.InvariantInfo);
			}
			else if (a_strDateType.Equals("ISO 8601"))
			{
				// Yields year-month-day, a space, the 24-hour time, a space and the offset, e.g. a
				// shape like yyyy-MM-dd 14:05:09 +01:00.
				l_strTime = l_objDateTime.ToString("yyyy-MM-dd HH:mm:ss zzz", DateTimeFormatInfo.InvariantInfo);
			}
			else
			{
				// Every mode not matched above, including an empty string or a lower-case spelling
				// such as "short", falls through to this pattern.
				l_strTime = l_objDateTime.ToString("EEEEEEEEEE, MMMMMMMMMM dd, yyyy HH:mm:ss 'GMT' zzz", DateTimeFormatInfo.InvariantInfo);
			}

			return l_strTime;
		}

		/// <summary>
		/// Returns the value of the first attribute in the preference list that the subject string
		/// contains, or null if none is found. For example, "OU=Unit,O=Org" has no CN, so the OU
		/// branch wins and "Unit" is returned. Matching is case-sensitive, so "cn=" does not count
		/// as CN.
		/// </summary>
		public static String CreateSubjectAlias(String a_strSubject)
		{
			// Dotted attribute keys that are searched for in addition to the short names; they are
			// looked up exactly as written in the subject string.
			const String D_SJ_OID_SUBJECT_ALT_NAME = "1.3.6.1.4.1.311.60.2.1.1";
			const String D_SJ_OID_BUSINESS_CATEGORY = "2.5.4.15";
			const String D_SJ_OID_JURISICTION_LOCALITY = "1.3.6.1.4.1.311.60.2.1.2";
			const String D_SJ_OID_JURISICTION_STATE = "1.3.6.1.4.1.311.60.2.1.3";
			string l_strSubjectAttribute = null;

			// Array order is the preference order; moving an entry changes which attribute becomes
			// the alias when several are present.
			String[] l_arrSjAttributes = { "CN", "OU", "O", "S", "C", "serialNumber", "EMAIL", "STREET", "L", D_SJ_OID_BUSINESS_CATEGORY, "postalCode",
										  D_SJ_OID_SUBJECT_ALT_NAME, D_SJ_OID_JURISICTION_LOCALITY, D_SJ_OID_JURISICTION_STATE
                                         };

			// The loop condition stops at the first non-null value, so later attributes are never
			// consulted once one matches.
			for (int l_iSjAttributeCntr = 0; (l_strSubjectAttribute == null) && (l_iSjAttributeCntr < l_arrSjAttributes.Length); l_iSjAttributeCntr++)
			{
				l_strSubjectAttribute = Util.GetSubjectAttributeValue(a_strSubject, l_arrSjAttributes[l_iSjAttributeCntr]);
			}		
					
			return l_strSubjectAttribute;
		}

		/// <summary>
		/// Returns the text after "attribute=" in the comma-separated subject, or null when no
		/// element starts with that key. When the key occurs more than once, the last occurrence
		/// wins because each later match overwrites the earlier one.
		/// </summary>
		private static string GetSubjectAttributeValue(String a_strSubject, String a_strAttribute)
		{
			string l_strAttributeValue = null;
			// Quick substring check: if "key=" appears nowhere, the split is skipped; passing this
			// check alone does not guarantee a match below.
			int l_iIndex = a_strSubject.IndexOf(a_strAttribute + "=");
			if (l_iIndex == -1)
			{
				return null;
			}
			// Splitting on every comma means a value containing a comma is cut at that comma.
			String[] l_strArrUsLists = a_strSubject.Split(",".ToCharArray());
			for (int i = 0; i < l_strArrUsLists.Length; i++)
			{
				// Each element is trimmed before the prefix test, so "O" matches " O=Org" but not
				// "OU=Unit", since "OU=" does not start with "O=".
				if (l_strArrUsLists[i].Trim().StartsWith(a_strAttribute + "="))
				{
					String[] l_strArrUsValues = l_strArrUsLists[i].Trim().Split("=".ToCharArray());
					// Only the text between the first and second '=' is kept, and it is not
					// trimmed further, so "CN= Name" yields " Name".
					l_strAttributeValue = l_strArrUsValues[1];
				}
			}
			return l_strAttributeValue;
		}

		/// <summary>
		/// PDF space has its origin at the bottom-left with y growing upward, while screen space
		/// has it at the top-left with y growing downward, so the top edge is mirrored against the
		/// page height. With page height 842 and a box with Left 50, Top 742, Width 200 and Height
		/// 40, the result is (50, 100, 200, 40). The float-to-int casts truncate toward zero.
		/// </summary>
		public static System.Drawing.Rectangle PDFRectToScreenRect(iTextSharp.text.Rectangle rect, iTextSharp.text.Rectangle pageSize)
		{
			int l_iX = (int)rect.Left;
			int l_iY = (int)(pageSize.Height - rect.Top);
			int l_iWidth = (int)rect.Width;
			int l_iHeight = (int)rect.Height;

			return new System.Drawing.Rectangle(l_iX, l_iY, l_iWidth, l_iHeight);
		}

		/// <summary>
		/// Inverse mapping to PDF space: X is shifted by pageSize.Left, and the screen top and
		/// bottom edges are mirrored against pageSize.Top. For a page (0,0,595,842) and screen rect
		/// X 50, Y 100, W 200, H 40, the result is lower-left (50, 702) and upper-right (250, 742).
		/// Feeding that back into PDFRectToScreenRect returns the same screen rect.
		/// </summary>
		public static iTextSharp.text.Rectangle ScreenRectToPDFRect(System.Drawing.Rectangle rect, iTextSharp.text.Rectangle pageSize)
		{
			float l_iLLX = rect.X;
			// These locals hold screen-space edges; the Y value becomes the PDF upper edge and Y +
			// Height the lower edge in the constructor below.
			float l_iLLY = rect.Y;
			float l_iURX = rect.X + rect.Width;
			float l_iURY = rect.Y + rect.Height;

			iTextSharp.text.Rectangle l_rectTemp = new iTextSharp.text.Rectangle(
				l_iLLX + pageSize.Left, pageSize.Top - l_iURY, l_iURX + pageSize.Left,
				pageSize.Top - l_iLLY);

			return l_rectTemp;
		}

		/// <summary>
		/// Despite the parameter name, this is a plain substring search, not a regular expression:
		/// it keeps only the text before the first occurrence, so ("12.50", ".") gives "12". If the
		/// text is not found, IndexOf returns -1 and Remove throws ArgumentOutOfRangeException.
		/// </summary>
		public static String RemoveCharacter(String a_strValue, String a_strRegularExp)
		{
			return (a_strValue.Remove(a_strValue.IndexOf(a_strRegularExp)));
		}

		/// <summary>
		/// Looks up a font by exact, case-sensitive name in the parser's embedded-font table and
		/// returns its int key (the font type), or -1 if the name is absent. Hashtable enumeration
		/// order is unspecified, so if two keys share a name, either key may be returned.
		/// </summary>
		public static int IsFontAlreadyEmbedded(PDFParser a_objPdfParser, string a_strFontName)
		{
			Hashtable l_htbEmbeddedFonts = a_objPdfParser.GetEmbeddedFonts();

			foreach (DictionaryEntry l_objDictEntry in l_htbEmbeddedFonts)
			{
				// The casts assume int keys and string values; any other entry type throws
				// InvalidCastException.
				int l_iFontType = (int)l_objDictEntry.Key;
				String l_strFontName = (String)l_objDictEntry.Value;

				if (l_strFontName.Equals(a_strFontName))
				{
					return l_iFontType;
				}
			}

			return -1;
		}
		/// <summary>
		/// Returns the requested type itself when it is a key of the embedded-font table, or -1
		/// otherwise, so callers use it as a presence test. It scans the entries rather than
		/// calling ContainsKey, and it fetches the table from the parser again on each call.
		/// </summary>
		public static int IsFontAlreadyEmbedded(PDFParser a_objPdfParser, int a_iFontType)
		{
			Hashtable l_htbEmbeddedFonts = a_objPdfParser.GetEmbeddedFonts();

			foreach (DictionaryEntry l_objDictEntry in l_htbEmbeddedFonts)
			{
				int l_iFontType = (int)l_objDictEntry.Key;

				if (l_iFontType == a_iFontType)
				{
					return l_iFontType;
				}
			}

			return -1;
		}

		/// <summary>
		/// Checks each UTF-16 unit separately with CharExists and stops at the first missing one.
		/// An empty string returns true, and a character outside the BMP is tested as two surrogate
		/// halves.
		/// </summary>
		public static bool FontHasAllChars(BaseFont a_objBaseFont, string a_strContent)
		{
			char[] l_arrChars = a_strContent.ToCharArray();
			foreach (char c in l_arrChars)
			{
				if (a_objBaseFont.CharExists(c) == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Accepts either a name or the dotted identifier paired with it in each branch. The
		/// comparison is case-insensitive through ToUpper, so "sha256" selects SHA256Managed. A
		/// null name throws before any branch is tested. Each call returns a new instance that the
		/// caller owns and should dispose.
		/// </summary>
		public static HashAlgorithm GetHashAlgorithm(String a_strDigestAlgorithm)
		{
			HashAlgorithm l_objHashAlg = null;

			if (a_strDigestAlgorithm.ToUpper().Equals("SHA1") || a_strDigestAlgorithm.ToUpper().Equals("1.3.14.3.2.26"))
			{
				l_objHashAlg = new SHA1Managed();
			}
			else if (a_strDigestAlgorithm.ToUpper().Equals("SHA256") || a_strDigestAlgorithm.ToUpper().Equals("2.16.840.1.101.3.4.2.1"))
			{
				l_objHashAlg = new SHA256Managed();
			}
			else if (a_strDigestAlgorithm.ToUpper().Equals("SHA384") || a_strDigestAlgorithm.ToUpper().Equals("2.16.840.1.101.3.4.2.2"))
			{
				l_objHashAlg = new SHA384Managed();
			}
			else if (a_strDigestAlgorithm.ToUpper().Equals("SHA512") || a_strDigestAlgorithm.ToUpper().Equals("2.16.840.1.101.3.4.2.3"))
			{
				l_objHashAlg = new SHA512Managed();
			}
			else
			{
				// Any other name, such as "SHA-256" or "MD5", is looked up by the framework; a name
				// it does not know throws instead of hashing with another algorithm.
				l_objHashAlg = HashAlgorithm.Create(a_strDigestAlgorithm);
				// HashAlgorithm.Create returns null for names it does not map, which is turned
				// into an exception here rather than handing back null.
				if (l_objHashAlg == null)
				{
					throw new CryptographicException("Unsupported digest algorithm: " + a_strDigestAlgorithm);
				}
			}

			return l_objHashAlg;
		}

		/// <summary>
		/// Always hashes with SHA-1, regardless of GetHashAlgorithm, and returns the 20-byte digest
		/// as 40 upper-case hex characters with no separators.
		/// </summary>
		public static string GetHashedHexValue(byte[] a_byteArrSig)
		{
			HashAlgorithm l_objHashAlg = new SHA1Managed();
			byte[] l_byteHashDigest = l_objHashAlg.ComputeHash(a_byteArrSig);
			StringBuilder l_strBuilder = new StringBuilder();

			for (int i = 0; i < l_byteHashDigest.Length; i++)
			{
				int a = 0xFF & l_byteHashDigest[i];
				// Values 0 to 15 format as a single hex digit, so a leading zero keeps every byte
				// at two characters; 0x0A becomes "0A", and 0xAB stays "AB".
				if (a >= 0 && a <= 0x0F)
				{
					l_strBuilder.Append("0");
				}
				l_strBuilder.Append(a.ToString("X").ToUpper());
			}
			return l_strBuilder.ToString();
		}

		/// <summary>
		/// Rebuilds a comma-separated DN with its attributes grouped into a fixed order: SN, CN, E,
		/// OU, O, street, P, L, S, C, B, EVL, EVS, EVC, T, G, OI, then everything else. Several
		/// long keys are rewritten to short forms. For example, "O=Org,CN=Signer,serialNumber=123"
		/// becomes "SN=123, CN=Signer, O=Org". Null or empty input returns "".
		/// </summary>
		public static string GetFormattedDN(string a_strDN)
		{
			string l_strDN = "";
			const string D_DN_KEY_EMAILADDRESS1 = "emailAddress";
			const string D_DN_KEY_EMAILADDRESS2 = "email";
			const string D_DN_KEY_EMAILADDRESS3 = "E";

			const string D_DN_KEY_SERIALNUMBER1 = "serialNumber";
			const string D_DN_KEY_SERIALNUMBER2 = "SN";

			if (a_strDN != null && !a_strDN.Equals("") && a_strDN.Length > 0)
			{
				// Keys are compared untrimmed, so the DN is expected with bare commas; an element
				// written with a leading space, as in "CN=a, O=b", has the key " O", matches no
				// branch and lands in the other bucket.
				string[] l_arrDNKeyValues = a_strDN.Split(',');

				if (l_arrDNKeyValues != null)
				{
					// One accumulator per output group; repeated attributes of the same group are
					// joined inside their accumulator with ", " in input order.
					string l_strSN = "";
					string l_strCN = "";
					string l_strEmail = "";
					string l_strOU = "";
					string l_strO = "";
					string l_strStreet = "";
					string l_strPC = "";
					string l_strLoc = "";
					string l_strOI = "";
					string l_strST = "";
					string l_strScheme = "";
					string l_strEvl = "";
					string l_strEvS = "";
					string l_strEvC = "";
					string l_strTitle = "";
					string l_strGN = "";
					string l_strCountry = "";
					string l_strOther = "";

					// The index is also advanced inside the branches, to consume a continuation
					// fragment together with the attribute before it.
					for (int i = 0; i < l_arrDNKeyValues.Length; i++)
					{
						// The if-chain order matters only where keys overlap; each key is tested
						// for an exact match, so "SN", "S" and "ST" land in different groups.
						if (l_arrDNKeyValues[i].Split('=')[0].Equals(D_DN_KEY_SERIALNUMBER1, StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals(D_DN_KEY_SERIALNUMBER2, StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strSN.Equals(""))
							{
								l_strSN += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals(D_DN_KEY_SERIALNUMBER1, StringComparison.OrdinalIgnoreCase))
							{
								// The long key is rewritten as "SN=" and keeps only the text
								// between the first and second '='; a short "SN=" element is
								// copied whole.
								l_strSN += D_DN_KEY_SERIALNUMBER2 + "=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strSN += l_arrDNKeyValues[i];
							}

							// A following fragment without '=' is taken as the rest of a value
							// that contained a comma and is re-joined with ", ". Only one such
							// fragment is absorbed; a second one is handled as its own element and
							// lands in the other bucket.
							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strSN += ", ";
								l_strSN += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("CN", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strCN.Equals(""))
							{
								l_strCN += ", ";
							}

							l_strCN += l_arrDNKeyValues[i];

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strCN += ", ";
								l_strCN += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals(D_DN_KEY_EMAILADDRESS1, StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals(D_DN_KEY_EMAILADDRESS2, StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals(D_DN_KEY_EMAILADDRESS3, StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strEmail.Equals(""))
							{
								l_strEmail += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals(D_DN_KEY_EMAILADDRESS1, StringComparison.OrdinalIgnoreCase) ||
								l_arrDNKeyValues[i].Split('=')[0].Equals(D_DN_KEY_EMAILADDRESS2, StringComparison.OrdinalIgnoreCase))
							{
								l_strEmail += D_DN_KEY_EMAILADDRESS3 + "=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strEmail += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strEmail += ", ";
								l_strEmail += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("OU", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strOU.Equals(""))
							{
								l_strOU += ", ";
							}

							l_strOU += l_arrDNKeyValues[i];

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strOU += ", ";
								l_strOU += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("O", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strO.Equals(""))
							{
								l_strO += ", ";
							}

							l_strO += l_arrDNKeyValues[i];

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strO += ", ";
								l_strO += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("STREET", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strStreet.Equals(""))
							{
								l_strStreet += ", ";
							}

							// Street entries are always written with the key "ST=", while an input
							// key of "ST" goes to the state group below as "S=", so the output's
							// ST means street.
							l_strStreet += "ST=" + l_arrDNKeyValues[i].Split('=')[1];

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strStreet += ", ";
								l_strStreet += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("P", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("postalCode", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strPC.Equals(""))
							{
								l_strPC += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("postalCode", StringComparison.OrdinalIgnoreCase))
							{
								l_strPC += "P=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strPC += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strPC += ", ";
								l_strPC += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("G", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("givenName", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strGN.Equals(""))
							{
								l_strGN += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("givenName", StringComparison.OrdinalIgnoreCase))
							{
								l_strGN += "G=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strGN += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strGN += ", ";
								l_strGN += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("T", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("title", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strTitle.Equals(""))
							{
								l_strTitle += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("title", StringComparison.OrdinalIgnoreCase))
							{
								l_strTitle += "T=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strTitle += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strTitle += ", ";
								l_strTitle += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("OI", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("organisationIdentifier", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strOI.Equals(""))
							{
								l_strOI += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("organisationIdentifier", StringComparison.OrdinalIgnoreCase))
							{
								l_strOI += "OI=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strOI += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strOI += ", ";
								l_strOI += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("L", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strLoc.Equals(""))
							{
								l_strLoc += ", ";
							}

							l_strLoc += l_arrDNKeyValues[i];

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strLoc += ", ";
								l_strLoc += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("S", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("ST", StringComparison.OrdinalIgnoreCase))
						{
							// Both "S" and "ST" feed the state group; "ST" is rewritten to "S="
							// and "S" is kept as written.
							if (!l_strST.Equals(""))
							{
								l_strST += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("ST", StringComparison.OrdinalIgnoreCase))
							{
								l_strST += "S=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strST += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strST += ", ";
								l_strST += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("C", StringComparison.OrdinalIgnoreCase))
						{
							if (!l_strCountry.Equals(""))
							{
								l_strCountry += ", ";
							}

							l_strCountry += l_arrDNKeyValues[i];

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strCountry += ", ";
								l_strCountry += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("B", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("2.5.4.15"))
						{
							if (!l_strScheme.Equals(""))
							{
								l_strScheme += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("2.5.4.15"))
							{
								l_strScheme += "B=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strScheme += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strScheme += ", ";
								l_strScheme += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("EVL", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("1.3.6.1.4.1.311.60.2.1.1"))
						{
							if (!l_strEvl.Equals(""))
							{
								l_strEvl += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("1.3.6.1.4.1.311.60.2.1.1"))
							{
								l_strEvl += "EVL=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strEvl += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strEvl += ", ";
								l_strEvl += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("EVS", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("1.3.6.1.4.1.311.60.2.1.2"))
						{
							if (!l_strEvS.Equals(""))
							{
								l_strEvS += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("1.3.6.1.4.1.311.60.2.1.2"))
							{
								l_strEvS += "EVS=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strEvS += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strEvS += ", ";
								l_strEvS += l_arrDNKeyValues[i];
							}
						}
						else if (l_arrDNKeyValues[i].Split('=')[0].Equals("EVC", StringComparison.OrdinalIgnoreCase) ||
							l_arrDNKeyValues[i].Split('=')[0].Equals("1.3.6.1.4.1.311.60.2.1.3"))
						{
							if (!l_strEvC.Equals(""))
							{
								l_strEvC += ", ";
							}

							if (l_arrDNKeyValues[i].Split('=')[0].Equals("1.3.6.1.4.1.311.60.2.1.3"))
							{
								l_strEvC += "EVC=" + l_arrDNKeyValues[i].Split('=')[1];
							}
							else
							{
								l_strEvC += l_arrDNKeyValues[i];
							}

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strEvC += ", ";
								l_strEvC += l_arrDNKeyValues[i];
							}
						}
						else
						{
							if (!l_strOther.Equals(""))
							{
								l_strOther += ", ";
							}

							l_strOther += l_arrDNKeyValues[i];

							if (((i + 1) < l_arrDNKeyValues.Length) && (!l_arrDNKeyValues[i + 1].Contains("=")))
							{
								i++;
								l_strOther += ", ";
								l_strOther += l_arrDNKeyValues[i];
							}
						}

					}

					// The groups are appended in this fixed order, each separated from the
					// previous non-empty group by ", "; empty groups add nothing.
					if (!l_strSN.Equals(""))
					{
						l_strDN = l_strSN;
					}

					if (!l_strCN.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strCN;
					}

					if (!l_strEmail.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strEmail;
					}

					if (!l_strOU.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strOU;
					}

					if (!l_strO.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strO;
					}

					if (!l_strStreet.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strStreet;
					}

					if (!l_strPC.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strPC;
					}

					if (!l_strLoc.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strLoc;
					}

					if (!l_strST.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strST;
					}

					if (!l_strCountry.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strCountry;
					}

					if (!l_strScheme.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strScheme;
					}

					if (!l_strEvl.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strEvl;
					}

					if (!l_strEvS.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strEvS;
					}

					if (!l_strEvC.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strEvC;
					}

					if (!l_strTitle.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strTitle;
					}

					if (!l_strGN.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strGN;
					}

					if (!l_strOI.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strOI;
					}

					if (!l_strOther.Equals(""))
					{
						if (!l_strDN.Equals(""))
						{
							l_strDN += ", ";
						}
						l_strDN += l_strOther;
					}
				}
			}

			return l_strDN;
		}

		/// <summary>
		/// Matches the image's RawFormat against six known formats. Any other format, such as TIFF
		/// or an icon, falls back to Jpeg, as does the initial value. A null image throws on the
		/// RawFormat access.
		/// </summary>
		public static ImageFormat getImageFormat(System.Drawing.Image a_objImage)
		{
			ImageFormat l_objImageFormat = ImageFormat.Jpeg;

			if (ImageFormat.Jpeg.Equals(a_objImage.RawFormat))
			{
				l_objImageFormat = ImageFormat.Jpeg;
			}
			else if (ImageFormat.Png.Equals(a_objImage.RawFormat))
			{
				l_objImageFormat = ImageFormat.Png;
			}
			else if (ImageFormat.Gif.Equals(a_objImage.RawFormat))
			{
				l_objImageFormat = ImageFormat.Gif;
			}
			else if (ImageFormat.Emf.Equals(a_objImage.RawFormat))
			{
				l_objImageFormat = ImageFormat.Emf;
			}
			else if (ImageFormat.Bmp.Equals(a_objImage.RawFormat))
			{
				l_objImageFormat = ImageFormat.Bmp;
			}
			else if (ImageFormat.Wmf.Equals(a_objImage.RawFormat))
			{
				l_objImageFormat = ImageFormat.Wmf;
			}

			return l_objImageFormat;
		}

		#region Encode/Decode B64 Methods
		/// <summary>
		/// B64 Encode bytes => String
		/// </summary>
		/// <param name="a_arrData">Bytes to be encoded</param>
		/// <returns>Encoded String</returns>
		public static String Encode(byte[] a_arrData)
		{
			// Encodes the whole array as one line with padding, so 3 bytes give 4 characters and 4
			// bytes give 8; a null array throws.
			return System.Convert.ToBase64String(a_arrData, 0, a_arrData.Length);
		}

		/// <summary>
		/// B64 Decode String => bytes
		/// </summary>
		/// <param name="a_strData">B64 string data</param>
		/// <returns>Decoded Bytes</returns>
		public static byte[] Decode(String a_strData)
		{
			// Throws FormatException when the text is not valid Base64, such as a length that is
			// not a multiple of four once white space is ignored.
			return System.Convert.FromBase64String(a_strData);
		}
		#endregion

		#region Other Utility Methods
		/// <summary>
		/// Checks if string contains Arabic Character(s)
		/// </summary>
		/// <param name="input">string to be checked for Arabic Character</param>
		/// <returns>True if string contains a Char of Arabic</returns>
        public static bool ContainsArabic(String input)
        {
            // \p{IsArabic} covers only the Unicode Arabic block U+0600 to U+06FF, so a character
            // from the Arabic presentation-form blocks alone returns false. One matching character
            // anywhere is enough to return true, and null input throws.
            return Regex.IsMatch(input, @"\p{IsArabic}");
        }
		#endregion
	}
}
