using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// A service to keep network connection alive (depends on a resolved access token)
    /// </summary>
    public interface IKeepNetworkAliveService : IDisposable
    {
        /// <summary>
        /// Gets or sets the error handler.
        /// </summary>
        /// <value>The on error handler init.</value>
        Action<Exception> OnError { get; set; }

        /// <summary>
        /// Gets or sets the warning handler.
        /// </summary>
        /// <value>The on warning.</value>
        Action<string> OnWarning { get; set; }

        /// <summary>
        /// Gets or sets the on message.
        /// </summary>
        /// <value>The on message.</value>
        Action<string> OnMessage { get; set; }

        /// <summary>
        /// Gets or sets the on logout handler.
        /// </summary>
        /// <value>The on logout.</value>
        Func<Task> OnLogout { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the credentials refresh timer should continue after OnError event.
        /// </summary>
        /// <value><c>true</c> if resume on error; otherwise, <c>false</c>.</value>
        bool ResumeOnError { get; set; }

        /// <summary>
        /// Gets the interval when credentials are refreshed. There is no need to set this manually as it it recalculated 
        /// on each iteration when token refresh is requested.
        /// </summary>
        /// <value>The interval.</value>
        TimeSpan Interval { get; }

        /// <summary>
        /// Start network keep alive service (must be called from the UI thread).
        /// </summary>
        void Start();

        /// <summary>
        /// Stop network keep alive service.
        /// </summary>
        void Stop();
    }
}
