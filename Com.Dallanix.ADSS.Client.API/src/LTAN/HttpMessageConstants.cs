/*
 * Holds the header names and form-part type strings of the LTANS HTTP multipart exchange.
 * ArchivingResponse reads response headers by these names and matches part types against the
 * ltans/ values.
 */
using System;

namespace Com.Dallanix.ADSS.Client.API.LTAN
{
	internal class HttpMessageConstants
	{
		public static String REQUEST_ID = "REQUEST_ID";
		public static String LTANS_PROFILE = "LTANS_PROFILE";
		public static String REQUEST_TYPE = "REQUEST_TYPE";
		public static String ORIGINATOR_ID = "ORIGINATOR_ID";
		public static String DATA_REFERENCE = "DATA_REFERENCE";
		public static String DATA_REFERENCES = "DATA_REFERENCES";
		public static String ARCHIVE_IMPORT_PATH = "ARCHIVE_IMPORT_PATH";
		public static String ARCHIVE_EXPORT_PATH = "ARCHIVE_EXPORT_PATH";
		public static String SERVICE_ID = "SERVICE_ID";
		public static String NONCE = "NONCE";
		public static String SERIAL = "SERIAL";
		public static String VERSION = "VERSION";
		public static String REQUEST_TIME = "REQUEST_TIME";
		public static String HTTP_MULTIPART_DATA = "data";
		public static String HTTP_MULTIPART_ERS = "ers";
		public static String HTTP_MULTIPART_METADATA = "meta-data";
		/// <summary>
		/// ArchivingResponse compares these part types ignoring case.
		/// </summary>
		public static String HTTP_LTANS_DATA = "ltans/data";
		public static String HTTP_LTANS_ERS = "ltans/ers";
		public static String HTTP_LTANS_METADATA = "ltans/meta-data";
		public static String CONTENT_TYPE = "Content-Type";
		public static String STATUS = "STATUS";
		public static String ERROR_MESSAGE = "ERROR_MESSAGE";

		public HttpMessageConstants()
		{
		}
	}
}
