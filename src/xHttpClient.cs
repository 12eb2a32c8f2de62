/*
 * Sends HTTP/1.1 requests over a plain TCP connection and hands back the response body. URLDivide
 * splits an address into host, port and path, and MakeSendMessage builds the request text with
 * form-encoded parameters. The static Request sends it, reads until the server closes, records
 * timing into the shared RequestSpeed and strips the headers, decoding a chunked body when one is
 * announced. The instance path, RequestAsync, writes the request and starts an asynchronous read.
 * Its OnRecv callback stores the split response in RecvData and passes the body to the registered
 * callback, while RequestUnity3D polls RecvData as a coroutine until it is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace AlsaVik
{
    public class xHttpClient : xEntity
    {
        /// <summary>
        /// Sizes only the first asynchronous read in RequestAsync; OnRecv reads everything after it
        /// with CopyTo.
        /// </summary>
        public const int MAX_PACKET_SIZE = 8196;
        public const int RECV_TIMEOUT = 60000;

        private byte[] RecvBuffer = new byte[MAX_PACKET_SIZE];
        private TcpClient TcpClient;
        private event xHttpRecv EventRecv;
        string[] RecvData;

        /// <summary>
        /// The blank line between headers and body; splitting with a count of 2 keeps any later
        /// blank lines inside the body.
        /// </summary>
        static string[] HeaderSplitor = new string[] { "\r\n\r\n" };
        static string[] ChunkSplitor = new string[] { "\r\n" };

        private static void Error(params string[] Message)
        {
            UnityEngine.Debug.LogError(string.Format("{0}|{1} > {2}", xTime.GmtNow_ToString(), xDebug.CallFunctionPos(2, false), xObject.ValueToString(Message)));
        }

        public static bool URLDivide(string Address, out string Host, out ushort Port, out string Uri)
        {
            Host = "";
            Port = 0;
            Uri = "";
            string[] split;
            int pos = 2;

            // Rejects an address with no slash or one that starts with a slash; fewer than three
            // segments are rejected next.
            if (Address.IndexOf('/') <= 0)
                return false;

            split = Address.Split('/');
            if (split.Length <= pos)
                return false;

            if (split[pos].IndexOf(':') > 0)
            {
                string[] temp = split[pos].Split(':');
                Host = temp[0];
                Port = ushort.Parse(temp[1]);
            }
            else
            {
                Host = split[pos];
                Port = 80;
            }

            StringBuilder sb = new StringBuilder();
            ++pos;
            for (; pos < split.Length; ++pos)
            {
                sb.Append('/');
                sb.Append(split[pos]);
            }
            Uri = sb.ToString();
            return true;
        }

        public static string MakeSendMessage(string Host, ushort Port, string Method, string Uri, NameValueCollection Params)
        {
            int cnt = 0;
            StringBuilder sb = new StringBuilder();
            // Each key and value is escaped with EscapeDataString, with %20 turned into '+', and
            // the pairs are joined by '&'; for example a key "a b" with value "c" becomes "a+b=c".
            foreach (string key in Params)
            {
                if (cnt > 0)
                    sb.Append('&');

                sb.Append(System.Uri.EscapeDataString(key).Replace("%20", "+"));
                sb.Append('=');
                sb.Append(System.Uri.EscapeDataString(Params[key]).Replace("%20", "+"));
                ++cnt;
            }

            return MakeSendMessage(Host, Port, Method, Uri, sb.ToString());
        }

        public static string MakeSendMessage(string Host, ushort Port, string Method, string Uri, string Params)
        {
            StringBuilder sb = new StringBuilder();
            
            // The method name is compared case-sensitively; any method other than "POST" or "GET"
            // gets null.
            if (Method == "POST")
            {
                sb.Append(Method);
                sb.Append(' ');
                sb.Append(Uri);
                sb.Append(" HTTP/1.1\r\nHost: ");
                sb.Append(Host);
                // The Host header carries the port only when it is not 80.
                if (Port != 80)
                {
                    sb.Append(':');
                    sb.Append(Port);
                }
                sb.Append("\r\nAccept: */*\r\nContent-type: application/x-www-form-urlencoded\r\nContent-Length: ");
                // Params.Length counts characters, which matches the byte count for the ASCII text
                // the form-encoding overload produces.
                sb.Append(Params.Length);
                // Connection: close makes the server end the stream after the response, which is
                // what lets Request and OnRecv read to the end.
                sb.Append("\r\nConnection: close\r\n\r\n");
                sb.Append(Params);
            }
            else if (Method == "GET")
            {
                sb.Append(Method);
                sb.Append(' ');
                sb.Append(Uri);
                // For GET the parameters go into the query string, and the '?' is written even
                // when they are empty.
                sb.Append('?');
                sb.Append(Params);
                sb.Append(" HTTP/1.1\r\nHost: ");
                sb.Append(Host);
                if (Port != 80)
                {
                    sb.Append(':');
                    sb.Append(Port);
                }
                sb.Append("\r\nAccept: */*\r\nConnection: close\r\n\r\n");
            }
            else
            {
                return null;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Running statistics over every static Request call; Min starts at double.MaxValue so that
        /// the first sample replaces it.
        /// </summary>
        public class xRequestSpeed
        {
            public int Count;
            public double Peak;
            public double Last;
            public double Avg;
            public double Min = double.MaxValue;
        }

        public static xRequestSpeed RequestSpeed = new xRequestSpeed();

        /// <summary>
        /// Returns null when the address does not divide, and also on any exception, which is
        /// logged first.
        /// </summary>
        public static string Request(string Address, string Method, NameValueCollection Params)
        {
            try
            {
                string host;
                ushort port;
                string uri;
                if (!URLDivide(Address, out host, out port, out uri))
                    return null;

                return Request(host, port, Method, uri, Params);
            }
            catch (Exception ex)
            {
                Error(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Exceptions from connecting or reading are not caught here and reach the caller.
        /// </summary>
        public static string Request(string Host, ushort Port, string Method, string Uri, NameValueCollection Params)
        {
            string sendMessage = MakeSendMessage(Host, Port, Method, Uri, Params);
            string recvData = "";
            int readBytes = 0;

            xStopWatch stopWatch = new xStopWatch(0d);
            stopWatch.Start(xTime.Now());

            using (TcpClient client = new TcpClient())
            {
                client.Connect(Host, Port);
                var stream = client.GetStream();
                StreamWriter sw = new StreamWriter(stream);
                sw.Write(sendMessage);
                sw.Flush();

                stream.ReadTimeout = RECV_TIMEOUT;
                MemoryStream recvStream = new MemoryStream();
                // Reads until the server closes the connection or a read waits longer than
                // RECV_TIMEOUT milliseconds.
                stream.CopyTo(recvStream);
                Byte[] recvByte = recvStream.ToArray();
                readBytes = recvByte.Length;
                stream.Close();
                client.Close();

                stopWatch.End(xTime.Now());
                lock (RequestSpeed)
                {
                    RequestSpeed.Count++;
                    RequestSpeed.Last = stopWatch.Last;
                    RequestSpeed.Peak = Math.Max(RequestSpeed.Peak, stopWatch.Peak);
                    RequestSpeed.Min = Math.Min(RequestSpeed.Min, stopWatch.Min);
                    // Incremental mean: with a previous average of 100 over one call and a new
                    // sample of 200, Count becomes 2 and Avg becomes (100*1+200)/2 = 150.
                    RequestSpeed.Avg = (RequestSpeed.Avg * (RequestSpeed.Count - 1) + stopWatch.Avg) / RequestSpeed.Count;
                }

                if (readBytes > 0)
                {
                    string recvString = Encoding.UTF8.GetString(recvByte, 0, readBytes);
                    string[] header = recvString.Split(HeaderSplitor, 2, StringSplitOptions.None);

                    if (header[0].Contains("Transfer-Encoding: chunked"))
                    {
                        // 덩어리마다 길이 (16진수) 줄, 그 길이의 바이트, 줄바꿈. 길이 0 이면 끝
                        MemoryStream body = new MemoryStream();
                        // Chunk sizes are byte counts, so the body is decoded from the raw bytes.
                        // Its offset is the UTF-8 byte length of the headers plus the 4 bytes of
                        // the separator.
                        int pos = Encoding.UTF8.GetByteCount(header[0]) + HeaderSplitor[0].Length;
                        while (true)
                        {
                            int eol = Array.IndexOf(recvByte, (byte)'\r', pos);
                            // The size line up to '\r' is read as hex, so "1a" means 26 bytes of
                            // data.
                            int size = Convert.ToInt32(Encoding.ASCII.GetString(recvByte, pos, eol - pos), 16);
                            if (size == 0)
                                break;
                            body.Write(recvByte, eol + ChunkSplitor[0].Length, size);
                            // Skips the CRLF after the size line, the data, and the CRLF that ends
                            // the chunk: eol + 2 + size + 2.
                            pos = eol + ChunkSplitor[0].Length + size + ChunkSplitor[0].Length;
                        }
                        recvData = Encoding.UTF8.GetString(body.ToArray());
                    }
                    else
                        recvData = header[1];
                }
            }

            return recvData;
        }

        /// <summary>
        /// Clears RecvData, then starts an asynchronous request with no callback, using the string
        /// overload of MakeSendMessage, so Params must already be encoded. If setup fails, the
        /// coroutine ends at once without waiting.
        /// </summary>
        public System.Collections.IEnumerator RequestUnity3D(string Address, string Method, string Params)
        {
            try
            {
                RecvData = null;

                string host;
                ushort port;
                string uri;
                if (!URLDivide(Address, out host, out port, out uri))
                    yield break;

                if (!RequestAsync(host, port, MakeSendMessage(host, port, Method, uri, Params), null))
                    yield break;
            }
            catch
            {
                yield break;
            }
            // Yields once per step until OnRecv sets RecvData, which it does on failure too, with
            // an empty array.
            while (RecvData == null)
                yield return 0;
        }

        public bool RequestAsync(string Address, string Method, NameValueCollection Params, xHttpRecv EventRecv)
        {
            try
            {
                string host;
                ushort port;
                string uri;
                if (!URLDivide(Address, out host, out port, out uri))
                    return false;

                return RequestAsync(host, port, MakeSendMessage(host, port, Method, uri, Params), EventRecv);
            }
            catch { }
            return false;
        }

        public bool RequestAsync(string Host, ushort Port, string Method, string Uri, NameValueCollection Params, xHttpRecv EventRecv)
        {
            string sendMessage = MakeSendMessage(Host, Port, Method, Uri, Params);
            return RequestAsync(Host, Port, sendMessage, EventRecv);
        }

        /// <summary>
        /// Here Params is the full request text. The callback and connection are kept in instance
        /// fields that OnRecv reads, so each call replaces those of the previous one.
        /// </summary>
        public bool RequestAsync(string Host, ushort Port, string Params, xHttpRecv EventRecv)
        {
            try
            {
                this.EventRecv = EventRecv;
                TcpClient = new TcpClient();
                TcpClient.Connect(Host, Port);
                var stream = TcpClient.GetStream();
                StreamWriter sw = new StreamWriter(stream);
                sw.Write(Params);
                sw.Flush();
                stream.BeginRead(RecvBuffer, 0, MAX_PACKET_SIZE, OnRecv, null);

                return true;
            }
            catch(Exception ex)
            {
                if (TcpClient != null)
                    TcpClient.Close();
                Error(ex.ToString());
            }
            return false;
        }
        
        /// <summary>
        /// Completes the first read, then copies the rest synchronously and closes the connection.
        /// An exception, a zero-length first read, or a reply without a blank line all fall through
        /// to the empty result, which sets RecvData to an empty array and raises EventRecv with "".
        /// </summary>
        protected virtual void OnRecv(IAsyncResult result)
        {
            try
            {
                if (TcpClient != null && TcpClient.Client != null && TcpClient.Client.Connected)
                {
                    var networkStream = TcpClient.GetStream();
                    ushort readLength = (ushort)networkStream.EndRead(result);
                    MemoryStream recvStream = new MemoryStream();
                    recvStream.Write(RecvBuffer, 0, readLength);
                    networkStream.ReadTimeout = RECV_TIMEOUT;
                    networkStream.CopyTo(recvStream);
                    networkStream.Close();
                    TcpClient.Close();

                    if (readLength > 0)
                    {
                        string recvString = Encoding.UTF8.GetString(recvStream.ToArray());
                        // Unlike Request, this path does not decode a chunked body.
                        RecvData = recvString.Split(HeaderSplitor, 2, StringSplitOptions.None);
                        if (RecvData.Length == 2)
                        {
                            if (EventRecv != null)
                                EventRecv(RecvData[1]);
                            return;
                        }
                    }
                }
            }
            catch { }
            
            if (TcpClient != null)
                TcpClient.Close();
            RecvData = new string[0];
            if (EventRecv != null)
                EventRecv("");
        }

        /// <summary>
        /// Drops every character from '&lt;' through the next '&gt;', so "&lt;b&gt;hi&lt;/b&gt; x"
        /// becomes "hi x". The output is never longer than the input, so the buffer is large
        /// enough.
        /// </summary>
        public static string HtmlToText(string HTMLDoc)
        {
            char[] c = new char[HTMLDoc.Length];
            int j = 0;
            bool cutText = false;
            for (int i = 0; i < HTMLDoc.Length; i++)
            {
                char letter = HTMLDoc[i];
                if (letter == '<')
                {
                    cutText = true;
                }
                else
                {
                    if (letter == '>')
                    {
                        cutText = false;
                    }
                    else
                    {
                        if (cutText == false)
                        {
                            c[j] = letter;
                            j++;
                        }
                    }
                }
            }

            return new string(c, 0, j);
        }
    }
}
