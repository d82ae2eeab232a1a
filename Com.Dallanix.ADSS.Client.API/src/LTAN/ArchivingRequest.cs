using System;

namespace Com.Dallanix.ADSS.Client.API.LTAN
{
	/// <summary>
	/// The request modes and service type that ArchivingResponse reads.
	/// </summary>
	public class ArchivingRequest
	{
		public static int XML = 1;
		public static int HTTP = 3;

		public static String SERVICE_TYPE_LISTIDS = "LISTIDS";
	}
}
