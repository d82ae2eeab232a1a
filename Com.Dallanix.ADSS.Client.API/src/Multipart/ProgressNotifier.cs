namespace Com.Dallanix.ADSS.Client.API.Multipart
{
	/// <summary>
	/// Notify the total size and downloaded size of a response form server
	/// <para>API 5.5 and beyong</para>
	/// </summary>
	/// <since>ADSS 5.5</since>
	public interface ProgressNotifier
	{
		/// <summary>
		/// Set total size of content
		/// <para>(this method only called one time)</para>
		/// </summary>
		/// <param name="a_iTotalSize">content length</param>
		void SetTotalSize(int a_iTotalSize);
		/// <summary>
		/// Set downloaded size of content
		/// <para>(this method only called on the process of downloading)</para>
		/// </summary>
		/// <param name="a_iDownloadedSize">content length downloaded</param>
		void SetDownloadedSize(int a_iDownloadedSize);
	}
}
