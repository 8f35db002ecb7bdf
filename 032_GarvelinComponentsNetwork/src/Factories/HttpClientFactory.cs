/*
 * Hands out HttpClient instances that all share one message handler, which InternalCreateHandler
 * builds on first use. Each client is created with disposeHandler false, so disposing a client
 * leaves the shared handler alive. Only the factory's Dispose disposes the handler. When the
 * handler is an HttpClientHandler, server certificate checks go through the overridable
 * ServerCertificateCustomValidationHandler, and the log manager given to the constructor logs any
 * failures.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.Network.Factories
{
    public class HttpClientFactory : IHttpClientFactory
    {
        /// <summary>
        /// The handler is created on the first access to Value, from GetProxy, CreateClient or
        /// Dispose. The default Lazy mode makes that creation thread-safe.
        /// </summary>
        protected readonly Lazy<HttpMessageHandler> _messageHandler;

        public HttpClientFactory(ITalnotixLogManager logManager)
        {
            _messageHandler = new Lazy<HttpMessageHandler>(() => InternalCreateHandler(logManager));
        }

        public virtual IWebProxy GetProxy()
        {
            // Returns null when CreateHandler produced something other than an HttpClientHandler.
            return (_messageHandler.Value as HttpClientHandler)?.Proxy;
        }

        public virtual HttpClient CreateClient(TimeSpan timeout)
        {
            return new HttpClient(_messageHandler.Value, disposeHandler: false)
            {
                Timeout = timeout
            };
        }

        protected virtual HttpMessageHandler CreateHandler()
        {
            return new HttpClientHandler();
        }

        protected virtual bool ServerCertificateCustomValidationHandler(HttpMessageHandler handler, HttpRequestMessage message,
            X509Certificate2 certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // The default rule accepts a certificate only when the platform reported no SSL policy
            // errors.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            _messageHandler.Value.Dispose();
        }
        
        protected virtual HttpMessageHandler InternalCreateHandler(ITalnotixLogManager logger)
        {
            var handler = CreateHandler();
            
            // A custom handler of another type gets no validation callback and keeps its own
            // certificate handling.
            if (handler is HttpClientHandler clientHandler)
            {
                //Setup ssl certificates
                clientHandler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                    InternalServerCertificateCustomValidationHandler(handler, logger, 
                        message, certificate, chain, errors);
            }
            return handler;
        }

        protected bool InternalServerCertificateCustomValidationHandler(HttpMessageHandler handler, ITalnotixLogManager logger, HttpRequestMessage message,
            X509Certificate2 certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            var result = ServerCertificateCustomValidationHandler(handler, message, certificate, chain, errors);
            if (!result)
            {
                // A failed check is logged with the request URI and the error flags before the
                // result is returned.
                logger.LogError<HttpRequestMessage>($"SSL certificate error when accessing URL: {message.RequestUri}, error: {errors}");
            }

            return result;
        }
    }
}
