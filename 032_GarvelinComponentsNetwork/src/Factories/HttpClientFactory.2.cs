/*
 * Lazily builds a single HttpMessageHandler on first use and shares it with every HttpClient that
 * CreateClient returns, so all clients reuse its connections and proxy. When the handler is an
 * HttpClientHandler, its server certificate callback goes through
 * InternalServerCertificateCustomValidationHandler. That method asks the overridable
 * ServerCertificateCustomValidationHandler and logs the URL and SslPolicyErrors whenever the
 * certificate is rejected. Subclasses change the handler type through CreateHandler or the
 * acceptance rule through the policy method, and the handler lives until the factory is disposed.
 */
using OBBETIX.Standard.RESTServices.Extensions;
using Talnotix.Core;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Garvelin.Components.Network.Factories
{
    public class HttpClientFactory : IHttpClientFactory, IDisposable
    {
        protected readonly Lazy<HttpMessageHandler> _messageHandler;

        public HttpClientFactory(ITalnotixLogManager logManager)
        {
            // The logger is captured here and used only when the handler is first built, by
            // GetProxy, CreateClient or Dispose.
            _messageHandler = new Lazy<HttpMessageHandler>(() => { return InternalCreateHandler(logManager); }); ;
        }

        public virtual IWebProxy GetProxy()
        {
            return _messageHandler.Value is HttpClientHandler h ? h.Proxy : null;
        }

        public virtual HttpClient CreateClient(System.TimeSpan timeout)
        {
            // Passing false keeps the shared handler alive when a client is disposed; only the
            // factory's Dispose releases it.
            return new HttpClient(_messageHandler.Value, false)
            {
                Timeout = timeout,
            };
        }

        protected virtual HttpMessageHandler CreateHandler()
        {
            return new HttpClientHandler();
        }

        protected virtual bool ServerCertificateCustomValidationHandler(
            HttpMessageHandler handler,
            HttpRequestMessage message,
            X509Certificate2 certificate,
            X509Chain chain,
            SslPolicyErrors errors)
        {
            // Accepts a certificate only when the platform reported no SSL policy errors.
            return errors == SslPolicyErrors.None;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // Reading Value builds the handler if nothing has used it yet, then disposes it.
            _messageHandler.Value.Dispose();
        }

        protected virtual HttpMessageHandler InternalCreateHandler(ITalnotixLogManager logger)
        {
            var hh = CreateHandler();

            if (hh is HttpClientHandler h)
            {
                h.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                {
                    return InternalServerCertificateCustomValidationHandler(hh, logger, message, certificate, chain, errors);
                };
            }

            return hh;
        }

        protected bool InternalServerCertificateCustomValidationHandler(
            HttpMessageHandler handler,
            ITalnotixLogManager logger,
            HttpRequestMessage message,
            X509Certificate2 certificate,
            X509Chain chain,
            SslPolicyErrors errors)
        {
            var res = ServerCertificateCustomValidationHandler(handler, message, certificate, chain, errors);
            if (!res) logger.LogError<HttpRequestMessage>($"SSL certificate error when accessing URL: {message.RequestUri}, error: {errors}");
            return res;
        }
    }
}
