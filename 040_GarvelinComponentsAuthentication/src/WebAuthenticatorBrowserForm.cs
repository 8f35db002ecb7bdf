/*
 * Shows a standalone WebView2 window that loads the authorization URL and waits for the browser to
 * be sent to the callback address. Start sets up the WebView2 environment, navigates, shows the
 * window, then awaits a completion source. The navigation handler fills that source with the
 * callback URL as a success, and closing the window any other way cancels it.
 */
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using IdentityModel.OidcClient.Browser;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.IO;
using System;
using System.ComponentModel;
using Talnotix.Core;

namespace Garvelin.Components.Authentication.Windows
{
    internal class WebAuthenticatorBrowserForm : Form
    {
        private readonly TaskCompletionSource<BrowserResult> _authenticationCompletionSource;
        private readonly string _userDataFolder;
        private readonly string _authenticationUrl;
        private readonly string _callbackUrl;
        private IContainer components;
        private WebView2 webView;

        public WebAuthenticatorBrowserForm(
            string userDataFolder,
            string authenticationUrl,
            string callbackUrl)
        {
            // A non-empty folder gets a WebView2 subfolder, so D:\data becomes D:\data\WebView2.
            // Null or empty passes null, which leaves WebView2 to pick its default location.
            _userDataFolder = string.IsNullOrEmpty(userDataFolder)
                ? null
                : Path.Combine(userDataFolder, "WebView2");
            _authenticationUrl = authenticationUrl;
            _callbackUrl = callbackUrl;
            _authenticationCompletionSource = new TaskCompletionSource<BrowserResult>();
            InitializeComponent();
        }

        public async Task<BrowserResult> Start(IWin32Window parentWindow)
        {
            try {
                CoreWebView2Environment webView2Environment = await CoreWebView2Environment.CreateAsync(
                    browserExecutableFolder: null,
                    userDataFolder: _userDataFolder,
                    options: null
                );
                await webView.EnsureCoreWebView2Async(webView2Environment);
                webView.CoreWebView2.Navigate(_authenticationUrl);
                // Show is modeless with the parent as owner, and Start then suspends on the
                // completion source instead of running its own message loop.
                Show(parentWindow);
            } catch (System.Exception e)
            {
                // Setup errors go into the completion source so the await below rethrows them to
                // the caller.
                _authenticationCompletionSource.SetException(e);
            }

            return await _authenticationCompletionSource.Task;
        }

        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (e.Uri.StartsWith(_callbackUrl))
            {
                // The result must be set before Close, because Close raises FormClosing, which
                // would otherwise see an unfinished task and cancel it.
                _authenticationCompletionSource.SetResult(new BrowserResult
                {
                    ResultType = BrowserResultType.Success,
                    Response = e.Uri.ToString()
                });
                Close();
            }
        }

        private void WebAuthenticatorBrowserForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_authenticationCompletionSource.Task.IsCompleted)
            {
                _authenticationCompletionSource.SetCanceled();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            webView = new WebView2();
            ((ISupportInitialize)webView).BeginInit();
            SuspendLayout();
            webView.AllowExternalDrop = true;
            webView.CreationProperties = null;
            webView.DefaultBackgroundColor = Color.White;
            webView.Dock = DockStyle.Fill;
            webView.Location = new Point(0, 0);
            webView.Name = "webView";
            webView.Size = new Size(534, 611);
            webView.TabIndex = 0;
            webView.ZoomFactor = 1d;
            webView.NavigationStarting += WebView_NavigationStarting;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(534, 611);
            Controls.Add(webView);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WebAuthenticatorBrowserForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Garvelin Login";
            FormClosing += WebAuthenticatorBrowserForm_FormClosing;
            ((ISupportInitialize)webView).EndInit();
            ResumeLayout(false);
        }
    }
}
