namespace IdentityModel.OidcClient.WebView.WinForms
{

    using PelteMex.DesignerCore;
    using PelteMex.DesignerCore.Dashboard;
    using IdentityModel.OidcClient.Browser;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// Provide an embedded form containing a WinForms WebView control
    /// to run an OIDC authorization_code challenge on a windows form.
    /// </summary>
    /// <seealso cref="IBrowser" />
    public class WinFormsEmbeddedBrowser : IBrowser
    {
        private readonly Func<Form> _formFactory;
        /// <summary>
        /// Holds the form while it is shown modally, so CloseForm can close it from elsewhere.
        /// Being static, only one sign-in window is tracked at a time.
        /// </summary>
        private static Form BrowserForm = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="WinFormsEmbeddedBrowser" /> class.
        /// This class will use a win form, with no chrome, to display the webview control.
        /// </summary>
        /// <param name="title">The title for this window</param>
        /// <param name="width">The width for this window</param>
        /// <param name="height">The height for this window</param>
        public WinFormsEmbeddedBrowser(string title = "Log In", int width = 1024, int height = 768)
            : this(() =>
            {
                return new Form
                {
                    Name = "WebAuthentication",
                    Text = title,
                    Width = width,
                    Height = height,
                    Icon = Resources.icon_app,
                };
            })
        {
        }

        /// <summary>
        /// Used to close the login browser form if it exist.
        /// </summary>
        public static void CloseForm()
        { 

            if (BrowserForm != null)
            {
                BrowserForm.Close();
            }
            // The reference is cleared even when it was already null, so repeated calls do
            // nothing.
            BrowserForm = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WinFormsEmbeddedBrowser"/> class.
        /// This class will create a window using <paramref name="formFactory"/> to construct a new <see cref="Form"/> which is then used to display the webview control.
        /// If desired, the caller can programatically supply a form with preconfigured size, appearance or containing other controls.
        /// </summary>
        /// <param name="formFactory">The form factory.</param>
        public WinFormsEmbeddedBrowser(Func<Form> formFactory)
        {
            _formFactory = formFactory;
        }

        /// <summary>
        /// Invokes the browsers asynchronously with default sessions support.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns></returns>
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, System.Threading.CancellationToken cancellationToken = default)
        {
            // Supress Cookie persist.
            WinInetHelper.SupressCookiePersist();

            using (var form = _formFactory.Invoke())
            using (var browser = new ExtendedWebBrowser() { Dock = DockStyle.Fill })
            {
                // Starts as a cancel, so a window closed before EndUrl is reached reports
                // UserCancel.
                var result = new BrowserResult { ResultType = BrowserResultType.UserCancel };

                browser.NavigateError += (o, e) =>
                {
                    // Keeps the error page from loading and reports the HTTP status code as the
                    // error text.
                    e.Cancel = true;
                    result.ResultType = BrowserResultType.HttpError;
                    result.Error = e.StatusCode.ToString();
                };

                browser.BeforeNavigate2 += (o, e) =>
                {
                    // This is a prefix match, so any query or fragment after EndUrl still counts.
                    // Navigation is cancelled, so the redirect target is never loaded.
                    if (e.Url.StartsWith(options.EndUrl))
                    {
                        e.Cancel = true;
                        result.ResultType = BrowserResultType.Success;

                        if (options.ResponseMode == OidcClientOptions.AuthorizeResponseMode.FormPost)
                        {
                            // With form_post the result is in the posted body, decoded as UTF-8.
                            // Missing post data gives an empty response.
                            result.Response = System.Text.Encoding.UTF8.GetString(e.PostData ?? new byte[] { });
                        }
                        else
                        {
                            // In other response modes the parameters ride in the URL itself, so
                            // the whole URL is returned.
                            result.Response = e.Url;
                        }

                        if (options.EndUrl != string.Empty)
                        {
                            WinInetHelper.EndBrowserSession();

                            // manual closed the form
                            form.Close();
                        }
                    }
                };

                form.Controls.Add(browser);

                browser.Show();
                // Navigation starts before the dialog is shown, so the page can begin loading
                // first.
                browser.Navigate(options.StartUrl);

                form.StartPosition = FormStartPosition.CenterParent;

                // With an empty EndUrl no dialog is shown, and the method returns straight away
                // with the current result.
                if (options.EndUrl != string.Empty)
                {
                    BrowserForm = form;
                    // Blocks until BeforeNavigate2 closes the form on EndUrl, or the user closes
                    // it.
                    form.ShowDialog();
                }

                // Since this modal window is reused for various authorization events. We can't
                // rely on this object to clear the session. We need to ensure the window is closed
                // the user is completed.
                CloseForm();
                return result;
            }
        }
    }
}
