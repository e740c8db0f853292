// Stand-in for a TBS device, a networked reader or turnstile that the firmware's TBS driver
// (001_ZallaNex/src/TBSDriver.cs) serves; this machine has none. Written from the driver's code:
// - It listens with HTTPS on port 8200 of its own address, the <Client Addr=".."> of the firmware's
//   config\tbs_driver.xml. The driver posts JSON-RPC 2.0 to it with basic authentication (the
//   client's <Username> and <Password>): /TBS.DeviceControl.RemoteStatus with
//   {"jsonrpc":"2.0","id":0,"method":"GetRuntimeStatus","params":{}}, then
//   /TBS.DeviceControl.RemoteBlocking with the method "Block" or "Unblock". The driver takes any
//   answer as success; it fails on no answer or an error status. The device answers each with a
//   JSON-RPC result, its state {"blocked":true|false}; a wrong user or password gets 401, an unknown
//   method a JSON-RPC error.
// - It sends its access requests to the firmware's web server from its own address:
//   POST /tbs with the body xml=<?xml version="1.0"?><Root><Message Type="AccessRightsRequest"
//   MsgID="n"><FlexID>id</FlexID><Context1>context</Context1></Message></Root>. The firmware answers
//   later on the same connection with HTTP 200 and xml=<TBSMessageResponse ..><Message MsgID="n"
//   Type="AccessRightsResponse"><AccessResult>GRANTED|DENIED</AccessResult><AccessCode>0</AccessCode>
//   <InfoText>text</InfoText>.., or closes it without an answer (unknown device or context).
// - Its certificate is made at its start with openssl (subject and alternative name: its address)
//   and added with cert-sync --user to Mono's user certificate store (under $XDG_CONFIG_HOME, else
//   ~/.config), where the firmware's requests find it trusted.
// Standard input, one access request a line: the FlexID, then the context, e.g. "1001 coming" or
// "1001 leaving custom 12". Each answer is printed: "GRANTED <info>", "DENIED <info>" or "NO ANSWER";
// each call of the driver as its method, e.g. "GetRuntimeStatus", or "<method> refused" when the
// authentication is wrong.
// Options: --addr (its address, 127.0.0.5), --firmware (the web server, 127.0.0.1:80), --user and
// --password (tbs, tbs), --dir (the folder of its certificate files, the current one).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

static class TbsDevice
{
    const int PORT = 8200;
    static IPAddress addr = IPAddress.Parse("127.0.0.5");
    static IPEndPoint firmware = new IPEndPoint(IPAddress.Loopback, 80);
    static string user = "tbs", password = "tbs", dir = ".";
    static X509Certificate2 cert;
    static volatile bool blocked;
    static int msgId;

    static int Main(string[] args)
    {
        try
        {
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--addr": addr = IPAddress.Parse(value); break;
                    case "--firmware": firmware = new IPEndPoint(IPAddress.Parse(value.Split(':')[0]), int.Parse(value.Split(':')[1])); break;
                    case "--user": user = value; break;
                    case "--password": password = value; break;
                    case "--dir": dir = value; break;
                    default: throw new ArgumentException(args[i]);
                }
            }
        }
        catch (Exception)
        {
            Console.Error.WriteLine("usage: TbsDevice.exe [--addr 127.0.0.5] [--firmware 127.0.0.1:80] [--user tbs] [--password tbs] [--dir .]");
            return 2;
        }

        Directory.CreateDirectory(dir);
        string pem = Path.Combine(dir, "tbs.pem"), key = Path.Combine(dir, "tbs.key"), pfx = Path.Combine(dir, "tbs.pfx");
        Tool("openssl", string.Format("req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN={0} -addext subjectAltName=IP:{0} -keyout \"{1}\" -out \"{2}\"", addr, key, pem));
        Tool("openssl", string.Format("pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -passout pass: -in \"{0}\" -inkey \"{1}\" -out \"{2}\"", pem, key, pfx));
        Tool("cert-sync", "--quiet --user \"" + pem + "\"");
        cert = new X509Certificate2(pfx, "");

        TcpListener listener = new TcpListener(addr, PORT);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient c = listener.AcceptTcpClient();
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        Console.WriteLine("TBS device on https://{0}:{1}, requests to http://{2}/tbs", addr, PORT, firmware);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            if (parts[0].Length > 0)
                Console.WriteLine(Request(parts[0], parts.Length > 1 ? parts[1] : "unknown"));
        }
        // The device keeps serving the driver when its input ends.
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    static void Tool(string name, string args)
    {
        ProcessStartInfo psi = new ProcessStartInfo(name, args) { UseShellExecute = false, RedirectStandardError = true };
        using (Process p = Process.Start(psi))
        {
            string err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0)
                throw new Exception(name + " failed: " + err);
        }
    }

    /// <summary>One call of the driver: a JSON-RPC request over HTTPS, answered and closed.</summary>
    static void Serve(TcpClient c)
    {
        try
        {
            using (c)
            using (SslStream ssl = new SslStream(c.GetStream()))
            {
                ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12, false);
                string header = ReadHeader(ssl);
                Match len = Regex.Match(header, @"Content-Length: *(\d+)", RegexOptions.IgnoreCase);
                if (header.IndexOf("Expect: 100-continue", StringComparison.OrdinalIgnoreCase) >= 0)
                    Write(ssl, "HTTP/1.1 100 Continue\r\n\r\n");
                byte[] body = new byte[len.Success ? int.Parse(len.Groups[1].Value) : 0];
                for (int at = 0, n; at < body.Length; at += n)
                    if ((n = ssl.Read(body, at, body.Length - at)) <= 0)
                        return;
                string json = Encoding.UTF8.GetString(body);
                string method = Regex.Match(json, "\"method\" *: *\"([^\"]*)\"").Groups[1].Value;
                string id = Regex.Match(json, "\"id\" *: *([^,}]*)").Groups[1].Value;
                string path = header.Split(' ')[1];
                Match auth = Regex.Match(header, @"Authorization: *Basic +(\S+)", RegexOptions.IgnoreCase);
                string credentials = auth.Success ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Groups[1].Value)) : "";
                if (credentials != user + ":" + password)
                {
                    Console.WriteLine(method + " refused");
                    Write(ssl, "HTTP/1.1 401 Unauthorized\r\nWWW-Authenticate: Basic realm=\"TBS\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    return;
                }
                bool known = (path == "/TBS.DeviceControl.RemoteStatus" && method == "GetRuntimeStatus") ||
                    (path == "/TBS.DeviceControl.RemoteBlocking" && (method == "Block" || method == "Unblock"));
                if (known && method != "GetRuntimeStatus")
                    blocked = method == "Block";
                Console.WriteLine(known ? method : "unknown call " + path + " " + method);
                string result = known ? "\"result\":{\"blocked\":" + (blocked ? "true" : "false") + "}"
                    : "\"error\":{\"code\":-32601,\"message\":\"Method not found\"}";
                string reply = "{\"jsonrpc\":\"2.0\",\"id\":" + (id.Length > 0 ? id : "null") + "," + result + "}";
                Write(ssl, string.Format("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {0}\r\nConnection: close\r\n\r\n{1}",
                    Encoding.UTF8.GetByteCount(reply), reply));
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("call failed: " + e.Message);
        }
    }

    static string ReadHeader(Stream s)
    {
        StringBuilder h = new StringBuilder();
        int b;
        while (!h.ToString().EndsWith("\r\n\r\n") && (b = s.ReadByte()) >= 0)
            h.Append((char)b);
        return h.ToString();
    }

    static void Write(Stream s, string text)
    {
        byte[] b = Encoding.UTF8.GetBytes(text);
        s.Write(b, 0, b.Length);
        s.Flush();
    }

    /// <summary>An access request to the firmware from the device's address; the answer it gets.</summary>
    static string Request(string flexId, string context)
    {
        string xml = string.Format("xml=<?xml version=\"1.0\" encoding=\"utf-8\"?><Root><Message Type=\"AccessRightsRequest\" MsgID=\"{0}\">" +
            "<FlexID>{1}</FlexID><Context1>{2}</Context1></Message></Root>", ++msgId, SecurityElement.Escape(flexId), SecurityElement.Escape(context));
        try
        {
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                s.Bind(new IPEndPoint(addr, 0));
                s.Connect(firmware);
                s.ReceiveTimeout = 10000;
                // Header and body in one write: the firmware reads what has arrived at once.
                s.Send(Encoding.UTF8.GetBytes(string.Format("POST /tbs HTTP/1.1\r\nHost: {0}\r\nContent-Type: application/x-www-form-urlencoded\r\n" +
                    "Content-Length: {1}\r\n\r\n{2}", firmware, Encoding.UTF8.GetByteCount(xml), xml)));
                MemoryStream answer = new MemoryStream();
                byte[] buf = new byte[4096];
                for (int n; (n = s.Receive(buf)) > 0; )
                    answer.Write(buf, 0, n);
                string text = Encoding.UTF8.GetString(answer.ToArray());
                Match m = Regex.Match(text, "<AccessResult>(.*?)</AccessResult>.*<InfoText>(.*?)</InfoText>", RegexOptions.Singleline);
                return m.Success ? m.Groups[1].Value + " " + WebUtility.HtmlDecode(m.Groups[2].Value) : "NO ANSWER";
            }
        }
        catch (SocketException e)
        {
            return e.SocketErrorCode == SocketError.ConnectionRefused ? "request failed: " + e.Message : "NO ANSWER";
        }
    }
}
