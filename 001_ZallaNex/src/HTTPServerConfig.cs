/*
 * Holds the settings for a small HTTP server: listening port, bind address, file root, server
 * name, login credentials and an authentication path, plus lookup tables for MIME types, virtual
 * directories, default file names and URI handlers. The Add methods ignore a key that is already
 * present, so the first registration wins. Lookups return null, an empty string or false when
 * nothing matches. Each handler is wrapped in a WebHandler that records whether its delegate
 * produces an output stream or takes the socket directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ZallaNex
{
    public class HTTPServerConfig
    {
        /// <summary>
        /// The handler must assign outputStream before it returns, as any out parameter requires.
        /// </summary>
        public delegate void WebHandlerFunction(WebRequest webRequest, out Stream outputStream);
        /// <summary>
        /// Gets the connected Socket itself instead of handing back a stream.
        /// </summary>
        public delegate void WebAsyncHandlerFunction(WebRequest webRequest, Socket httpSocket);

        private Credentials loginCredentials;
        private int serverPort = 80;
        private string serverRoot = String.Empty;
        private string serverName = "Compact HTTP Server";
        /// <summary>
        /// Each constructor overwrites this: the parameterless one with IPAddress.Any, the other
        /// with the address it is given.
        /// </summary>
        private IPAddress ipAddress = IPAddress.Parse("127.0.0.1");
        /// <summary>
        /// Keys are stored lower-cased by AddMimeType, so extension lookups ignore case.
        /// </summary>
        private Dictionary<string, string> mimeTypes = new Dictionary<string, string>();
        private Dictionary<string, string> virtualDirectories = new Dictionary<string, string>();
        /// <summary>
        /// Order matters: GetDefaultFileName returns the first entry, in insertion order, that
        /// exists on disk.
        /// </summary>
        private List<string> defaultFiles = new List<string>();
        /// <summary>
        /// Searched linearly, matching the URI by exact, case-sensitive string equality.
        /// </summary>
        private List<WebHandler> webHandlers = new List<WebHandler>();
        private string authPath = ""; //resources that need authentication before accessing, space for none

        /// <summary>
        /// Listens on every interface on port 80, serves from \FlashDisk\ and takes the user name
        /// and password from SysConfig.
        /// </summary>
        public HTTPServerConfig()
        {
            serverPort = 80;
            ipAddress = IPAddress.Any;
            serverRoot = "\\FlashDisk\\";
            loginCredentials.UserName = SysConfig.HttpAdminUser;
            loginCredentials.Password = SysConfig.HttpAdminPassword;
        }

        /// <summary>
        /// Stores the arguments as given without checks; serverName and authPath keep their field
        /// defaults.
        /// </summary>
        public HTTPServerConfig(int port, IPAddress address, String root, Credentials credentials)
        {
            this.serverPort = port;
            this.ipAddress = address;
            this.serverRoot = root;
            this.loginCredentials = credentials;
        }

        public int Port
        {
            get { return this.serverPort; }
            set { this.serverPort = value; }
        }

        public IPAddress IPAddress
        {
            get { return this.ipAddress; }
            set { this.ipAddress = value; }
        }

        public String ServerRoot
        {
            get { return this.serverRoot; }
            set { this.serverRoot = value; }
        }

        public String ServerName
        {
            get { return this.serverName; }
            set { this.serverName = value; }
        }
        public string AuthPath
        {
            get { return this.authPath; }
            set { this.authPath = value; }
        }

        public Credentials LoginCredentials
        {
            get { return this.loginCredentials; }
            set { this.loginCredentials = value; }
        }

        public void AddDefaultFile(string fileName)
        {
            if (!defaultFiles.Contains(fileName))
            {
                defaultFiles.Add(fileName);
            }
        }
        /// <summary>
        /// Example: with defaults "index.htm" then "default.htm", and a directory holding only
        /// default.htm, the loop skips the first and returns "default.htm". If no entry exists, or
        /// the list is empty, it returns an empty string.
        /// </summary>
        public string GetDefaultFileName(string localDirectory)
        {
            string FileName = String.Empty;
            foreach (string fileName in defaultFiles)
            {
                if (File.Exists(Path.Combine(localDirectory, fileName)))
                {
                    FileName = fileName;
                    break;
                }
            }
            return FileName;
        }

        /// <summary>
        /// The extension is lower-cased for both the check and the store. After AddMimeType(".HTM",
        /// "text/html"), GetMimeType(".htm") returns "text/html", and a later mapping for ".htm" is
        /// ignored.
        /// </summary>
        public void AddMimeType(string fileExtension, string mimeType)
        {
            fileExtension = fileExtension.ToLower();
            if (!mimeTypes.ContainsKey(fileExtension))
            {
                mimeTypes.Add(fileExtension, mimeType);
            }
        }

        public string GetMimeType(string fileExtension)
        {
            fileExtension = fileExtension.ToLower();
            if (!mimeTypes.ContainsKey(fileExtension))
            {
                return null;
            }
            else
            {
                return mimeTypes[fileExtension];
            }
        }

        /// <summary>
        /// Names are compared case-sensitively, unlike MIME extensions, and the first mapping for a
        /// name is kept.
        /// </summary>
        public void AddVirtualDirectory(String name, String path)
        {
            if (!virtualDirectories.ContainsKey(name))
            {
                virtualDirectories.Add(name, path);
            }
        }
        /// <summary>
        /// Returns an empty string for an unknown name, where GetMimeType returns null.
        /// </summary>
        public String GetVirtualDirectory(String directory)
        {
            if (!virtualDirectories.ContainsKey(directory))
            {
                return String.Empty;
            }
            else
            {
                return virtualDirectories[directory];
            }
        }

        /// <summary>
        /// Synchronous and asynchronous handlers share one URI namespace. Registering either kind
        /// for a URI that is already taken is silently dropped.
        /// </summary>
        public void AddHandler(string uri, WebHandlerFunction handler)
        {
            foreach (WebHandler webHandler in webHandlers)
            {
                if (webHandler.Uri == uri)
                {
                    return;
                }
            }
            webHandlers.Add(new WebHandler(uri, handler));
        }

        public void AddAsyncHandler(string uri, WebAsyncHandlerFunction handler)
        {
            foreach (WebHandler webHandler in webHandlers)
            {
                if (webHandler.Uri == uri)
                {
                    return;
                }
            }
            webHandlers.Add(new WebHandler(uri, handler));
        }

        /// <summary>
        /// When this returns false, handler is set to null.
        /// </summary>
        public bool WebHandlerDefined(string uri, out WebHandler handler)
        {
            foreach (WebHandler webHandler in webHandlers)
            {
                if (webHandler.Uri == uri)
                {
                    handler = webHandler;
                    return true;
                }
            }
            handler = null;
            return false;
        }

        /// <summary>
        /// Because this is a struct, the LoginCredentials getter returns a copy. Changing a field
        /// on that copy leaves the config unchanged, so assign the whole value back.
        /// </summary>
        public struct Credentials
        {
            public string UserName;
            public string Password;

            public Credentials(string user, string pwd)
            {
                UserName = user;
                Password = pwd;
            }
        }

        /// <summary>
        /// Each constructor sets exactly one of Handler and AsyncHandler and leaves the other null.
        /// IsAsync tells which one is set.
        /// </summary>
        public class WebHandler
        {
            private string _uri;
            private WebHandlerFunction _handler;
            private WebAsyncHandlerFunction _asyncHandler;
            private bool _isAsync;

            public WebHandler(String uri, WebHandlerFunction handler)
            {
                _uri = uri;
                _handler = handler;
                _asyncHandler = null;
                _isAsync = false;
            }

            public WebHandler(string uri, WebAsyncHandlerFunction handler)
            {
                _uri = uri;
                _handler = null;
                _asyncHandler = handler;
                _isAsync = true;
            }

            public string Uri
            {
                get { return _uri; }
            }

            public WebHandlerFunction Handler
            {
                get { return _handler; }
            }

            public WebAsyncHandlerFunction AsyncHandler
            {
                get { return _asyncHandler; }
            }

            public bool IsAsync
            {
                get { return _isAsync; }
            }
        }

    }
}
