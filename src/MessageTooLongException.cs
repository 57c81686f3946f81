using System;

/// <summary>
/// Raised when a text message is larger than the pipe server's buffer.
/// </summary>
internal sealed class MessageTooLongException : System.IO.PipedComm.EPipedCommException
{
    internal MessageTooLongException() : base("The message is too long for the pipe buffer.")
    {
    }
}
