namespace IdentityModel.OidcClient.WebView.WinForms
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// The sign-in window's browser. Navigate reports each page before it is requested
    /// (BeforeNavigate2, which may cancel it) and each HTTP error (NavigateError). The pages are
    /// fetched here, one redirect at a time, so every hop of the sign-in is seen, including the
    /// final redirect to the client, wherever the platform's browser engine raises no such events.
    /// </summary>
    public class ExtendedWebBrowser : WebBrowser
    {
        public event EventHandler<BeforeNavigate2EventArgs> BeforeNavigate2;
        public event EventHandler<NavigateErrorEventArgs> NavigateError;

        public new async void Navigate(string url)
        {
            while (url != null)
            {
                var before = new BeforeNavigate2EventArgs { Url = url };
                BeforeNavigate2?.Invoke(this, before);
                if (before.Cancel || IsDisposed)
                {
                    return;
                }

                var request = (HttpWebRequest)WebRequest.Create(url);
                request.AllowAutoRedirect = false;
                request.CookieContainer = WinInetHelper.Cookies;
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)await request.GetResponseAsync();
                }
                catch (WebException ex)
                {
                    response = ex.Response as HttpWebResponse;
                    if (response == null)
                    {
                        NavigateError?.Invoke(this, new NavigateErrorEventArgs { Url = url, StatusCode = (int)ex.Status });
                        return;
                    }
                }

                using (response)
                {
                    if (IsDisposed)
                    {
                        return;
                    }
                    // The rest of each hop comes through the window's message loop, as a browser
                    // control's own events do, so a sign-in can't end before its window is shown.
                    var shown = new TaskCompletionSource<bool>();
                    BeginInvoke(new Action(() => shown.SetResult(true)));
                    await shown.Task;
                    int statusCode = (int)response.StatusCode;
                    if (statusCode >= 400)
                    {
                        var error = new NavigateErrorEventArgs { Url = url, StatusCode = statusCode };
                        NavigateError?.Invoke(this, error);
                        if (error.Cancel)
                        {
                            return;
                        }
                    }

                    string location = response.Headers[HttpResponseHeader.Location];
                    if (statusCode >= 300 && statusCode < 400 && location != null)
                    {
                        url = new Uri(new Uri(url), location).ToString();
                        continue;
                    }

                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        DocumentText = await reader.ReadToEndAsync();
                    }
                    url = null;
                }
            }
        }

        public class BeforeNavigate2EventArgs : EventArgs
        {
            public string Url { get; set; }
            /// <summary>
            /// The body of a form posted to Url; pages are requested with GET here, so it stays null.
            /// </summary>
            public byte[] PostData { get; set; }
            public bool Cancel { get; set; }
        }

        public class NavigateErrorEventArgs : EventArgs
        {
            public string Url { get; set; }
            public int StatusCode { get; set; }
            public bool Cancel { get; set; }
        }
    }
}
