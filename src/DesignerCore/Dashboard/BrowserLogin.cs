/*
 * Runs the OpenID Connect sign-in and sign-out flows through an embedded WinForms browser window,
 * and copies the resulting tokens and user name into the AppMngr and its UI. BrowserBase builds
 * one OidcClient per instance. Login wraps DoLogin so that a concurrent second call shares the
 * running attempt through a static TaskCompletionSource, and CancelLoginTasks closes the window
 * and waits for that attempt to unwind. BrowserLogout ends the provider session on a best-effort
 * basis, then clears the stored tokens and user details.
 */
using System;
using System.Threading.Tasks;
using System.Security.Claims;

using PelteMex.AppManager;
using PelteMex.Services;

using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.WebView.WinForms;



namespace PelteMex.DesignerCore.Dashboard
{
    public class BrowserBase
    {
        protected OidcClientOptions options;
        protected WinFormsEmbeddedBrowser browser;
        protected OidcClient oidcClient;
        protected AppMngr appMngr;

        public BrowserBase (AppMngr appMngr)
        {
            // The embedded browser is assigned to the options before the OidcClient is built from
            // them, so the client opens its sign-in pages in this 1024x768 "Log In" window.
            options = OidcClientInfo.GetOptions ();
            browser = new WinFormsEmbeddedBrowser ("Log In", 1024, 768);
            options.Browser = browser;
            oidcClient = new OidcClient (options);

            this.appMngr = appMngr;
        }
    }

    public class BrowserLogin : BrowserBase
    {         
        /// <summary>
        /// Static, so every BrowserLogin instance shares this guard. It is non-null only while a
        /// Login call is running, and any caller that arrives during that call receives the same
        /// task.
        /// </summary>
        private static TaskCompletionSource<LoginRequiredResult> _loginTaskCompletion = null;
        /// <summary>
        /// Completed in Login's finally block after the guard is cleared, so CancelLoginTasks can
        /// wait until the running attempt has fully unwound.
        /// </summary>
        private static TaskCompletionSource<LoginRequiredResult> _browserWindowCloseCompletion = null;

        public BrowserLogin(AppMngr appMngr) : base(appMngr)
        {
        }

        /// <summary>
        /// Returns NotRequired, at once when no login is running. If the running attempt ended with
        /// an exception, awaiting its task rethrows that exception here.
        /// </summary>
        public static async Task<LoginRequiredResult> CancelLoginTasks ()
        {
            if (_loginTaskCompletion != null)
            {
                // Closes the shared browser form so the pending sign-in can end. The awaits below
                // then wait for Login to settle both completion sources.
                WinFormsEmbeddedBrowser.CloseForm();

                await _loginTaskCompletion.Task;
                await _browserWindowCloseCompletion.Task;

                _browserWindowCloseCompletion = null;
            }

            return LoginRequiredResult.NotRequired;
        }

        public async Task<LoginRequiredResult> Login()
        {
            // A second caller opens no new window. It waits for the first attempt and gets its
            // result, or its exception, because the catch below faults the shared task.
            if (_loginTaskCompletion != null)
            {
                return await _loginTaskCompletion.Task;
            }

            _loginTaskCompletion = new TaskCompletionSource<LoginRequiredResult>();
            _browserWindowCloseCompletion = new TaskCompletionSource<LoginRequiredResult>();

            try
            {
                LoginRequiredResult result = await DoLogin();

                _loginTaskCompletion.SetResult(result);

                return result;
            }
            catch (Exception ex)
            {
                // This method's own caller gets Error, while callers awaiting the shared task see
                // the exception itself.
                _loginTaskCompletion.SetException(ex);
                return LoginRequiredResult.Error;
            }
            finally
            {
                // Cleared before the close source is completed, so a new Login call can start a
                // fresh attempt by the time CancelLoginTasks resumes.
                _loginTaskCompletion = null;

                _browserWindowCloseCompletion.SetResult(LoginRequiredResult.NotRequired);

                // Turn spinner off
                appMngr.AppUI.ToggleLoginSpinner(false);
            }
        }

        /// <summary>
        /// Returns DynamicServiceOffline if the health check reports Offline before sign-in or
        /// after a failed one. Returns Cancel when the user cancels, and NotRequired on success or
        /// when a user is already logged in. Any other provider error is thrown.
        /// </summary>
        private async Task<LoginRequiredResult> DoLogin()
        {
            // Turn spinner on
            appMngr.AppUI.ToggleLoginSpinner(true);

            BmoServiceHealthCheck healthCheck = BmoServiceHealthCheck.Instance;
            if (healthCheck.ServicesAreAvailable() == ServicesStatus.Offline)
            {
                return LoginRequiredResult.DynamicServiceOffline;
            }

            if (!ServiceSettings.IsUserLoggedIn)
            {
                var result = await oidcClient.LoginAsync(new LoginRequest()
                {
                    BrowserDisplayMode = DisplayMode.Visible,
                });

                if (result.IsError)
                {
                    // The provider's error text is compared with the enum member's name.
                    if (result.Error == BrowserResultType.UserCancel.ToString())
                    {
                        return LoginRequiredResult.Cancel;
                    }

                    if (healthCheck.ServicesAreAvailable() == ServicesStatus.Offline)
                    {
                        return LoginRequiredResult.DynamicServiceOffline;
                    }

                    throw new Exception(result.Error);
                }

                var user = result.User;
                // Starts as "User", becomes the identity's Name, and is finally replaced by the
                // value of the last given_name claim, if any.
                string firstName = "User";
                if (user.Identity.IsAuthenticated)
                {
                    //user.Identity is System.Security.Claims.ClaimsIdentity
                    ClaimsIdentity id = user.Identity as System.Security.Claims.ClaimsIdentity;
                    firstName = id.Name; // default
                    if (id != null)
                    {
                        foreach (Claim c in id.Claims)
                        {
                            if (c.Type == "given_name")
                            {
                                firstName = c.Value; // more than name
                            }
                        }
                    }
                }
                // get persisted in app settings and local variable
                // Save users token
                await PelteMex.Services.Login.SetUserTokens(appMngr, result.AccessToken, result.IdentityToken,
                    result.RefreshToken);
                // save name in app settings and local variables
                appMngr.SetAccessToken(result.AccessToken);
                appMngr.SetIdentityToken(result.IdentityToken);
                appMngr.SetRefreshToken(result.RefreshToken);
                appMngr.SetFirstName(firstName);
                appMngr.SetBmoUserID(ServiceSettings.BmoUserId);
                appMngr.SetServiceEndpointUrl(ServiceSettings.BmoServiceEndpointUrl);

                appMngr.AppUI.ToggleLoginText();

                // did not guarantee that the services were on when checked below so we check here.
                await healthCheck.ManualServiceCheck();
                appMngr.AppUI.ToggleLoginSpinner(false);
            }

            return LoginRequiredResult.NotRequired;
        }
    }

    public class BrowserLogout : BrowserBase
    {
        AppMngr _appMngr;

        public BrowserLogout (AppMngr appMngr)  : base(appMngr)
        {
            _appMngr = appMngr;
        }

        public async Task Logout()
        {
            try 
            {
                // Runs in a hidden browser with the stored identity token as a hint. Any failure
                // is swallowed so that the local cleanup below still runs.
                await oidcClient.LogoutAsync(new LogoutRequest()
                {
                    BrowserDisplayMode = DisplayMode.Hidden,
                    IdTokenHint = _appMngr.GetIdentityToken(),
                });
            }
            catch (Exception)
            {
                // do nothing - best efforts to logout - probably not logged in.
            }

            await PelteMex.Services.Logout.UserLogout(_appMngr);
            
            // Clear user settings
            appMngr.SetAccessToken(string.Empty);
            appMngr.SetServiceEndpointUrl(string.Empty);
            appMngr.SetIdentityToken(string.Empty);
            appMngr.SetRefreshToken(string.Empty);
            appMngr.SetFirstName(string.Empty);
            appMngr.SetBmoUserID(null);

            appMngr.AppUI.ToggleLoginText();
        }
    }
}
