using System;

namespace Garvelin.Components.Common
{
    public abstract class TalnotixContext : ITalnotixContext
    {
        #region Overrides

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <returns>The service it it exists, else an exception is thrown.</returns>
        /// <typeparam name="TService">The 1st type parameter.</typeparam>
        protected abstract TService GetService<TService>();

        #endregion

        #region ITalnotixContext Members

        public TalnotixContext(string tag = "TalnotixCore")
        {
            // A null tag is rejected; omitting the argument uses the default tag instead.
            Tag = tag ?? throw new ArgumentNullException(nameof(tag));
        }

        /// <summary>
        /// Gets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public string Tag { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is terminating.
        /// </summary>
        /// <value><c>true</c> if this instance is terminating; otherwise, <c>false</c>.</value>
        [Obsolete("Not used and will be removed soon.")]
        public bool IsTerminating { get; }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <returns>The service.</returns>
        /// <param name="allowReturnNull">Set to true to allow null returnd if the service doesn't exist ; false otherwise.</param>
        /// <typeparam name="TService">The 1st type parameter.</typeparam>
        public TService GetService<TService>(bool allowReturnNull = false)
        {
            TService service;

            // Any exception from the derived lookup is swallowed and treated as a missing service.
            // The caller then sees only the ArgumentException below, or null.
            try
            {
                service = GetService<TService>();
            }
            catch
            {
                service = default(TService);
            }

            if (service == null && !allowReturnNull)
            {
                throw new ArgumentException("service not present: " + typeof(TService).Name);
            }

            return service;
        }

        /// <summary>
        /// Offset added to the real clock; zero means NowUtc follows DateTime.UtcNow.
        /// </summary>
        TimeSpan _nowOffset = TimeSpan.Zero;
        public void ClearNowUtc()
        {
            _nowOffset = TimeSpan.Zero;
        }

        public DateTime NowUtc()
        {
            return DateTime.UtcNow.Add(_nowOffset);
        }

        public void SetNowUtc(DateTime targetUtc)
        {
            // Stores the difference, not the target, so time keeps running. Set to 12:00 at a real
            // 10:00, NowUtc reads 13:00 an hour later.
            _nowOffset = targetUtc - DateTime.UtcNow;
        }

        #endregion
    }
}
