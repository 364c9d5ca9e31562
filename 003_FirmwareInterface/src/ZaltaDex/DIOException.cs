/*
 * Exception type carrying a message and an optional causing exception.
 */
using System;

namespace ZaltaDex
{
    public class DIOException : System.Exception
    {
        /// <summary>
        /// Delegates to the two-argument constructor, leaving the inner exception null.
        /// </summary>
        public DIOException(string message)
            :
            this(message, null)
        {
        }

        public DIOException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
