using System;

namespace Garvelin.Components.Common.Strings
{
    /// <summary>
    /// Interface for validating a string and provide any necessary data 
    /// about valid (or not valid) string.
    /// </summary>
    public interface IStringValidator
    {
        /// <summary>
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The value.</param>
        StringValidationResult IsValid(String value);
    }
}
