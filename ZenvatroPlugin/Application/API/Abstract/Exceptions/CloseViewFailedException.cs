using System;

namespace ZenvatroPlugin.Application.API.Abstract.Exceptions;

/// <summary>Thrown when the host refuses to close a view.</summary>
public class CloseViewFailedException : Exception
{
    public CloseViewFailedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
