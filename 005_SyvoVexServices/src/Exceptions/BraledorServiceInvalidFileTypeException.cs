/*
 * Exception subclass with one constructor that passes a message to Exception.
 */
using System;

namespace SyvoVex.Services.Exceptions
{
    public class BraledorServiceInvalidFileTypeException : Exception
    {
        public BraledorServiceInvalidFileTypeException(string message) : base(message) { }
    }
}
