// Part of the ADSS server stand-in (see AdssServer.cs): reads and writes multipart/form-data
// bodies (RFC 7578) as the client's multipart transport sends and expects them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AdssServer
{
    public static class MultipartBody
    {
        public class Part
        {
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public byte[] Data;
            public string Header(string name) { string v; return Headers.TryGetValue(name, out v) ? v : null; }
        }

        /// <summary>The parts of a multipart body; the boundary comes from the Content-Type.</summary>
        public static List<Part> Parse(byte[] body, string contentType)
        {
            int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0) throw new FormatException("multipart Content-Type without boundary");
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"'));
            List<Part> parts = new List<Part>();
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                int next = IndexOf(body, delimiter, start);
                if (next < 0) break;
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headersEnd < 0 || headersEnd > next) throw new FormatException("multipart part without headers");
                Part part = new Part();
                foreach (string line in Encoding.ASCII.GetString(body, start, headersEnd - start).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0) part.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                int dataStart = headersEnd + 4, dataEnd = next;
                if (dataEnd >= dataStart + 2 && body[dataEnd - 2] == '\r' && body[dataEnd - 1] == '\n') dataEnd -= 2;
                part.Data = new byte[Math.Max(0, dataEnd - dataStart)];
                Array.Copy(body, dataStart, part.Data, 0, part.Data.Length);
                parts.Add(part);
                pos = next;
            }
            return parts;
        }

        /// <summary>Replies with one part per document (Part-1, Part-2, ...).</summary>
        public static void Reply(Exchange ex, List<byte[]> documents)
        {
            string boundary = "----AdssStandIn" + Guid.NewGuid().ToString("N");
            MemoryStream ms = new MemoryStream();
            for (int i = 0; i < documents.Count; i++)
            {
                Write(ms, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"Part-" + (i + 1) + "\"\r\nContent-ID: Document-" + (i + 1)
                    + "\r\nContent-Type: application/octet-stream\r\n\r\n");
                ms.Write(documents[i], 0, documents[i].Length);
                Write(ms, "\r\n");
            }
            Write(ms, "--" + boundary + "--\r\n");
            ex.ReplyBytes(ms.ToArray(), "multipart/form-data; boundary=" + boundary);
        }

        private static void Write(Stream s, string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        private static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
