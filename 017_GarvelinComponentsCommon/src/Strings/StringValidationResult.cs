using System;

namespace Garvelin.Components.Common.Strings
{
    /// <summary>
    /// Result of validating a string with an <see cref="IStringValidator"/>.
    /// </summary>
    public class StringValidationResult
    {
        /// <summary>
        /// Gets or sets whether the string is valid.
        /// </summary>
        public bool IsValid { get; set; }
    }
}
