/*
 * Exception subclass whose constructors pass a message, and optionally the inner exception that
 * caused it, to Exception.
 */
using System;

namespace SyvoVex.Services.Exceptions
{
    public class BraledorServiceRequestFailedException : Exception
    {
        public BraledorServiceRequestFailedException(string message) : base(message) { }

        public BraledorServiceRequestFailedException(string message, Exception innerException) : base(message,innerException) { }
    }
}
