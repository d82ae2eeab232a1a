/*
 * Writes a multipart/form-data request body, part by part, onto an HttpConnection's output stream.
 * The constructor picks a random boundary and puts it in the Content-Type header. Each
 * SetParameter writes one part, and the first write opens the output stream. Post or Send then
 * writes the closing boundary and closes the stream, which Connect does not reopen; Post returns
 * the connection's response stream.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Com.Dallanix.ADSS.Client.API.Multipart
{
	public class ClientHttpRequest
	{
		private HttpConnection connection;
		private static Random random = new Random();
		/// <summary>
		/// Null until the first write, when Connect takes it from the connection.
		/// </summary>
		private System.IO.Stream os = null;

		protected void Connect(){
			try{
				if(os == null){
					os = connection.GetOutputStream();
				}
			}catch(Exception e){
				throw e;
			}
		}
		
		protected void Write(char c){
			try{
				Connect();
				char[] charArray = new char[1];
				charArray[0] = c;
				byte[] buf = System.Text.Encoding.ASCII.GetBytes(charArray);
				os.Write(buf, 0, buf.Length);
			}catch(Exception e){
				throw e;
			}
		}
		
		protected void Write( String s ) {
			try{
				Connect();
				// Encoding.ASCII turns any non-ASCII character, including those in names,
				// filenames and values, into '?'.
				byte[] buf = System.Text.Encoding.ASCII.GetBytes(s);
				os.Write(buf, 0, buf.Length);
			}catch(Exception e){
				throw e;
			}
		}
		
		protected void Newline() {
			try{
				Connect();
				Write( "\r\n" );
			}catch(Exception e){
				throw e;
			}
		}
		
		protected void writeln( String s ) {
			try{
				Connect();
				Write( s );
				Newline();
			}catch(Exception e){
				throw e;
			}
		}
		
		protected static String RandomString() {
			return random.NextDouble().ToString();
		}
		
		/// <summary>
		/// Three NextDouble strings follow the dashes, so each instance gets its own boundary.
		/// </summary>
		private string boundary = "---------------------------" + RandomString() + RandomString() + RandomString();

		public ClientHttpRequest( HttpConnection connection ) {
			try{
				this.connection = connection;
				this.connection.SetHeader("Content-Type", "multipart/form-data; boundary=" + boundary );
			}catch(Exception e){
				throw e;
			}
		}
		
		private void Boundary() {
			try{
				Write("--");
				Write( boundary );
			}catch(Exception e){
				throw e;
			}
		}
		
		public void SetHeader(String a_strHeader, String a_strValue){
			connection.SetHeader(a_strHeader, a_strValue);
		}

		private void WriteName( string name ){
			try{
				Newline();
				Write("Content-Disposition: form-data; name=\"" + name + '"');
			}catch(Exception e){
				throw e;
			}
		}
		
		public void SetParameter( String name, String value ){
			Boundary();
			WriteName( name );
			// The first newline ends the disposition line, and the second adds the blank line that
			// separates part headers from the value.
			Newline()	;Newline();
			writeln( value );
		}
		
		/// <summary>
		/// Rewinds the source to its start, so the source must be seekable, then copies it byte by
		/// byte while holding a lock on it. It writes to os directly, so it relies on the preceding
		/// Write calls having opened the stream.
		/// </summary>
		private static void Pipe(Stream a_OS, Stream bw) {
			int readChar;
			try{
				a_OS.Seek(0, SeekOrigin.Begin);
				lock(a_OS){
					while ((readChar = a_OS.ReadByte()) >= 0)
						bw.WriteByte(Convert.ToByte(readChar));
				}
				a_OS.Flush();
				bw.Flush();
			}catch(Exception e){
				throw e;
			}
		}
		
		public void SetParameter( String name, String filename, Stream a_is ){
			Boundary();
			WriteName( name );
			Write("; filename=\"");
			Write( filename );
			Write('"');
			Newline();
			Write("Content-Type: ");
			writeln( "application/octet-stream" );
			Newline();
			Pipe(a_is, os);
			Newline();
		}
		
		/// <summary>
		/// Each table entry becomes a part header line "key: value"; every value must be a string,
		/// or the cast throws.
		/// </summary>
		public void SetParameter( String name, Hashtable ht_parameters, Stream a_is ){
			Boundary();
			WriteName( name );
			Newline();
			foreach(String a in ht_parameters.Keys){
				Write( a + ": ");
				writeln( (String) ht_parameters[a] );
			}
			Newline();
			Pipe(a_is, os);

			Newline();
		}
		
		public void SetParameter( String name, String filename, Stream a_is, String contentType ) {
			Boundary();
			WriteName( name );
			Write("; filename=\"");
			Write( filename );
			Write('"');
			Newline();
			Write("Content-Type: ");
			writeln( contentType );
			Newline();
			Pipe(a_is, os);
			Newline();
		}
		
		public void SetParameter( String name, Stream a_is, String contentType ) {
			Boundary();
			WriteName( name );
			Newline();
			Write("Content-Type: ");
			writeln( contentType );
			Newline();
			Pipe(a_is, os);
			Newline();
		}
		
		/// <summary>
		/// Writes the final delimiter "--boundary--" followed by CRLF, and closes the request body
		/// before asking the connection for the response stream.
		/// </summary>
		public Stream Post() {
			Boundary();
			writeln("--");
			os.Close();

			return connection.GetInputStream();
		}
		
		public void Send() {
			Boundary();
			writeln("--");
			os.Flush();
			os.Close();

			connection.GetHeader("Content-Type");
		}
	}
}
