/*
 * Runs a small HTTP/1.1 server on a TcpListener. Start launches a background thread that accepts
 * one connection at a time, reads the request into a large buffer, parses it into a WebRequest,
 * answers it and then closes the socket. Answers come from registered web handlers, from files
 * under the server root or a virtual directory, or from generated HTML error pages, and the
 * AuthPath segment is guarded by Basic authentication. The connection being served is held in a
 * field that the listen loop and every Send helper share, so the helpers only reach the client
 * while the loop is handling that request. Stop sets a flag and stops the listener, which makes
 * the blocked accept throw and the loop end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;

namespace ZallaNex
{
    public class HTTPServer
    {
        /// <summary>
        /// Source name passed to SysLog for every error this class logs.
        /// </summary>
        const string MODULE_NAME = "HTTP Deamon";
        /// <summary>
        /// Socket of the connection being served. Each accept overwrites it, and SendToClient and
        /// the helpers built on it always write here.
        /// </summary>
        Socket httpSocket;
        TcpListener tcpListener;
        Thread mainThread;
        /// <summary>
        /// Set by Stop and checked by the listen loop before each accept. It also suppresses
        /// logging of the exception that stopping the listener causes.
        /// </summary>
        bool stopThread;
        /// <summary>
        /// Set true on each pass of the listen loop and false once the loop exits.
        /// </summary>
        bool isRunning;
        HTTPServerConfig httpConfig;
        /// <summary>
        /// When false, only loopback clients are served and any other connection is closed without
        /// a response.
        /// </summary>
        bool httpEnabled = true;
        /// <summary>
        /// 10000-byte chunk buffer that SendStream reuses, so only one stream is sent at a time.
        /// </summary>
        byte[] send_buffer = new byte[10000];

        /// <summary>
        /// Only stores the configuration; nothing listens until Start is called.
        /// </summary>
        public HTTPServer(HTTPServerConfig webServerConf, bool http_enabled)
        {
            this.httpConfig = webServerConf;
            this.HTTPEnabled = http_enabled;
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        public bool HTTPEnabled
        {
            get { return httpEnabled; }
            set { httpEnabled = value; }
        }

        /// <summary>
        /// Keeps the configured user name and replaces only the password. AutheticatedRequest reads
        /// the configuration on each request, so the new password applies from the next request on.
        /// </summary>
        public void ChangeAuthPassword(string pwd)
        {
            httpConfig.LoginCredentials = new HTTPServerConfig.Credentials(httpConfig.LoginCredentials.UserName, pwd);
        }
        /// <summary>
        /// Binds and starts the listener on the calling thread before the worker thread exists, so
        /// a bind failure surfaces to the caller of Start.
        /// </summary>
        public void Start()
        {
            tcpListener = new TcpListener(httpConfig.IPAddress, httpConfig.Port);
            tcpListener.Start();
            mainThread = new Thread(new ThreadStart(HTTPListenTask));
            stopThread = false;
            mainThread.Start();
        }

        /// <summary>
        /// Does nothing if Start never created the thread. Stopping the listener unblocks
        /// AcceptSocket with an exception, and the loop then sees stopThread and exits; any error
        /// raised here is swallowed.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (mainThread != null)
                {
                    stopThread = true;
                    tcpListener.Stop();
                }
            }
            catch { }
        }

        private void HTTPListenTask()
        {
            // One 2,000,000-byte receive buffer is reused for every connection. A request that
            // fills it completely is rejected as too large.
            byte[] buffer = new byte[2000000];
            while (!stopThread)
            {
                isRunning = true;

                try
                {
                    httpSocket = tcpListener.AcceptSocket();
                    if ((httpSocket != null) && (httpSocket.Connected))
                    {
                        if (!httpEnabled && !IPAddress.IsLoopback(((IPEndPoint)httpSocket.RemoteEndPoint).Address))
                        {
                            httpSocket.Shutdown(SocketShutdown.Both);
                            httpSocket.Close();
                            continue;
                        }
                        // Receive gives up after 500 ms. The exception is caught below, which
                        // leaves len unchanged, so a silent client is treated as having finished
                        // sending.
                        httpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 500);
                        WebRequest httpRequest = null;
                        bool connectionClosed = false;
                        // held is the number of bytes already buffered from earlier passes, such
                        // as a header awaiting its body; new data is appended after them.
                        int len = 0, held = 0;
                        while (true)
                        {
                            try
                            {
                                // A graceful close makes Receive return 0, which also leaves len
                                // equal to held.
                                len = held + httpSocket.Receive(buffer, held, buffer.Length - held, SocketFlags.None);
                                // The short sleep lets further packets arrive, and the inner loop
                                // drains whatever is already available, so a request split across
                                // packets is usually collected in one pass.
                                Thread.Sleep(2);
                                while (httpSocket.Available > 0)
                                {
                                    len += httpSocket.Receive(buffer, len, buffer.Length - len, SocketFlags.None);
                                    Thread.Sleep(2);
                                }
                            }
                            catch { }
                            // No new bytes arrived on this pass, from timeout, error or close, so
                            // the connection is dropped without a response.
                            if (len == held)
                            {
                                httpSocket.Shutdown(SocketShutdown.Both);
                                httpSocket.Close();
                                connectionClosed = true;
                                break;
                            }

                            // Reaching the buffer end means the request may be truncated, so it is
                            // refused with a 400.
                            if (len == buffer.Length)
                            {
                                SendErrorPage(StatusCode.BadRequest, "Invalid Request.", "Request size is too large.");
                                httpSocket.Shutdown(SocketShutdown.Both);
                                httpSocket.Close();
                                connectionClosed = true;
                                break;
                            }

                            // Parse The Request
                            httpRequest = ParseRequest(ref buffer, len,
                                ((IPEndPoint)httpSocket.RemoteEndPoint).Address);
                            // ParseRequest sets ExpectContinue only when the header asks for it
                            // and no body bytes have come yet. The server replies 100 Continue,
                            // keeps the header, and reparses the whole buffer once the body is
                            // appended.
                            if (httpRequest.ExpectContinue)
                            {
                                held = len;     // the body follows the header already held
                                SendHeader(null, 0, StatusCode.Continue);
                            }
                            else if ((httpRequest.Body == null ? 0 : httpRequest.Body.Length) < httpRequest.ContentLength)
                            {
                                // Example: a 200-byte header declaring Content-Length 1000 and
                                // arriving with 600 bytes gives a 396-byte body. held becomes 600,
                                // the next receive appends at offset 600, and the full buffer is
                                // parsed again.
                                held = len;     // the rest of the body is still on its way
                            }
                            else
                            {
                                // The body is complete, or none was declared.
                                break;
                            }
                        }

                        if (connectionClosed)
                        {
                            continue;
                        }

                        if (httpRequest == null)
                        {
                            httpSocket.Shutdown(SocketShutdown.Both);
                            httpSocket.Close();
                            continue;
                        }

                        // Unknow Request?
                        if (httpRequest.Method == WebRequest.RequestMethod.Unknow)
                        {
                            // Unknow covers methods other than GET and POST, and also paths that
                            // ParseRequest marked for containing a parent segment.
                            SendErrorPage(StatusCode.BadRequest, "Request not supported.", "");
                        }
                        else if ((httpRequest.RelativePath == httpConfig.AuthPath) &&
                                 (!AutheticatedRequest(httpRequest)))
                        {
                            // Check For Authentication
                            SendAuthenticationRequest();
                        }
                        else
                        {
                            // The MIME type comes from the file-name extension and is used for
                            // handler output as well as files.
                            string fileExt = Path.GetExtension(httpRequest.FileName);
                            string mimeType = httpConfig.GetMimeType(fileExt);
                            HTTPServerConfig.WebHandler webHandler;
                            // Handlers are looked up by the rebuilt Uri, which no longer includes
                            // the query string.
                            if (httpConfig.WebHandlerDefined(httpRequest.Uri, out webHandler))
                            {
                                if (webHandler.IsAsync)
                                {
                                    // The async handler receives the live socket, and the continue
                                    // skips the shutdown below, so closing the connection is left
                                    // to the handler.
                                    webHandler.AsyncHandler(httpRequest, httpSocket);
                                    continue;
                                }
                                else
                                {
                                    // A synchronous handler fills a stream. It is rewound before
                                    // sending so that Content-Length (the stream length) matches
                                    // the bytes written.
                                    Stream dataStream;
                                    webHandler.Handler(httpRequest, out dataStream);
                                    dataStream.Position = 0;
                                    SendHeader(mimeType, dataStream.Length, StatusCode.OK);
                                    SendStream(dataStream);
                                    dataStream.Close();
                                }
                            }
                            else if (!Directory.Exists(httpRequest.Directory))
                            {
                                // Directory is the local filesystem path by now, produced by
                                // GetLocalDir in ParseRequest.
                                SendErrorPage(StatusCode.FileNotFound, "Directory not found.", httpRequest.Directory);
                            }
                            else if (Directory.Exists(httpRequest.Directory) && String.IsNullOrEmpty(httpRequest.FileName))
                            {
                                // A folder with no file name is refused instead of listed. A bare
                                // root request never reaches here because ParseRequest substitutes
                                // the default file name.
                                SendErrorPage(StatusCode.Forbiden, "Directory does not allow contents to be listed.", httpRequest.Directory);
                            }
                            else if (!File.Exists(httpRequest.FullFileName))
                            {
                                SendErrorPage(StatusCode.FileNotFound, "File not found.", httpRequest.FullFileName);
                            }
                            else
                            {
                                // FileShare.ReadWrite lets the file be served while another
                                // process has it open for writing.
                                FileStream fileStream = new FileStream(httpRequest.FullFileName, FileMode.Open,
                                    FileAccess.Read, FileShare.ReadWrite);
                                SendHeader(mimeType, fileStream.Length, StatusCode.OK);
                                SendStream(fileStream);
                                fileStream.Close();
                            }
                        }

                        // Now Shutdown This Connection
                        httpSocket.Shutdown(SocketShutdown.Both);
                        // Each connection serves exactly one request, matching the Connection:
                        // close header that SendHeader sends.
                        httpSocket.Close();
                    }
                }
                catch (SocketException err)
                {
                    // Socket errors with this code are not logged, and no socket error is logged
                    // while stopping.
                    if (err.ErrorCode != 10054)
                    {
                        if (!stopThread)
                        {
                            SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("HTTP Deamon exception. {0}\r\n{1}",
                                err.Message, err.StackTrace));
                        }
                    }
                    // The socket may already be closed or never accepted, so cleanup errors are
                    // ignored.
                    try
                    {
                        httpSocket.Shutdown(SocketShutdown.Both);
                        httpSocket.Close();
                    }
                    catch { }
                }
                catch (Exception err)
                {
                    // For any other failure, a 500 page with the message and stack trace is
                    // attempted before closing, and a failure while doing so is ignored.
                    try
                    {
                        SendErrorPage(StatusCode.InternalServerError, "Ooops ... Something went wrong !",
                                string.Format("{0}\r\n{1}", err.Message, err.StackTrace));
                        httpSocket.Shutdown(SocketShutdown.Both);
                        httpSocket.Close();
                    }
                    catch { }
                    if (!stopThread)
                    {
                        SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("HTTP Deamon exception. {0}\r\n{1}",
                            err.Message, err.StackTrace));
                    }
                }
            }

            isRunning = false;
        }
        #region Parse Http Request
        /// <summary>
        /// Returns the index of the first CR LF CR LF in the array, or 0 if there is none. It scans
        /// the whole array, not just the received bytes. Example: "GET / HTTP/1.1\r\n\r\n" returns
        /// 14, so the header is the first 14 bytes and the body starts at 18.
        /// </summary>
        private int GetHeaderLength(ref byte[] data)
        {
            int cr = -1;
            byte[] sep = new byte[4] { 0x0D, 0x0A, 0x0D, 0x0A };
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == sep[0])
                {
                    cr = i;
                    for (int j = 1; j < sep.Length; j++)
                    {
                        if (data[i + j] != sep[j])
                        {
                            cr = -1;
                            break;
                        }
                    }
                    if (cr >= 0)
                    {
                        return cr;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds a WebRequest from the first len bytes of the buffer. The header is decoded as
        /// ASCII and the bytes after the blank line are copied as the body, then the method,
        /// credentials, Content-Length, path and query values are extracted.
        /// </summary>
        private WebRequest ParseRequest(ref byte[] data, int len, IPAddress addr)
        {
            // Request
            string[] querys = null;
            string header = "";
            string body = "";
            WebRequest httpRequest = new WebRequest();
            httpRequest.Method = WebRequest.RequestMethod.Unknow;
            httpRequest.RemoteAddr = addr;
            // Get Request Header
            int headerLen = GetHeaderLength(ref data);
            header = Encoding.ASCII.GetString(data, 0, headerLen);
            // Skips the four-byte separator so headerLen becomes the offset where the body begins.
            headerLen += 4;
            if (len > headerLen)
            {
                httpRequest.SetBody(ref data, headerLen, len - headerLen);
                body = Encoding.ASCII.GetString(httpRequest.Body, 0, httpRequest.Body.Length);
            }

            // Returns early with only ExpectContinue set, so the caller can send 100 Continue and
            // wait for the body.
            if (header.Contains("Expect: 100-continue") && (body.Length == 0))
            {
                httpRequest.ExpectContinue = true;
                return httpRequest;
            }
            httpRequest.ExpectContinue = false;

            if (header.Length > 0)
            {
                // Request URI
                httpRequest.Uri = GetRequestedURI(header);
                // The method is chosen by whether the text appears anywhere in the header, with
                // GET tested before POST.
                if (header.Contains("GET"))
                {
                    httpRequest.Method = WebRequest.RequestMethod.Get;
                }
                else if (header.Contains("POST"))
                {
                    httpRequest.Method = WebRequest.RequestMethod.Post;
                }
                // Scan HTTP header
                string[] lines = Split(header, "\r\n");
                foreach (string line in lines)
                {
                    // User Agent
                    if (line.StartsWith("User-Agent: "))
                    {
                        // Drops the 12-character "User-Agent: " prefix.
                        httpRequest.UserAgent = line.Remove(0, 12);
                        continue;
                    }
                    // Username & Password
                    if (line.StartsWith("Authorization: Basic"))
                    {
                        // Drops "Authorization: Basic " (21 characters), decodes the Base64 value
                        // as UTF-8 and splits at the first colon. Example: "user:pa:ss" gives user
                        // "user" and password "pa:ss".
                        byte[] credentials = Convert.FromBase64String(line.Remove(0, 21));
                        string cred = Encoding.UTF8.GetString(credentials, 0, credentials.Length);
                        int pos = cred.IndexOf(':');
                        HTTPServerConfig.Credentials logCred;
                        logCred.UserName = cred.Substring(0, pos);
                        logCred.Password = cred.Substring(pos + 1);
                        httpRequest.LoginCredentials = logCred;
                        continue;
                    }
                    if (line.StartsWith("Content-Length: "))
                    {
                        // int.Parse throws on a malformed value, which ends in the 500 handler of
                        // the listen loop.
                        httpRequest.ContentLength = int.Parse(line.Remove(0, 16));
                        continue;
                    }
                    if (line.StartsWith("Client: "))
                    {
                        // A "Client: " header replaces the socket's remote address.
                        httpRequest.RemoteAddr = IPAddress.Parse(line.Remove(0, 8));
                    }
                }
            }
            // Exstract Query for GET and POST
            int lastSlashPos = httpRequest.Uri.LastIndexOf("/");
            // Splits the Uri at its last slash. Example: "/app/page.html?x=1" gives Directory
            // "/app" and FileName "page.html?x=1", and the GET branch then moves "x=1" into
            // QueryString.
            httpRequest.Directory = httpRequest.Uri.Substring(0, lastSlashPos);
            httpRequest.FileName = httpRequest.Uri.Substring(lastSlashPos + 1);
            if (httpRequest.Method == WebRequest.RequestMethod.Get)
            {
                // Only a '?' after at least one character is split off. For "/?a=1" the index is
                // 0, so FileName stays "?a=1".
                lastSlashPos = httpRequest.FileName.IndexOf('?');
                if (lastSlashPos > 0)
                {
                    httpRequest.QueryString = httpRequest.FileName.Substring(lastSlashPos + 1);
                    querys = httpRequest.QueryString.Split('&');
                    httpRequest.FileName = httpRequest.FileName.Substring(0, lastSlashPos);
                }
            }
            else if (httpRequest.Method == WebRequest.RequestMethod.Post)
            {
                //Content-Type: application/x-www-form-urlencoded
                httpRequest.QueryString = body;
                // A POST body is read as form-urlencoded name=value pairs.
                if (body.Length > 0)
                {
                    querys = body.Split('&');
                }
            }
            if (querys != null)
            {
                foreach (string query in querys)
                {
                    try
                    {
                        // Pairs without exactly one '=' are skipped, and decoding errors drop just
                        // that pair. Example: "a=1&b&c=x=y" adds only "a".
                        string[] items = query.Split('=');
                        if (items.Length == 2)
                        {
                            httpRequest.Query.Add(items[0], URLDecode(items[1]));
                        }
                    }
                    catch { }
                }
            }
            // Any parent-directory segment turns the request into Unknow, which the listen loop
            // answers with 400.
            if (HasParentSegment(httpRequest.Directory) || HasParentSegment(httpRequest.FileName))
            {
                httpRequest.Method = WebRequest.RequestMethod.Unknow;
            }
            // Finalize
            if (httpRequest.FileName != "")
            {
                // The Uri is rebuilt without the query string.
                httpRequest.Uri = httpRequest.Directory + "/" + httpRequest.FileName;
            }
            else
            {
                httpRequest.Uri = httpRequest.Directory;
            }
            // A root request gets the configured default file name for the root's local directory,
            // and its Uri becomes "/" plus that name.
            if (String.IsNullOrEmpty(httpRequest.FileName) && (httpRequest.Directory == ""))
            {
                httpRequest.FileName = httpConfig.GetDefaultFileName(GetLocalDir(httpRequest.Directory));
                httpRequest.Uri = "/" + httpRequest.FileName;
            }
            // From here Directory holds a local filesystem path while Uri stays virtual.
            httpRequest.Directory = GetLocalDir(httpRequest.Directory);

            return httpRequest;
        }
        #endregion
        /// <summary>
        /// A segment counts as a parent reference if it contains ".." and has nothing but dots and
        /// spaces. Example: "..", "..." and ".. " match, but "..a" does not.
        /// </summary>
        private static bool HasParentSegment(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return false;
            }
            foreach (string segment in path.Split('/'))
            {
                if (segment.IndexOf("..") >= 0 && segment.TrimEnd(' ', '.').Length == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Compares user name and password exactly and case-sensitively. A request without an
        /// Authorization header carries the empty credentials set in the WebRequest constructor.
        /// </summary>
        private bool AutheticatedRequest(WebRequest request)
        {
            if ((request.LoginCredentials.UserName == this.httpConfig.LoginCredentials.UserName) &&
               (request.LoginCredentials.Password == this.httpConfig.LoginCredentials.Password))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sends 401 with a Basic challenge whose realm is AuthPath inserted as is, and with an
        /// empty body.
        /// </summary>
        private void SendAuthenticationRequest()
        {
            StringBuilder response = new StringBuilder();
            response.Append(String.Format("HTTP/1.1 {0}\r\n", GetStatusCode(StatusCode.AccessDenied)));
            response.Append(String.Format("WWW-Authenticate: Basic realm={0}\r\n", httpConfig.AuthPath));
            response.Append(String.Format("Content-Length: {0}\r\n", 0));
            response.Append("\r\n");
            SendToClient(response.ToString());
        }
        /// <summary>
        /// Builds the status line and headers. A null or empty MIME type becomes text/html, and the
        /// connection is always announced as closing.
        /// </summary>
        private void SendHeader(string mimeType, long totalBytes, StatusCode statusCode)
        {
            if (String.IsNullOrEmpty(mimeType))
            {
                mimeType = "text/html";
            }
            StringBuilder header = new StringBuilder();
            header.Append(String.Format("HTTP/1.1 {0}\r\n", GetStatusCode(statusCode)));
            header.Append(String.Format("Content-Type: {0}\r\n", mimeType));
            header.Append(String.Format("Accept-Ranges: bytes\r\n"));
            header.Append(String.Format("Server: {0}\r\n", httpConfig.ServerName));
            header.Append(String.Format("Connection: close\r\n"));
            header.Append(String.Format("Content-Length: {0}\r\n", totalBytes));
            header.Append("\r\n");
            SendToClient(header.ToString());
        }

        /// <summary>
        /// The string length serves as Content-Length because SendToClient encodes it as ASCII, one
        /// byte per character.
        /// </summary>
        private void SendErrorPage(StatusCode statusCode, string message, string details)
        {
            string htmlPage = BuildErrorPage(statusCode, message, details);
            SendHeader(null, htmlPage.Length, statusCode);
            SendToClient(htmlPage);
        }

        /// <summary>
        /// Sends from the stream's current position in send_buffer-sized chunks until Read returns
        /// 0.
        /// </summary>
        private void SendStream(Stream stream)
        {
            while (true)
            {
                int bytesRead = stream.Read(send_buffer, 0, send_buffer.Length);
                if (bytesRead <= 0)
                {
                    break;
                }
                SendToClient(send_buffer, bytesRead);
            }
        }

        private int SendToClient(string data)
        {
            byte[] d = Encoding.ASCII.GetBytes(data);
            return SendToClient(d, d.Length);
        }

        /// <summary>
        /// Returns the count Socket.Send reports, or 0 without sending if the socket is no longer
        /// connected.
        /// </summary>
        private int SendToClient(byte[] data, int len)
        {
            if (httpSocket.Connected)
            {
                return httpSocket.Send(data, 0, len, SocketFlags.None);
            }
            return 0;
        }

        /// <summary>
        /// Takes the text before the first "HTTP" found from index 1 and starts it at the first
        /// slash. Example: "GET /a/b.html HTTP/1.1" gives "GET /a/b.html", then "/a/b.html".
        /// Backslashes become slashes first.
        /// </summary>
        private string GetRequestedURI(string request)
        {
            if (request == "")
                return "";
            int n = request.IndexOf("HTTP", 1);
            request = (n > 0) ? request.Substring(0, n - 1) : request.Substring(0);
            request = request.Replace("\\", "/");
            // With no dot and no slash, "/ " is appended so the substring below finds a slash, and
            // trimming leaves "/".
            if (request.IndexOf(".") < 0 && !request.EndsWith("/") && request.IndexOf("/") < 0)
            {
                request += "/ ";
            }
            string page = request.Substring(request.IndexOf("/")).Trim();
            return page;
        }

        /// <summary>
        /// Treats an optional leading slash plus the first segment as a virtual directory. Example:
        /// "/docs/img" gives "/docs" and "/img". If the configuration maps "/docs", the result is
        /// that path plus the rest; otherwise it is ServerRoot plus both parts, with slashes turned
        /// into the platform separator.
        /// </summary>
        private string GetLocalDir(string path)
        {
            path = path.Trim();

            Match match = Regex.Match(path, "^/?([^/]*)");
            string virtualDir = match.ToString();
            path = path.Substring(match.Length);

            string uriPath = this.httpConfig.GetVirtualDirectory(virtualDir);
            path = path.Replace('/', Path.DirectorySeparatorChar);
            virtualDir = virtualDir.Replace('/', Path.DirectorySeparatorChar);
            string localPath = string.IsNullOrEmpty(uriPath) ?
                     httpConfig.ServerRoot + virtualDir + path : uriPath + path;
            return localPath;
        }

        /// <summary>
        /// Builds a minimal HTML page with the status as title and heading. message is inserted as
        /// given while details are HTML-encoded, and the footer shows the server name and listener
        /// endpoint.
        /// </summary>
        private string BuildErrorPage(StatusCode statusCode, string message, string details)
        {
            string statusStr = GetStatusCode(statusCode);

            StringBuilder result = new StringBuilder();
            result.Append("<html>\n");
            result.Append("<head>\n");
            result.Append(String.Format("<title>{0}</title>\n", statusStr));
            result.Append("</head>\n");
            result.Append("<body>\n");
            result.Append(String.Format("<h1>{0}</h1>\n", statusStr));
            if (message != "")
            {
                result.Append(String.Format("<p>{0}</p>\n", message));
            }
            if (details != "")
            {
                result.Append(String.Format("<p>{0}</p>\n", WebServer.HtmlEncode(details)));
            }
            result.Append("<hr>\n");
            result.Append(String.Format("<address>{0}  -  [{1}]</address>\n", httpConfig.ServerName, tcpListener.LocalEndpoint));
            result.Append("</body>\n");
            result.Append("</html>\n");

            return result.ToString();
        }

        /// <summary>
        /// Any status without a case here is reported as 202 Accepted.
        /// </summary>
        private string GetStatusCode(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Continue:
                    return "100 Continue";
                case StatusCode.OK:
                    return "200 OK";
                case StatusCode.BadRequest:
                    return "400 Bad Request";
                case StatusCode.AccessDenied:
                    return "401 Access Denied";
                case StatusCode.Forbiden:
                    return "403 Forbidden";
                case StatusCode.FileNotFound:
                    return "404 Not Found";
                case StatusCode.InternalServerError:
                    return "500 Internal Server Error";
                default:
                    return "202 Accepted";
            }
        }

        #region URI and HTML Decoding
        /// <summary>
        /// Turns '+' into a space and each %XX into the character with that hex code. Example:
        /// "a%20b+c" gives "a b c". Each escape yields one character, so multi-byte UTF-8 sequences
        /// become separate characters, and a '%' too close to the end throws.
        /// </summary>
        public string URLDecode(string encodedString)
        {
            string returnString = string.Empty;
            for (int i = 0; i < encodedString.Length; i++)
            {
                switch (encodedString[i])
                {
                    case '+':
                        returnString += " ";
                        break;
                    case '%':
                        string numVal = encodedString.Substring(i + 1, 2);
                        returnString += Convert.ToChar(int.Parse(numVal, System.Globalization.NumberStyles.AllowHexSpecifier));
                        i += 2;
                        break;
                    default:
                        returnString += encodedString[i];
                        break;
                }
            }
            return returnString;
        }
        #endregion

        /// <summary>
        /// Splits on a separator of any length and drops empty pieces. Example: "a\r\n\r\nb" split
        /// on "\r\n" gives "a" and "b". An empty separator returns the whole string as one element.
        /// </summary>
        public string[] Split(string str, string sep)
        {
            ArrayList lst = new ArrayList();
            string[] ret;
            int s = 0;
            string tmp = "";
            if (sep.Length == 0) { ret = new string[1]; ret[0] = str; return ret; }
            while (s < str.Length)
            {
                bool fnd = true;
                for (int t = 0; t < sep.Length; t++)
                {
                    if (((s + t) > (str.Length - 1)) || (sep[t] != str[s + t]))
                    {
                        fnd = false;
                        break;
                    }
                }
                if (!fnd)
                {
                    tmp = tmp + str[s];
                    s++;
                    continue;
                }
                if (tmp != "")
                {
                    lst.Add(tmp);
                }
                tmp = "";
                s += sep.Length;
            }
            if (tmp != "") { lst.Add(tmp); }
            ret = new string[lst.Count];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = (string)lst[i];
            }
            return (ret);
        }
    }
}
