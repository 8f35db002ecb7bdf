/*
 * Exception carrying two texts: an internal message used as the base Message and a separate
 * user-facing message exposed as UserMessage, optionally with an inner exception and an extra
 * verbose object.
 */
using System;

namespace PRITEDEX.Freedom.Domain
{
    public class ExceptionWithUserMessage : Exception
    {
    #region Variables (2)

        private readonly string _userMessage;
        private readonly object _verboseObject;
    #endregion Variables

    #region Constructors (4)

        public ExceptionWithUserMessage(string internalMessage, string userMessage)
            : this(internalMessage, userMessage, (Exception)null)
        {
        }

        public ExceptionWithUserMessage(string internalMessage, string userMessage, Exception innerException)
            : base(internalMessage, innerException)
        {
            _userMessage = userMessage;
        }

        /// <summary>
        /// Unlike the other constructors, this one folds the user message into Message, so
        /// ("Timeout", "Try again") gives Message "Timeout (Try again)", and it sets no inner
        /// exception.
        /// </summary>
        public ExceptionWithUserMessage(string internalMessage, string userMessage, object verboseObject)
            : base(String.Format("{0} ({1})", internalMessage, userMessage))
        {
            _userMessage = userMessage;
            _verboseObject = verboseObject;
        }

        public ExceptionWithUserMessage(string internalMessage, string userMessage, Exception innerException, object verboseObject)
            : base(internalMessage, innerException)
        {
            _userMessage = userMessage;
            _verboseObject = verboseObject;
        }

    #endregion Constructors

    #region Properties (1)

        public string UserMessage { get { return _userMessage; } }
    #endregion Properties
    }
}
