namespace Garvelin.Common {
    /// <summary>
    ///     Specifies what messages to detect.
    /// </summary>
    public enum LogLevel {
        /// <summary>
        /// The numeric values do not follow severity: Warning and Critical are numbered above
        /// Debug.
        /// </summary>
        Off = 0,

        Error = 1,

        Information = 2,

        Verbose = 3,

        Debug = 4,

        Warning = 5,

        Critical = 6,
    }
}
