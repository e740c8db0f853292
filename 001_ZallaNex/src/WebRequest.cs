/*
 * Holds one parsed HTTP request as HTTPServer.ParseRequest fills it in: method, client address,
 * credentials, virtual Uri, local directory and file name, query values and raw body. Most members
 * are plain properties. FullFileName, RelativePath and Body are derived from other fields.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.IO;

namespace ZallaNex
{
    public class WebRequest
    {
        /// <summary>
        /// Unknow is the default, and is also assigned when a request is rejected, such as one with
        /// a parent-directory segment.
        /// </summary>
        public enum RequestMethod
        {
            Get,
            Post,
            Unknow,
        }
        private string directory;
        private string fileName;
        private string uri;
        private string userAgent;
        private string queryString;
        private bool expectContinue;
        private int contentLength;

        private RequestMethod method;
        private IPAddress remoteAddr;
        private HTTPServerConfig.Credentials loginCredentials;
        private NameValueCollection query;
        private byte[] body;

        /// <summary>
        /// Starts with empty credentials and an empty query collection, so a request without those
        /// headers still compares and reads without null checks.
        /// </summary>
        public WebRequest()
        {
            method = RequestMethod.Unknow;
            loginCredentials = new HTTPServerConfig.Credentials("", "");
            query = new NameValueCollection();
        }

        public RequestMethod Method
        {
            get { return method; }
            set { method = value; }
        }
        public IPAddress RemoteAddr
        {
            get { return remoteAddr; }
            set { remoteAddr = value; }
        }
        public HTTPServerConfig.Credentials LoginCredentials
        {
            get { return loginCredentials; }
            set { loginCredentials = value; }
        }
        public string Directory
        {
            get { return directory; }
            set { directory = value; }
        }
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        public NameValueCollection Query
        {
            get { return query; }
            set { query = value; }
        }
        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }
        public string UserAgent
        {
            get { return userAgent; }
            set { userAgent = value; }
        }
        public string QueryString
        {
            get { return queryString; }
            set { queryString = value; }
        }
        /// <summary>
        /// Joins the local directory and file name with the platform separator once ParseRequest
        /// has converted Directory.
        /// </summary>
        public string FullFileName
        {
            get { return Path.Combine(directory, fileName); }
        }
        /// <summary>
        /// Returns the first Uri segment, which is compared against AuthPath. Example:
        /// "/admin/page.html" splits into "", "admin" and "page.html", giving "/admin", while
        /// "/index.html" has only two parts and gives "/".
        /// </summary>
        public string RelativePath
        {
            get {
                string[] sArray = uri.Split('/');
                if (sArray.Length > 2)
                {
                    return "/" + sArray[1];
                }
                return "/";
            }
        }

        /// <summary>
        /// Copies len bytes from start only when that range lies inside src; otherwise Body is left
        /// as it was, null for a new request.
        /// </summary>
        public void SetBody(ref byte[] src, int start, int len)
        {
            if (src != null && src.Length >= (start + len))
            {
                body = new byte[len];
                Array.Copy(src, start, body, 0, len);
            }
        }
        public byte[] Body
        {
            get { return body; }
        }
        public bool ExpectContinue
        {
            get { return expectContinue; }
            set { expectContinue = value; }
        }
        /// <summary>
        /// Stays 0 unless a Content-Length header sets it. The listen loop keeps reading until Body
        /// reaches this length.
        /// </summary>
        public int ContentLength
        {
            get { return contentLength; }
            set { contentLength = value; }
        }
    }
}
