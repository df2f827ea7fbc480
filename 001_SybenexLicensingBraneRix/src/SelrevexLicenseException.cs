using System;
using Sybenex.Runtime.Types;

namespace Sybenex.Licensing.BraneRix
{
    /// <summary>
    /// Represents license specific exceptions that can be raised by SELREVEX Licensing component.
    /// </summary>
    public class SelrevexLicenseException : ApplicationException
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public SelrevexLicenseException() : base() { }

        /// <summary>
        /// Constructor with error message.
        /// </summary>
        /// <param name="message">The message</param>
        public SelrevexLicenseException(string message) : base(message) { }


        /// <summary>
        /// Initializes a new instance of the SelrevexLicenseException class with a specified error message 
        ///and SELREVEX license specific error code.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="errorCode">A value specifies the SELREVEX license specific code.</param>
        public SelrevexLicenseException(string message, int errorCode) : base(message)
        {
            this.mErrorCode = errorCode;
        }
        /// <summary>
        /// The code stays int.MinValue unless the (message, errorCode) constructor is used.
        /// Callers' switches then fall to their default branch.
        /// </summary>
        private int mErrorCode = int.MinValue;
        /// <summary>
        /// Returns SELREVEX License specific error code raised.
        /// </summary>
        public int ErrorCode
        {
            get { return this.mErrorCode; }
        }

        /// <summary>
        /// Initializes a new instance of the SelrevexLicenseExeption class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public SelrevexLicenseException(string message, Exception innerException) : base(message, innerException) { }
    }
}
