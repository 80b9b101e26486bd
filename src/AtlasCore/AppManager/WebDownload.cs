/*
 * WebClient whose every request gets a configurable timeout in milliseconds, which is 60000 unless
 * the constructor supplies another value.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace PelteMex.AtlasCore.AppManager
{
    [DesignerCategory("")]
    public class WebDownload : WebClient
    {
        private int _timeout;

        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        public WebDownload() : base() { _timeout = 60000; }
        public WebDownload(int timeout) : base() { _timeout = timeout; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // Applied to each request as WebRequest.Timeout, which governs synchronous calls such
            // as DownloadData and DownloadString.
            request.Timeout = _timeout;
            return request;
        }
    }
}
